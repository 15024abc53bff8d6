/*
 * Runs the character customization screen for up to four player slots. Create builds a
 * CustomizeScene. HandleInput turns each controller's buttons and left-stick flicks into per-slot
 * flags on the scene's character scenes. Update sends the game to the Restart state after 90
 * seconds of continuous idleness, except between rounds. HandleInput and Update share m_bInactive:
 * HandleInput sets it true every call and clears it on any recognized input, and Update grows or
 * resets the idle tick from that value. Input takes one of two paths: a local one indexed by slot,
 * and a network one that maps each controller to its net player's index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System;
using Xen;

namespace LorroBex
{
    public class CharacterCustomizeState : State
    {
        /// <summary>
        /// Idle limit in seconds, compared with m_fInactiveTimeTick, which sums DeltaTimeSeconds.
        /// </summary>
        private const float fINACTIVE_TIME = 90f;
        public CustomizeScene m_xCustomizeScene;

        private float m_fInactiveTimeTick;
        /// <summary>
        /// True when the latest HandleInput saw no recognized press.
        /// </summary>
        private bool m_bInactive;

        /// <summary>
        /// While true, Update holds the idle tick at zero, so the timeout can't fire between
        /// rounds.
        /// </summary>
        private bool m_bBetweenRounds;

        /// <summary>
        /// Set when a player backs out; Release reads it to pick Restart when no next state is
        /// requested.
        /// </summary>
        private bool bBack;
        /// <summary>
        /// Stick edge detection per slot (four entries each): an On flag is true only on the frame
        /// the stick first passes the 0.9 threshold, and the matching IsDown flag remembers it is
        /// still past it, so holding the stick gives one step, not one per frame.
        /// </summary>
        private bool[] bOnLeft;
        private bool[] bLeftIsDown;
        private bool[] bOnRight;
        private bool[] bRightIsDown;
        private bool[] bOnUp;
        private bool[] bUpIsDown;
        private bool[] bOnDown;
        private bool[] bDownIsDown;

        public CharacterCustomizeState() : base() { 
            bOnLeft = new bool[4];
            bLeftIsDown = new bool[4];
            bOnRight = new bool[4];
            bRightIsDown = new bool[4];
            bOnUp = new bool[4];
            bUpIsDown = new bool[4];
            bOnDown = new bool[4];
            bDownIsDown = new bool[4];
        }

        /// <summary>
        /// Creates no scene, so HandleInput does nothing until the overload below runs.
        /// </summary>
        public override void Create()
        {
            base.Create();
        }

        /// <summary>
        /// Builds the scene for the given player and resets the idle timer.
        /// </summary>
        public void Create(int p_iPlayerIdx, bool p_bBetweenRounds)
        {
            base.Create();
            bBack = false;
            m_xCustomizeScene = new CustomizeScene(p_iPlayerIdx, p_bBetweenRounds);

            m_bBetweenRounds = p_bBetweenRounds;
            // Outside between-round customization this player's scene starts in the Character
            // state, the same state that lets Back or B leave the screen.
            if (!m_bBetweenRounds)
            {
                m_xCustomizeScene.m_axCharacterScene[p_iPlayerIdx].xTriActiveState = CharacterScene.TriActiveState.Character;
            }

            m_fInactiveTimeTick = 0f;
            m_bInactive = false;
        }

        public override void Release(bool p_bCreateNextState)
        {
            // The base release and content re-registration run before the next state is chosen,
            // and the scene is released only after that state's Create, so both exist for a
            // moment.
            base.Release(false);

            s_xGame.NewContentRegister();
            GC.Collect();

            // A next-state request takes precedence over bBack; if neither holds, no state is set
            // here.
            if (p_bCreateNextState)
            {
                SetState(GameState.GamePlay, false);
                GetInstance().xGamePlayState.Create();
            }
            else if (bBack)
            {
                // Cleared before switching so a later Release doesn't take this branch again.
                bBack = false;
                SetState(GameState.Restart, false);
                GetInstance().xRestartState.Create();
            }

            if (m_xCustomizeScene != null)
            {
                m_xCustomizeScene.Release();
                m_xCustomizeScene = null;
            }
        }

        public override void Update(UpdateState p_xState)
        {
            // Trial check
            try
            {
                // The trial flag is refreshed every frame; if Guide throws, s_bTrial keeps its
                // previous value.
                if (Guide.IsTrialMode)
                    cGame.s_bTrial = true;
                else
                    cGame.s_bTrial = false;
            }
            catch (Exception e)
            { }

            base.Update(p_xState);

            // The check runs before the tick grows, so the switch comes on the frame after the
            // tick reaches 90. At 60 fps that is about 5400 idle frames.
            if (m_fInactiveTimeTick >= fINACTIVE_TIME)
            {
                SetState(GameState.Restart, false);
                GetInstance().xRestartState.Create();
                return;
            }

            // Any recognized input resets the tick to zero, so the 90 seconds must be
            // uninterrupted.
            if (m_bInactive && !m_bBetweenRounds)
            {
                m_fInactiveTimeTick += p_xState.DeltaTimeSeconds;
            }
            else
            {
                m_fInactiveTimeTick = 0f;
            }
        }

        public override void HandleInput(UpdateState p_xState)
        {
            // Assume idle; each recognized press below clears this.
            m_bInactive = true;

            // Local path, taken when not in network play.
            if (m_xCustomizeScene != null && !NetworkMgr.GetInstance().bPlayNetwork)
            {
                for (int i = 0; i < 4; ++i)
                {
                    int iControl = i;

                    // With s_bControlAll, controller 0 drives every slot, so all four slots read
                    // the same pad.
                    if (cGame.s_bControlAll)
                        iControl = 0;

                    // A Start, A or X release marks start pressed with this slot's index and stops
                    // the scan, so the lowest slot wins. In trial mode this happens only while no
                    // player is playing. In trial mode with at least one player, a press neither
                    // sets nor clears the flag. When no such button was released, the flag is
                    // cleared for this slot and scanning continues, so it stays true only through
                    // a break.
                    if (p_xState.PlayerInput[iControl].InputState.Buttons.Start.OnReleased ||
                        p_xState.PlayerInput[iControl].InputState.Buttons.A.OnReleased ||
                        p_xState.PlayerInput[iControl].InputState.Buttons.X.OnReleased)
                    {
                        if (cGame.s_bTrial)
                        {
                            if (cGame.GetNrOfPlayingPlayers() < 1  )
                            {
                                m_xCustomizeScene.bStartPressed = true;
                                m_xCustomizeScene.iPlayerIdxPressedStart = i;
                                m_bInactive = false;
                                break;
                            }
                        }
                        else
                        {
                            m_xCustomizeScene.bStartPressed = true;
                            m_xCustomizeScene.iPlayerIdxPressedStart = i;
                            m_bInactive = false;
                            break;
                        }
                    }
                    else
                        m_xCustomizeScene.bStartPressed = false;

                    // Back or B on a slot whose scene is in the Character state sets bBack before
                    // Destroy. A later Release without a next-state request then takes the Restart
                    // branch. The loop stops at once.
                    if (p_xState.PlayerInput[iControl].InputState.Buttons.Back.OnPressed ||
                        p_xState.PlayerInput[iControl].InputState.Buttons.B.OnPressed)
                    {
                        if (m_xCustomizeScene.m_axCharacterScene[i].xTriActiveState == CharacterScene.TriActiveState.Character)
                        {
                            bBack = true;
                            Destroy(GetInstance().xCharacterCustomizeState, false);
                            break;
                        }
                    }
                }

                // Second pass: the navigation flags of every non-null character scene are
                // rewritten each frame, so each flag lasts one frame.
                for (int i = 0; i < 4; ++i)
                {
                    if (m_xCustomizeScene.m_axCharacterScene[i] != null)
                    {
                        int iControl = i;
                        if (cGame.s_bControlAll)
                            iControl = 0;

                        if (p_xState.PlayerInput[iControl].InputState.Buttons.Start.OnReleased ||
                            p_xState.PlayerInput[iControl].InputState.Buttons.A.OnReleased ||
                            p_xState.PlayerInput[iControl].InputState.Buttons.X.OnReleased)
                        {
                            // In trial mode, advancing needs at most one playing player and a
                            // scene not in the None state.
                            if (cGame.s_bTrial)
                            {
                                if (cGame.GetNrOfPlayingPlayers() <= 1 && m_xCustomizeScene.m_axCharacterScene[i].xTriActiveState != CharacterScene.TriActiveState.None)
                                {
                                    m_xCustomizeScene.m_axCharacterScene[i].BtnSpinTriBoxNext = true;
                                    m_bInactive = false;
                                }
                            }
                            else
                            {
                                m_xCustomizeScene.m_axCharacterScene[i].BtnSpinTriBoxNext = true;
                                m_bInactive = false;
                            }
                        }
                        else
                            m_xCustomizeScene.m_axCharacterScene[i].BtnSpinTriBoxNext = false;

                        // B release steps the tri-box back. It is written every frame, whatever
                        // the trial state.
                        m_xCustomizeScene.m_axCharacterScene[i].BtnSpinTriBoxPrevious = p_xState.PlayerInput[iControl].InputState.Buttons.B.OnReleased;

                        // D-pad left and right move between GUI objects. Shoulder buttons and
                        // D-pad up and down both change the property.
                        m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectNext = p_xState.PlayerInput[iControl].InputState.Buttons.DpadRight.OnReleased;
                        m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectPrevious = p_xState.PlayerInput[iControl].InputState.Buttons.DpadLeft.OnReleased;
                        m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyNext = p_xState.PlayerInput[iControl].InputState.Buttons.RightShoulder.OnReleased || p_xState.PlayerInput[iControl].InputState.Buttons.DpadUp.OnReleased;
                        m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyPrevious = p_xState.PlayerInput[iControl].InputState.Buttons.LeftShoulder.OnReleased || p_xState.PlayerInput[iControl].InputState.Buttons.DpadDown.OnReleased;

                        // One-shot stick flags are cleared before the edge checks.
                        bOnLeft[i] = false;
                        bOnRight[i] = false;
                        bOnUp[i] = false;
                        bOnDown[i] = false;

                        // Example: X at -0.95 sets bOnLeft and bLeftIsDown. Still at -0.95 next
                        // frame, no new step. Back to -0.5, bLeftIsDown clears, so the next push
                        // past -0.9 steps again. Exactly -0.9 neither sets nor clears.
                        if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.X < -0.9f && !bLeftIsDown[i])
                        {
                            bOnLeft[i] = true;
                            bLeftIsDown[i] = true;
                        }
                        else if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.X > -0.9f)
                        {
                            bLeftIsDown[i] = false;
                        }

                        if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.X > 0.9f && !bRightIsDown[i])
                        {
                            bOnRight[i] = true;
                            bRightIsDown[i] = true;
                        }
                        else if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.X < 0.9f)
                        {
                            bRightIsDown[i] = false;
                        }

                        if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.Y > 0.9f && !bUpIsDown[i])
                        {
                            bOnUp[i] = true;
                            bUpIsDown[i] = true;
                        }
                        else if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.Y < 0.9f)
                        {
                            bUpIsDown[i] = false;
                        }

                        if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.Y < -0.9f && !bDownIsDown[i])
                        {
                            bOnDown[i] = true;
                            bDownIsDown[i] = true;
                        }
                        else if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.Y > -0.9f)
                        {
                            bDownIsDown[i] = false;
                        }

                        // A stick step is merged only when the matching button didn't already set
                        // the flag, so a button and a stick flick on the same frame give one step.
                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectNext)
                            m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectNext = bOnRight[i];

                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectPrevious)
                            m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectPrevious = bOnLeft[i];

                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyNext)
                            m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyNext = bOnUp[i];

                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyPrevious)
                            m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyPrevious = bOnDown[i];

                        // Any navigation flag counts as activity for the idle timer.
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnSpinTriBoxPrevious) m_bInactive = false;
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectNext) m_bInactive = false;
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectPrevious) m_bInactive = false;
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyNext) m_bInactive = false;
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyPrevious) m_bInactive = false;

                        // BtnReady is rebuilt every frame: true if Start, A or X was released,
                        // checked in that order.
                        m_xCustomizeScene.m_axCharacterScene[i].BtnReady = false;

                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnReady)
                        {
                            m_xCustomizeScene.m_axCharacterScene[i].BtnReady = p_xState.PlayerInput[iControl].InputState.Buttons.Start.OnReleased;
                        }
                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnReady)
                        {
                            m_xCustomizeScene.m_axCharacterScene[i].BtnReady = p_xState.PlayerInput[iControl].InputState.Buttons.A.OnReleased;
                        }
                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnReady)
                        {
                            m_xCustomizeScene.m_axCharacterScene[i].BtnReady = p_xState.PlayerInput[iControl].InputState.Buttons.X.OnReleased;
                        }
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnReady) m_bInactive = false;
                    }
                }
            }
            else
            if (m_xCustomizeScene != null)
            {
                // Network path: the same start detection, with no trial or control-all handling.
                for (int i = 0; i < 4; ++i)
                {
                    int iControl = i;

                    if (p_xState.PlayerInput[iControl].InputState.Buttons.Start.OnReleased ||
                        p_xState.PlayerInput[iControl].InputState.Buttons.A.OnReleased ||
                        p_xState.PlayerInput[iControl].InputState.Buttons.X.OnReleased)
                    {
                        m_xCustomizeScene.bStartPressed = true;
                        m_xCustomizeScene.iPlayerIdxPressedStart = i;
                        m_bInactive = false;
                        break;
                    }

                    m_xCustomizeScene.bStartPressed = false;
                }


                Scoreboard.GetNrOfPlaying();

                // For each controller that has a net player, i is swapped for that player's index.
                // The scene and the edge arrays are then indexed by player, while input still
                // comes from controller iControl. Example: controller 2 owning player 0 drives
                // m_axCharacterScene[0].
                for (int i = 0; i < 4; ++i)
                {
                    if (NetworkMgr.GetNetPlayerByControllerId(i) != null)
                    {
                        int iControl = i;
                        int ii = i;
                        i = (int)NetworkMgr.GetNetPlayerByControllerId(i).GetPlayerIdx();

                        // Unlike the local path, advancing here has no trial gating.
                        if (p_xState.PlayerInput[iControl].InputState.Buttons.Start.OnReleased ||
                            p_xState.PlayerInput[iControl].InputState.Buttons.A.OnReleased ||
                            p_xState.PlayerInput[iControl].InputState.Buttons.X.OnReleased)
                        {
                            m_xCustomizeScene.m_axCharacterScene[i].BtnSpinTriBoxNext = true;
                            m_bInactive = false;
                        }
                        else
                            m_xCustomizeScene.m_axCharacterScene[i].BtnSpinTriBoxNext = false;

                        m_xCustomizeScene.m_axCharacterScene[i].BtnSpinTriBoxPrevious = p_xState.PlayerInput[iControl].InputState.Buttons.B.OnReleased;
                        m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectNext = p_xState.PlayerInput[iControl].InputState.Buttons.DpadRight.OnReleased;
                        m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectPrevious = p_xState.PlayerInput[iControl].InputState.Buttons.DpadLeft.OnReleased;
                        m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyNext = p_xState.PlayerInput[iControl].InputState.Buttons.RightShoulder.OnReleased || p_xState.PlayerInput[iControl].InputState.Buttons.DpadUp.OnReleased;
                        m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyPrevious = p_xState.PlayerInput[iControl].InputState.Buttons.LeftShoulder.OnReleased || p_xState.PlayerInput[iControl].InputState.Buttons.DpadDown.OnReleased;

                        bOnLeft[i] = false;
                        bOnRight[i] = false;
                        bOnUp[i] = false;
                        bOnDown[i] = false;

                        if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.X < -0.9f && !bLeftIsDown[i])
                        {
                            bOnLeft[i] = true;
                            bLeftIsDown[i] = true;
                        }
                        else if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.X > -0.9f)
                        {
                            bLeftIsDown[i] = false;
                        }

                        if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.X > 0.9f && !bRightIsDown[i])
                        {
                            bOnRight[i] = true;
                            bRightIsDown[i] = true;
                        }
                        else if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.X < 0.9f)
                        {
                            bRightIsDown[i] = false;
                        }

                        if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.Y > 0.9f && !bUpIsDown[i])
                        {
                            bOnUp[i] = true;
                            bUpIsDown[i] = true;
                        }
                        else if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.Y < 0.9f)
                        {
                            bUpIsDown[i] = false;
                        }

                        if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.Y < -0.9f && !bDownIsDown[i])
                        {
                            bOnDown[i] = true;
                            bDownIsDown[i] = true;
                        }
                        else if (p_xState.PlayerInput[iControl].InputState.ThumbSticks.LeftStick.Y > -0.9f)
                        {
                            bDownIsDown[i] = false;
                        }

                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectNext)
                            m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectNext = bOnRight[i];

                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectPrevious)
                            m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectPrevious = bOnLeft[i];

                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyNext)
                            m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyNext = bOnUp[i];

                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyPrevious)
                            m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyPrevious = bOnDown[i];

                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnSpinTriBoxPrevious) m_bInactive = false;
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectNext) m_bInactive = false;
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnGuiObjectPrevious) m_bInactive = false;
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyNext) m_bInactive = false;
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnGuiPropertyPrevious) m_bInactive = false;

                        m_xCustomizeScene.m_axCharacterScene[i].BtnReady = false;

                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnReady)
                        {
                            m_xCustomizeScene.m_axCharacterScene[i].BtnReady = p_xState.PlayerInput[iControl].InputState.Buttons.Start.OnReleased;
                        }
                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnReady)
                        {
                            m_xCustomizeScene.m_axCharacterScene[i].BtnReady = p_xState.PlayerInput[iControl].InputState.Buttons.A.OnReleased;
                        }
                        if (!m_xCustomizeScene.m_axCharacterScene[i].BtnReady)
                        {
                            m_xCustomizeScene.m_axCharacterScene[i].BtnReady = p_xState.PlayerInput[iControl].InputState.Buttons.X.OnReleased;
                        }
                        if (m_xCustomizeScene.m_axCharacterScene[i].BtnReady) m_bInactive = false;

                        // Restore the controller index so the loop goes on over controllers, not
                        // player indices.
                        i = ii;
                    }
                }

            }

            // The base handler runs after all scene flags for this frame are written.
            base.HandleInput(p_xState);
        }
    }
}
