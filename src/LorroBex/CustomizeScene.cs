/*
 * Runs the character-customization screen. Init builds the menu box with four decorative child
 * entities, a hidden countdown text, one CharacterScene for each slot from 0 to 3, and a camera
 * entity that glides from z 1600 to z 1220. Each Update runs the base entity update first and then
 * stops unless the game state is CharacterCustomize. Past that check it aims the camera while it
 * moves and sets the static CharacterScene flags when the camera arrives and when every active
 * player is Ready. It also runs two countdowns: a 3-second one once everyone is ready, and a
 * 60-second entity lifetime between rounds, either of which ends in Destroy. Release tears down
 * the camera, text, cues and the four scenes before the base Release.
 */
using System;
using Microsoft.Xna.Framework;

namespace LorroBex
{
    public class CustomizeScene : Entity
    {
        /// <summary>
        /// Seconds the all-ready countdown runs, measured by m_fReadyTimeTick, before the scene
        /// destroys itself.
        /// </summary>
        private const float fREADY_TIME = 3.0f;
        private float m_fReadyTimeTick;

        private int m_iPlayerIdx;
        /// <summary>
        /// Number of active players, recounted from zero every Update from the scenes'
        /// bPlayerActive flags.
        /// </summary>
        private int m_iPlayerCnt;

        private bool m_bAllReady;
        /// <summary>
        /// True when built between rounds: no slot is preselected, and the camera's arrival starts
        /// a 60-second lifetime with a visible countdown.
        /// </summary>
        private bool m_bBetweenRounds;

        private cText m_xCountDown;
        private int m_iCountDownText;

        private Vector3 vSTART_POSITION = new Vector3(0f, 400f, 0f);
        /// <summary>
        /// Shared placement of this entity and its four children; the two gear children are offset
        /// from it afterwards.
        /// </summary>
        private Vector3 vSTOP_POSITION = new Vector3(0f, 95f, 0f);

        /// <summary>
        /// Camera path endpoints: the camera entity starts at z 1600 and MoveTo carries it to z
        /// 1220, always looking at (0, 1, 0).
        /// </summary>
        private Vector3 m_vCameraStartPosition;
        private Vector3 m_vCameraStopPosition;
        private Entity m_xCameraEntity;

        /// <summary>
        /// Set together with iPlayerIdxPressedStart; Update acts on them only when this entity's
        /// own Move is idle and that slot is empty.
        /// </summary>
        public bool bStartPressed;
        public int iPlayerIdxPressedStart;
        public CharacterScene[] m_axCharacterScene;

        /// <summary>
        /// Last whole-second value passed to CountdownSound; it starts at 0, so a first call with 0
        /// plays nothing.
        /// </summary>
        private int m_iLastCountDownValue;
        
        public CustomizeScene(int p_iPlayerIdx, bool p_bBetweenRounds)
        {
            m_bBetweenRounds = p_bBetweenRounds;
            m_iPlayerIdx = p_iPlayerIdx;
            
            Init();
        }
        private void Init()
        {
            // Cleared before the camera starts moving, so character scenes treat the camera as in
            // motion until Update reports its arrival.
            CharacterScene.bCustomizeSceneCameraDone = false;

            m_vCameraStartPosition = new Vector3(0.0f, 0.0f, 1600.0f);
            m_vCameraStopPosition = new Vector3(0.0f, 0.0f, 1220.0f);
            m_xCameraEntity = new Entity();
            // The camera is a plain Entity, so it registers in the global entity list and
            // UpdateAll drives its MoveComponent.
            m_xCameraEntity.AddComponent(new TransformComponent(m_xCameraEntity, m_vCameraStartPosition));
            m_xCameraEntity.AddComponent(new MoveComponent(m_xCameraEntity, 2.0f));

            // Aims the real camera from the start position now, so the first frames match the
            // camera entity before Update starts following it.
            cGame.s_xCamera.LookAt(new Vector3(0.0f, 1.0f, 0.0f), m_vCameraStartPosition, Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(12.0f);

            bStartPressed = false;
            iPlayerIdxPressedStart = 0;
            m_bAllReady = false;

            m_fReadyTimeTick = 0.0f;

            m_xStringID = "MainMenu";
            m_bIsActive = true;
            BaseParent = this;

            AddComponent(new TransformComponent(this, vSTOP_POSITION));
            AddComponent(new MoveComponent(this, 10.0f));
            AddComponent(new MeshComponent(this, "Models/Menu/Topbox/Main Top"));
            AddComponent(new AudioComponent(this, false));

            AddComponent(new PointLightComponent(this, new Vector3(0.0f, -295.0f, 300.0f), false, 2000, Color.FloralWhite, 0.115f));

            // The loop below copies this scale to all four children.
            m_xTransform.Scale = new Vector3(0.9f, 0.8f, 0.9f);

            m_axChildren.Add(new Entity());
            m_axChildren.Add(new Entity());
            m_axChildren.Add(new Entity());
            m_axChildren.Add(new Entity());

            // nIdx is pre-incremented, so the children get background, supports and the two gears
            // in that order, leaving nIdx at 3.
            int nIdx = 0;
            m_axChildren[nIdx].AddComponent(new TransformComponent(m_axChildren[nIdx], vSTOP_POSITION));
            m_axChildren[nIdx].AddComponent(new MeshComponent(m_axChildren[nIdx], "Models/Menu/Background/Background"));
            m_axChildren[++nIdx].AddComponent(new TransformComponent(m_axChildren[nIdx], vSTOP_POSITION));
            m_axChildren[nIdx].AddComponent(new MeshComponent(m_axChildren[nIdx], "Models/Menu/Background support/Background Supports"));
            m_axChildren[++nIdx].AddComponent(new TransformComponent(m_axChildren[nIdx], vSTOP_POSITION));
            m_axChildren[nIdx].AddComponent(new MeshComponent(m_axChildren[nIdx], "Models/Menu/Gears/Menu Gear"));
            m_axChildren[nIdx].AddComponent(new AnimationComponent(m_axChildren[nIdx]));
            m_axChildren[nIdx].Animation.PlayLoopingAnim(2);
            m_axChildren[nIdx].Transform.Position += new Vector3(-260.0f, -200.0f, -100.0f);
            m_axChildren[++nIdx].AddComponent(new TransformComponent(m_axChildren[nIdx], vSTOP_POSITION));
            m_axChildren[nIdx].AddComponent(new MeshComponent(m_axChildren[nIdx], "Models/Menu/Gears/Menu Gear2"));
            m_axChildren[nIdx].AddComponent(new AnimationComponent(m_axChildren[nIdx]));
            m_axChildren[nIdx].Animation.PlayLoopingAnim(2);
            m_axChildren[nIdx].Transform.Position += new Vector3(260.0f, 0.0f, -100.0f);

            // Counts nIdx down from 3 to 0, giving every child the box's scale; Vector3 is a
            // struct, so each child gets its own copy.
            for (; nIdx >= 0; --nIdx) m_axChildren[nIdx].Transform.Scale = m_xTransform.Scale;

            m_xCountDown = new cText();
            m_iCountDownText = 0;
            m_xCountDown.Text = "00 : " + m_iCountDownText.ToString();
            // Centres the text from its measured width, which is why the position is recomputed
            // each time the text changes; the vertical coordinate is minus 8% of the window
            // height.
            m_xCountDown.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xCountDown.Size.X * 0.5f, cGame.s_WindowHeight * -0.08f);
            m_xCountDown.bDraw = false;
            
            m_axCharacterScene = new CharacterScene[4];

            m_iPlayerCnt = 0;

            m_axCharacterScene[0] = new CharacterScene(0, m_bBetweenRounds);
            m_axCharacterScene[1] = new CharacterScene(1, m_bBetweenRounds);
            m_axCharacterScene[2] = new CharacterScene(2, m_bBetweenRounds);
            m_axCharacterScene[3] = new CharacterScene(3, m_bBetweenRounds);

            // Update follows the camera entity's position for as long as this move keeps
            // m_bMoveToActive set.
            m_xCameraEntity.Move.MoveTo(m_vCameraStopPosition, true, true);

            // In a fresh customization, slots of players already on a team start in the Character
            // state; in a non-team game the constructing player's slot is also forced to
            // Character.
            if (!m_bBetweenRounds)
            {
                for (int i = 0; i < 4; ++i)
                {
                    if (cGame.m_axPlayerList[i].m_eTeam != Player.eTeamType.None) m_axCharacterScene[i].xTriActiveState = CharacterScene.TriActiveState.Character;
                }

                if (!State.GetInstance().xMainMenuState.bTeamGame)
                    m_axCharacterScene[m_iPlayerIdx].xTriActiveState = CharacterScene.TriActiveState.Character;
            }

            if (m_xAudio != null)
                m_xAudio.PlayCue("MNUBGM", true);
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            // The base update runs component updates and the lifetime tick even when the state
            // check below returns early.
            base.Update(p_xState);
            if (State.GetGameState() != State.GameState.CharacterCustomize)
                return;

            // While the camera entity is moving, the real camera is re-aimed from its position and
            // the transition cue is requested on each of those frames.
            if (m_xCameraEntity.Move.m_bMoveToActive)
            {
                cGame.s_xCamera.LookAt(new Vector3(0.0f, 1.0f, 0.0f), m_xCameraEntity.Transform.Position, Vector3.Up);
                
                if (m_xAudio != null)
                    m_xAudio.PlayCue("MNUTransition", false);
            }

            // Remaining lifetime rounded to the nearest second: with fTimeToLive 60 and a tick of
            // 52.3, 7.7 becomes 8 and shows as "00 : 08", while 12.4 shows as "00 : 12"; only
            // values below 10 get the extra zero.
            m_iCountDownText = Convert.ToInt16(fTimeToLive - fTimeToLiveTick);
            if (Convert.ToInt16(fTimeToLive - fTimeToLiveTick) >= 10)
            {
                m_xCountDown.Text = "00 : " + m_iCountDownText.ToString();
            }
            else
            {
                m_xCountDown.Text = "00 : 0" + m_iCountDownText.ToString();
            }
            m_xCountDown.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xCountDown.Size.X * 0.5f, cGame.s_WindowHeight * -0.08f);

            // On camera arrival the static flag frees the character scenes; between rounds the
            // 60-second lifetime starts here, and the base Update calls Destroy once
            // fTimeToLiveTick reaches it.
            if (m_xCameraEntity.Move.bMoveToOnMoveToDone)
            {
                CharacterScene.bCustomizeSceneCameraDone = true;
                
                if (m_bBetweenRounds)
                {
                    m_xCountDown.bDraw = true;
                    fTimeToLive = 60.0f;
                }
                else
                    m_xCountDown.bDraw = false;
            }

            // Creates a scene for the player who pressed start when that slot is empty and marks
            // it active; the recount below replaces the incremented count.
            if (bStartPressed && !m_xMove.m_bMoveToActive && m_axCharacterScene[iPlayerIdxPressedStart] == null)
            {
                ++m_iPlayerCnt;
                m_axCharacterScene[iPlayerIdxPressedStart] = new CharacterScene(iPlayerIdxPressedStart, m_bBetweenRounds);
                m_axCharacterScene[iPlayerIdxPressedStart].bPlayerActive = true;
            }

            m_iPlayerCnt = 0;
            for(int i = 0; i < 4; ++i)
            {
                if (m_axCharacterScene[i] != null && m_axCharacterScene[i].bPlayerActive)
                    ++m_iPlayerCnt;
            }

            // Runs only with two or more active players; with fewer, both ready flags keep their
            // previous values. nCounter counts every non-null slot passed, active or not, so with
            // slots 1 and 3 active and Ready the flags turn true at slot 1; an active slot that is
            // not Ready later in the scan clears them again and stops it.
            if(m_iPlayerCnt > 1)
            {
                int nCounter = 0;
                for(int i = 0; i < 4; ++i)
                {
                    if(m_axCharacterScene[i] != null)
                    {
                        if (m_axCharacterScene[i].bPlayerActive && m_axCharacterScene[i].xTriActiveState != CharacterScene.TriActiveState.Ready)
                        {
                            m_bAllReady = false;
                            CharacterScene.bAllReady = false;
                            break;
                        }
                        else
                            ++nCounter;

                        if (nCounter == m_iPlayerCnt)
                        {
                            m_bAllReady = true;
                            CharacterScene.bAllReady = true;
                        }
                    }
                }
            }

            if(m_bAllReady)
            {
                // bDone ends true only if at least one slot exists and no scene's Move has a
                // rotation running; the scan stops at the first rotating scene.
                bool bDone = false;

                for(int i = 0; i < 4; ++i)
                {
                    if(m_axCharacterScene[i] != null)
                    {
                        if(!m_axCharacterScene[i].Move.bRotateToActive)
                        {
                            bDone = true;
                        }
                        else
                        {
                            bDone = false;
                            break;
                        }
                    }
                }

                if (bDone)
                {
                    // Destroy only queues the release, so the rest of this block still runs this
                    // frame.
                    if (m_fReadyTimeTick >= fREADY_TIME)
                        Destroy();

                    // The text uses the tick before this frame's delta is added: at a tick of 1.6,
                    // 3 - 1.6 = 1.4 rounds to 1 and shows "00 : 01".
                    if (Convert.ToInt16(fREADY_TIME - m_fReadyTimeTick) >= 10)
                    {
                        m_xCountDown.Text = "00 : " + Convert.ToInt16(fREADY_TIME - m_fReadyTimeTick).ToString();
                    }
                    else
                    {
                        m_xCountDown.Text = "00 : 0" + Convert.ToInt16(fREADY_TIME - m_fReadyTimeTick).ToString();
                    }
                    m_xCountDown.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xCountDown.Size.X * 0.5f, cGame.s_WindowHeight * -0.08f);
                    m_xCountDown.bDraw = true;

                    m_fReadyTimeTick += p_xState.DeltaTimeSeconds;

                    // The sound uses the tick after the delta, and CountdownSound reacts only to
                    // changes, so it fires as the rounded value steps through 2, 1 and 0.
                    CountdownSound(Convert.ToInt16(fREADY_TIME - m_fReadyTimeTick));
                }
            }

            // Covers the last three seconds of a finite lifetime, which here is the 60-second
            // between-rounds timer; an fTimeToLive of -1 means no lifetime.
            if (fTimeToLive != -1 && fTimeToLive - fTimeToLiveTick <= 3f)
            {
                if (Convert.ToInt16(fTimeToLive - fTimeToLiveTick) >= 10)
                {
                    m_xCountDown.Text = "00 : " + Convert.ToInt16(fTimeToLive - fTimeToLiveTick).ToString();
                }
                else
                {
                    m_xCountDown.Text = "00 : 0" + Convert.ToInt16(fTimeToLive - fTimeToLiveTick).ToString();
                }
                
                m_xCountDown.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xCountDown.Size.X * 0.5f, cGame.s_WindowHeight * -0.08f);
                m_xCountDown.bDraw = true;

                CountdownSound(Convert.ToInt16(fTimeToLive - fTimeToLiveTick));
            }

            // Clears the static BonusText reset flag on every frame this state is active.
            if (BonusText.s_bReset)
            {
                BonusText.s_bReset = false;
            }
        }

        /// <summary>
        /// Gives feedback only when the whole-second value changes, so frames with the same value
        /// stay silent. A value of 0 passes 1.0 instead of 0.2 as the last vibration argument, and
        /// every change plays the countdown cue.
        /// </summary>
        private void CountdownSound(int p_iValue)
        {
            if (m_iLastCountDownValue != p_iValue)
            {
                m_iLastCountDownValue = p_iValue;
                if(p_iValue == 0)
                {
                    Vibration.VibrationOnAll(0.5f, 0.5f, 0.0f, 0.0f, 1.0f, true);
                }
                else
                {
                    Vibration.VibrationOnAll(0.5f, 0.5f, 0.0f, 0.0f, 0.2f, true);
                }

                if (m_xAudio != null)
                    m_xAudio.PlayCue("MNUCountdown", false);
            }
        }

        /// <summary>
        /// Releases the customize state only if it is still the current game state. It then clears
        /// the static camera flag so the next scene's characters wait for their camera again, frees
        /// the camera entity, text and cues, and releases the four scenes in reverse slot order
        /// before the base Release removes this entity, its children and its components.
        /// </summary>
        public override void Release()
        {
            if (State.GetGameState() == State.GameState.CharacterCustomize)
                State.GetInstance().xCharacterCustomizeState.Release(true);

            CharacterScene.bCustomizeSceneCameraDone = false;

            if (m_xCameraEntity != null)
            {
                m_xCameraEntity.Release();
                m_xCameraEntity = null;
            }

            if (m_xCountDown != null)
            {
                m_xCountDown.Release();
                m_xCountDown = null;
            }

            if (m_xAudio != null)
                m_xAudio.ReleaseCue("MNUCountdown");
            
            if (m_xAudio != null)
                m_xAudio.ReleaseCue("MNUTransition");

            for (int i = m_axCharacterScene.Length - 1; i >= 0; --i)
            {
                if (m_axCharacterScene[i] != null)
                {
                    m_axCharacterScene[i].Release();
                    m_axCharacterScene[i] = null;
                }
            }

            base.Release();
        }
    }
}
