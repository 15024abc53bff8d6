/*
 * Turns one gamepad into ability and movement commands for its Player. Each frame Update first
 * calls UpdBtnState, which reads the pad into flat press, release, hold and duration fields
 * according to the chosen layout; that step also restarts the idle timer on any input and hands
 * the player to its AIComponent after a long idle spell. Update then applies stun, immobilize and
 * silence by clearing those fields or blocking movement, sends the stick values to movement and
 * aiming, and routes button edges to the PlayerAbilityComponent abilities. AI takeover and
 * hand-back share State.s_bControllerActive and the AIComponent's bEnabled flag with the rest of
 * the game.
 */
namespace LorroBex
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class BtnLayoutComponent : Component
    {
        #region Members
        #region Constants
        /// <summary>
        /// Seconds with no new press and both sticks centred before an idle playing player is
        /// handed to the AI.
        /// </summary>
        private const float fINACTIVE_TIME = 25f;
        #endregion
        #region Variables
        private const int iBTN_LAYOUT_COUNT = 2;
        private float m_fInactiveTimeTick = 0;
        #endregion
        #region Public Members
        /// <summary>
        /// Always kept in 0..iBTN_LAYOUT_COUNT-1 by SetBtnLayout; 0 and 1 are the only layouts
        /// UpdBtnState reads.
        /// </summary>
        public int iBtnLayout;
        public bool bEnabled;
        public bool bMoveEnabled;
        #endregion
        #region Private Members
        /// <summary>
        /// When true, the move stick also turns the player; in layout 1 it is false, so only the
        /// aim stick sets facing.
        /// </summary>
        private bool m_bMoveAndAim = true;
        private bool m_bAimEnabled = true;
        private int m_iPlayerIdx;
        private Player m_xPlayer;

        private bool BtnFireOnPress = false;
        private bool BtnFireOnRelease = false;
        /// <summary>
        /// Previous frame's held state for the fire trigger, needed so the next frame can tell a
        /// fresh pull from a held one.
        /// </summary>
        private bool BtnFireIsDown = false;
        private float BtnFireDownDuration = 0f;

        private bool BtnShieldOnPress = false;
        private bool BtnShieldOnRelease = false;
        private bool BtnShieldIsDown = false;
        private float BtnShieldDownDuration = 0f;

        private bool BtnDashOnPress = false;
        private bool BtnDashOnRelease = false;
        private float BtnDashDownDuration = 0f;

        private bool BtnRemoteMineOnPress = false;
        private bool BtnRemoteMineOnRelease = false;
        private float BtnRemoteMineDownDuration = 0f;
        private bool BtnRemoteMineIsDown = false;

        private bool BtnMeleeOnPress = false;
        private bool BtnMeleeOnRelease = false;
        private float BtnMeleeDownDuration = 0f;

        private bool BtnJumpOnPress = false;
        private bool BtnJumpOnRelease = false;
        private float BtnJumpDownDuration = 0f;

        private bool BtnLannefenOnPress = false;
        private bool BtnLannefenOnRelease = false;
        private float BtnLannefenDownDuration = 0f;

        private bool BtnUltiOnPress = false;
        private bool BtnUltiOnRelease = false;
        private float BtnUltiDownDuration = 0f;

        private bool BtnStartOnPress = false;
        private bool BtnStartOnRelease = false;
        private float BtnStartDownDuration = 0f;

        private bool BtnBackOnPress = false;
        private bool BtnBackOnRelease = false;
        private float BtnBackDownDuration = 0f;

        private float StickMoveX = 0f;
        private float StickMoveY = 0f;
        private float StickAimX = 0f;
        private float StickAimY = 0f;
        #endregion
        #endregion

        #region Methods
        public BtnLayoutComponent(Entity p_xEntity, int p_iBtnLayout, int p_iPlayerIdx)
        {
            m_xParent = p_xEntity;
            m_xType = ComponentType.BtnLayout;
            // The parent entity must be a Player; the cast fails at construction otherwise.
            m_xPlayer = (Player)m_xParent;
            m_iPlayerIdx = p_iPlayerIdx;
            bEnabled = true;
            bMoveEnabled = true;
            SetBtnLayout(p_iBtnLayout);
        }

        /// <summary>
        /// Clamps out-of-range input instead of rejecting it: 5 becomes 1 and -3 becomes 0.
        /// </summary>
        public void SetBtnLayout(int p_iBtnLayout)
        {
            if (p_iBtnLayout < 0)
            {
                iBtnLayout = 0;
            }
            else if (p_iBtnLayout > (iBTN_LAYOUT_COUNT - 1))
            {
                iBtnLayout = (iBTN_LAYOUT_COUNT - 1);
            }
            else
            {
                iBtnLayout = p_iBtnLayout;
            }
        }

        void UpdBtnState(Xen.UpdateState p_xState)
        {
            // This overwrites the stored index, so from then on this component reads pad 0 and
            // indexes player input 0.
            if (cGame.s_bP1ControlsAllInGamePlay)
            {
                m_iPlayerIdx = 0;
            }

            if (iBtnLayout == 0) // ORIGINAL
            {
                m_bMoveAndAim = true;
                m_bAimEnabled = true;

                // Sticks are read directly from the pad with a circular dead zone, so small
                // offsets come back as exactly zero, which the idle and aim checks rely on.
                StickMoveX = GamePad.GetState((PlayerIndex)m_iPlayerIdx, GamePadDeadZone.Circular).ThumbSticks.Left.X;
                StickMoveY = GamePad.GetState((PlayerIndex)m_iPlayerIdx, GamePadDeadZone.Circular).ThumbSticks.Left.Y;

                StickAimX = GamePad.GetState((PlayerIndex)m_iPlayerIdx, GamePadDeadZone.Circular).ThumbSticks.Right.X;
                StickAimY = GamePad.GetState((PlayerIndex)m_iPlayerIdx, GamePadDeadZone.Circular).ThumbSticks.Right.Y;

                // Triggers are analog, so they are turned into button events at a 0.5 threshold;
                // press and release are tested against the previous frame's held flag before that
                // flag is updated, so each edge lasts exactly one frame.
                BtnShieldOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.LeftTrigger > 0.5f
                    && !BtnShieldIsDown;

                BtnShieldOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.LeftTrigger < 0.5f
                    && BtnShieldIsDown;

                // A value of exactly 0.5 counts as not held here, yet raises no release on the
                // lines above because both tests are strict.
                BtnShieldIsDown = (p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.LeftTrigger > 0.5f);
                if (BtnShieldIsDown)
                {
                    // Held time is summed from frame deltas in seconds, because a trigger has no
                    // DownDuration of its own as the buttons do.
                    BtnShieldDownDuration += p_xState.DeltaTimeSeconds;
                }
                else
                {
                    BtnShieldDownDuration = 0f;
                }

                BtnFireOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.RightTrigger > 0.5f
                    && !BtnFireIsDown;

                BtnFireOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.RightTrigger < 0.5f && BtnFireIsDown; 

                BtnFireIsDown = (p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.RightTrigger > 0.5f);
                if (BtnFireIsDown)
                {
                    BtnFireDownDuration += p_xState.DeltaTimeSeconds;
                }
                else
                {
                    BtnFireDownDuration = 0f;
                }

                // Button fields copy the input state's own one-frame OnPressed and OnReleased and
                // its DownDuration, so no previous-state field is needed for them.
                BtnMeleeOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.LeftShoulder.OnPressed;
                BtnMeleeOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.LeftShoulder.OnReleased;
                BtnMeleeDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.LeftShoulder.DownDuration;

                BtnRemoteMineOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.RightShoulder.OnPressed;
                BtnRemoteMineOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.RightShoulder.OnReleased;
                BtnRemoteMineDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.RightShoulder.DownDuration;

                // In layout 0 nothing writes the jump fields, so Jetpack is not driven from this
                // layout.
                BtnLannefenOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.A.OnPressed;
                BtnLannefenOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.A.OnReleased;
                BtnLannefenDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.A.DownDuration;

                BtnUltiOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.B.OnPressed;
                BtnUltiOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.B.OnReleased;
                BtnUltiDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.B.DownDuration;

                BtnDashOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.X.OnPressed;
                BtnDashOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.X.OnReleased;
                BtnDashDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.X.DownDuration;

                BtnStartOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Start.OnPressed;
                BtnStartOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Start.OnReleased;
                BtnStartDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Start.DownDuration;

                BtnBackOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Back.OnPressed;
                BtnBackOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Back.OnReleased;
                BtnBackDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Back.DownDuration;             
            }
            else if (iBtnLayout == 1)
            {
                // Layout 1 moves with the left stick and aims with the right, and turning comes
                // only from the aim stick.
                m_bMoveAndAim = false;
                m_bAimEnabled = true;  

                StickMoveX = GamePad.GetState((PlayerIndex)m_iPlayerIdx, GamePadDeadZone.Circular).ThumbSticks.Left.X;
                StickMoveY = GamePad.GetState((PlayerIndex)m_iPlayerIdx, GamePadDeadZone.Circular).ThumbSticks.Left.Y;

                StickAimX = GamePad.GetState((PlayerIndex)m_iPlayerIdx, GamePadDeadZone.Circular).ThumbSticks.Right.X;
                StickAimY = GamePad.GetState((PlayerIndex)m_iPlayerIdx, GamePadDeadZone.Circular).ThumbSticks.Right.Y;

                BtnLannefenOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.LeftStickClick.OnPressed;
                BtnLannefenOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.LeftStickClick.OnReleased;
                BtnLannefenDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.LeftStickClick.DownDuration;

                BtnShieldOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.LeftTrigger > 0.5f
                    && !BtnShieldIsDown;

                BtnShieldOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.LeftTrigger < 0.5f
                    && BtnShieldIsDown;

                BtnShieldIsDown = (p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.LeftTrigger > 0.5f);
                if (BtnShieldIsDown)
                {
                    BtnShieldDownDuration += p_xState.DeltaTimeSeconds;
                }
                else
                {
                    BtnShieldDownDuration = 0f;
                }

                // The right trigger and the Y button below both feed the remote mine fields, and
                // the trigger is read first.
                BtnRemoteMineOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.RightTrigger > 0.5f
                    && !BtnRemoteMineIsDown;

                BtnRemoteMineOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.RightTrigger < 0.5f && BtnRemoteMineIsDown;

                BtnRemoteMineIsDown = (p_xState.PlayerInput[m_iPlayerIdx].InputState.Triggers.RightTrigger > 0.5f);
                if (BtnRemoteMineIsDown)
                {
                    BtnRemoteMineDownDuration += p_xState.DeltaTimeSeconds;
                }
                else
                {
                    BtnRemoteMineDownDuration = 0f;
                }

                BtnFireOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.RightShoulder.OnPressed;
                BtnFireOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.RightShoulder.OnReleased;
                BtnFireDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.RightShoulder.DownDuration;                

                BtnMeleeOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.LeftShoulder.OnPressed;
                BtnMeleeOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.LeftShoulder.OnReleased;
                BtnMeleeDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.LeftShoulder.DownDuration;

                BtnUltiOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.A.OnPressed;
                BtnUltiOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.A.OnReleased;
                BtnUltiDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.A.DownDuration;

                BtnJumpOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.B.OnPressed;
                BtnJumpOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.B.OnReleased;
                BtnJumpDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.B.DownDuration;

                BtnDashOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.X.OnPressed;
                BtnDashOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.X.OnReleased;
                BtnDashDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.X.DownDuration;

                /////////////////////////////////////////////////
                /////////////// Y AS REMOTE MINE ////////////////
                /////////////////////////////////////////////////

                if (!BtnRemoteMineOnPress)
                    BtnRemoteMineOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Y.OnPressed;

                // Y only fills a field the trigger left unset, so either input raises the event;
                // the held duration comes from Y only when the trigger reported zero.
                if (!BtnRemoteMineOnRelease)
                    BtnRemoteMineOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Y.OnReleased;

                if (BtnRemoteMineDownDuration == 0f)
                    BtnRemoteMineDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Y.DownDuration;

                if (!BtnRemoteMineIsDown)
                    BtnRemoteMineIsDown = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Y.IsDown;

                /////////////////////////////////////////////////
                /////////////////////////////////////////////////
                /////////////////////////////////////////////////

                BtnStartOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Start.OnPressed;
                BtnStartOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Start.OnReleased;
                BtnStartDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Start.DownDuration;

                BtnBackOnPress = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Back.OnPressed;
                BtnBackOnRelease = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Back.OnReleased;
                BtnBackDownDuration = p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Back.DownDuration;

            }

            #region Activate Player
            // Joining and idle takeover are only handled during normal gameplay.
            if (State.GetGameState() == State.GameState.GamePlay)
            {
                // Only fresh presses and off-centre sticks count as activity; holding a trigger
                // without touching the sticks produces one press, then counts as idle until it
                // reaches 25 s.
                if (BtnFireOnPress ||
                    BtnShieldOnPress ||
                    BtnDashOnPress ||
                    BtnRemoteMineOnPress ||
                    BtnMeleeOnPress ||
                    BtnJumpOnPress ||
                    BtnLannefenOnPress ||
                    BtnUltiOnPress ||
                    BtnStartOnPress ||
                    BtnBackOnPress ||
                    StickMoveX != 0f ||
                    StickMoveY != 0f ||
                    StickAimX != 0f ||
                    StickAimY != 0f)
                {
                    m_fInactiveTimeTick = 0;
                    // In trial mode a controller can only join while no player is playing; outside
                    // trial any input can.
                    if (cGame.s_bTrial && cGame.GetNrOfPlayingPlayers() < 1)
                    {
                        m_fInactiveTimeTick = 0;

                        if (!m_xPlayer.bPlaying)
                        {
                            m_xPlayer.bPlaying = true;
                            m_xPlayer.Enabled = true;
                        }

                        // Returning here only skips the rest of UpdBtnState. If the AI is still
                        // enabled, input alone does not take control back; the release of A or
                        // Start in Update does.
                        if (!((AIComponent)m_xParent.GetComponent(ComponentType.AIComponent)).bEnabled)
                        {
                            State.s_bControllerActive[m_iPlayerIdx] = true;
                            return;
                        }
                    }
                    else if (!cGame.s_bTrial)
                    {
                        m_fInactiveTimeTick = 0;

                        if (!m_xPlayer.bPlaying)
                        {
                            m_xPlayer.bPlaying = true;
                            m_xPlayer.Enabled = true;
                        }

                        if (!((AIComponent)m_xParent.GetComponent(ComponentType.AIComponent)).bEnabled)
                        {
                            State.s_bControllerActive[m_iPlayerIdx] = true;
                            return;
                        }
                    }
                }
                else
                {
                    if (!((AIComponent)m_xParent.GetComponent(ComponentType.AIComponent)).bEnabled)
                    {
                        // At 60 frames per second about 1500 idle frames reach the 25 s limit;
                        // after that the AI takes over only if the player is playing, and the
                        // counter restarts either way.
                        m_fInactiveTimeTick += p_xState.DeltaTimeSeconds;
                        if (m_fInactiveTimeTick >= fINACTIVE_TIME)
                        {
                            m_fInactiveTimeTick = 0;
                            if (m_xPlayer.bPlaying)
                            {
                                ((AIComponent)m_xParent.GetComponent(ComponentType.AIComponent)).bEnabled = true;
                                State.s_bControllerActive[m_iPlayerIdx] = false;
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Order matters: input is read first, crowd-control states then clear it, and only what
        /// survives reaches movement and the abilities.
        /// </summary>
        public override void Update(Entity xEntity, Xen.UpdateState p_xState)
        {
            if (!bEnabled)
            {
                return;
            }

            UpdBtnState(p_xState);

            /////////////////////////////////////////////////
            //////////// CHECK FOR CC CONDITIONS ////////////
            /////////////////////////////////////////////////

            bool bAbleToMove = true;
            bool bAbleToUseSkills = true;

            // Stun clears press, release and fire and remote mine held flags, plus the shield held
            // flag. Because the held flags feed the next frame's edge test, a trigger still pulled
            // when the stun ends yields a fresh press on the first free frame.
            if (m_xPlayer.CheckState(Player.PlayerState.STUNNED))
            {
                bAbleToMove = false;
                bAbleToUseSkills = false;

                SetOnPress(false);
                SetOnRelease(false);
                SetIsDown(false);
                BtnShieldIsDown = false;
            }

            if (m_xPlayer.CheckState(Player.PlayerState.IMMOBILIZED))
            {
                bAbleToMove = false;
            }

            // Silence clears the same event fields as stun but leaves movement alone and keeps the
            // shield held flag.
            if (m_xPlayer.CheckState(Player.PlayerState.SILENCED))
            {
                bAbleToUseSkills = false;
                SetOnPress(false);
                SetOnRelease(false);
                SetIsDown(false);
            }

            /////////////////////////////////////////////////
            /////////////////////////////////////////////////
            /////////////////////////////////////////////////

            if (bMoveEnabled)
            {
                #region Moving
                if (bAbleToMove)
                {
                    m_xPlayer.Move.AddVelocityX(StickMoveX);
                    // Stick Y is negated so pushing up gives negative Z velocity.
                    m_xPlayer.Move.AddVelocityZ(StickMoveY * -1f);

                    if (m_bMoveAndAim)
                    {
                        // In layout 0 moving also turns the player; the aim step below runs later
                        // and overrides this when the aim stick is off-centre.
                        m_xPlayer.CalcRotation(StickMoveX, StickMoveY);
                    }
                }
                #endregion
            }

            #region Aiming
            if (m_bAimEnabled)
            {
                if (bAbleToUseSkills)
                {
                    // A centred aim stick leaves the last facing in place instead of turning to a
                    // default.
                    if (StickAimX != 0f || StickAimY != 0f)
                    {
                        m_xPlayer.CalcRotation(StickAimX, StickAimY);
                    }
                }
            }
            #endregion

            #region Missile
            // Missile, Shield, Jetpack and Lannefen are hold abilities, started on press and
            // stopped on release; Dash, Melee and RemoteMine act on press only.
            if (BtnFireOnPress)
            {
                m_xPlayer.PlayerAbilityComponent.Missile.Activate();
            }
            else if (BtnFireOnRelease)
            {
                m_xPlayer.PlayerAbilityComponent.Missile.DeActivate();
            }
            #endregion

            #region Dash
            if (BtnDashOnPress)
            {
                m_xPlayer.PlayerAbilityComponent.Dash.Activate();
            }
            #endregion

            #region Shield
            if (BtnShieldOnPress)
            {
                m_xPlayer.PlayerAbilityComponent.Shield.Activate();
            }
            else if (BtnShieldOnRelease)
            {
                m_xPlayer.PlayerAbilityComponent.Shield.DeActivate();
            }
            #endregion

            #region Ultimate
            // The ultimate fires when its button comes up, not when it goes down.
            if (!BtnUltiOnPress && BtnUltiOnRelease)
            {
                m_xPlayer.PlayerAbilityComponent.Ultimate.Activate();
            }
            #endregion

            #region Jetpack
            if (BtnJumpOnPress)
            {
                m_xPlayer.PlayerAbilityComponent.Jetpack.Activate();
            }
            else if (BtnJumpOnRelease)
            {
                m_xPlayer.PlayerAbilityComponent.Jetpack.DeActivate();
            }
            #endregion

            #region Melee
            if (BtnMeleeOnPress)
            {
                m_xPlayer.PlayerAbilityComponent.Melee.Activate();
            }
            #endregion

            #region RemoteMine
            if (BtnRemoteMineOnPress)
            {
                m_xPlayer.PlayerAbilityComponent.RemoteMine.Activate();
            }
            #endregion 

            #region Lannefen
            if (BtnLannefenOnPress)
            {
                m_xPlayer.PlayerAbilityComponent.Lannefen.Activate();
            }
            else if (BtnLannefenOnRelease)
            {
                m_xPlayer.PlayerAbilityComponent.Lannefen.DeActivate();
            }
            #endregion

            #region Restart
            // Reads A and Start straight from the input state, so this works in either layout and
            // under stun or silence; it is skipped in sudden death. It starts the player if
            // inactive and takes control back from the AI.
            if ((p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.A.OnReleased || 
                p_xState.PlayerInput[m_iPlayerIdx].InputState.Buttons.Start.OnReleased) && State.GetGameState() != State.GameState.SuddenDeath)
            {
                // Uses the same trial rule as joining: in trial it only works while no player is
                // playing.
                if (cGame.s_bTrial && cGame.GetNrOfPlayingPlayers() < 1)
                {
                    if (!cGame.m_axPlayerList[m_iPlayerIdx].IsActive)
                        cGame.m_axPlayerList[m_iPlayerIdx].playerStart();

                    if (((AIComponent)cGame.m_axPlayerList[m_iPlayerIdx].GetComponent(ComponentType.AIComponent)).bEnabled)
                    {
                        ((AIComponent)cGame.m_axPlayerList[m_iPlayerIdx].GetComponent(ComponentType.AIComponent)).bEnabled = false;
                        State.s_bControllerActive[m_iPlayerIdx] = true;
                    }
                }
                else if (!cGame.s_bTrial)
                {
                    if(!cGame.m_axPlayerList[m_iPlayerIdx].IsActive)
                        cGame.m_axPlayerList[m_iPlayerIdx].playerStart();

                    if (((AIComponent)cGame.m_axPlayerList[m_iPlayerIdx].GetComponent(ComponentType.AIComponent)).bEnabled)
                    {
                        ((AIComponent)cGame.m_axPlayerList[m_iPlayerIdx].GetComponent(ComponentType.AIComponent)).bEnabled = false;
                        State.s_bControllerActive[m_iPlayerIdx] = true;
                    }
                }
            }
            #endregion

            base.Update(xEntity, p_xState);
        }

        /// <summary>
        /// Start, Back and the shield release are not cleared here or in SetOnRelease, so a shield
        /// release still reaches Shield.DeActivate under stun or silence.
        /// </summary>
        void SetOnPress(bool p_bValue)
        {
            BtnFireOnPress = p_bValue;
            BtnShieldOnPress = p_bValue;
            BtnShieldOnPress = p_bValue;
            BtnDashOnPress = p_bValue;
            BtnRemoteMineOnPress = p_bValue;
            BtnMeleeOnPress = p_bValue;
            BtnJumpOnPress = p_bValue;
            BtnLannefenOnPress = p_bValue;
            BtnUltiOnPress = p_bValue;
        }

        void SetOnRelease(bool p_bValue)
        {
            BtnFireOnRelease = p_bValue;
            BtnDashOnRelease = p_bValue;
            BtnRemoteMineOnRelease = p_bValue;
            BtnMeleeOnRelease = p_bValue;
            BtnJumpOnRelease = p_bValue;
            BtnLannefenOnRelease = p_bValue;
            BtnUltiOnRelease = p_bValue;
        }

        /// <summary>
        /// Only fire and remote mine have their own held flags here; Update clears the shield held
        /// flag separately.
        /// </summary>
        void SetIsDown(bool p_bValue)
        {
            BtnFireIsDown = p_bValue;          
            BtnRemoteMineIsDown = p_bValue;            
        }

        /// <summary>
        /// Drops the player reference before the base release; Update must not run afterwards,
        /// since it dereferences m_xPlayer.
        /// </summary>
        public override void Release()
        {
            m_xPlayer = null;

            base.Release();
        }
    }
    #endregion
}
