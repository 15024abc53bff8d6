/*
 * Runs a single stomper entity that repeatedly drops onto a random level piece, grabs it and
 * carries it out of the world. Its state is a set of bit flags in m_State. Init sets SLEEP, and
 * after ten seconds asleep Update calls SelectPieceToGrab, which starts the TOWARDS descent.
 * CheckLevelPieceCollision then lands and sets WAITING, and a timer calls StopWaiting, which sets
 * GRABBING. About a second after the grab animation passes 2.8 seconds, Away sets AWAY. Leaving
 * the world bounds returns the stomper to SLEEP. The piece is addressed in the shared
 * cLevel.g_xLevelPieces grid at m_vLevelPieceToGrab.
 */
namespace LorroBex
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using Xen.Camera;
    using Xen.Ex.Graphics;
    using Xen.Graphics;
    using Xen.Ex.Geometry;
    using Xen.Ex.Graphics2D;
    using Xen.Ex.Graphics.Content;
    using Xen;
    using System.Xml.Serialization;

    public class cLevelPieceStomper : Entity
    {
        /// <summary>
        /// Values are powers of two, so several flags can be held at once. Update acts on TOWARDS,
        /// AWAY, SLEEP and GRABBING in that priority.
        /// </summary>
        public enum State
        {
            NONE = 0,
            AWAY = 1,
            TOWARDS = 2,
            SLEEP = 4,
            GRABBING = 8,
            WAITING = 16
        }
        private const float m_fStartTimer = 1f;
        private float m_fStartTick;
        private bool m_bStarted;
        public const float m_iUpdateFrequency = 10f;
        public const float m_fSpeed = 5f;
        private const float m_fSteamSpawnTime = 0f;
        private bool m_bAnimationMoveFix;
        private const float m_fAnimationWaitTimer = 1f;
        private const float m_fGrabOffset = 500f;
        public const float m_fLevelPieceOffset = 7000;
        private const float m_fAwayTime = 1f;
        private bool m_bStartAwayTimer;
        private float m_fAwayTick;
        /// <summary>
        /// Live instance count shared by all stompers: the constructor raises it and Release lowers
        /// it.
        /// </summary>
        private static int s_iCount = 0;
        public float m_iDeltaTime = 0;
        public float randTimeGrabber;
        public int minTimeGrabber;
        public int maxTimeGrabber;
        public Random rand;
        public State m_State;
        public Vector3[] m_vGrabPosition;
        public cLevelPiece[] m_axLevelPieceToGrab;
        public int m_iLevelPiecesWidth;
        public int m_iLevelPiecesHeight;
        public Vector2 m_vLevelPieceToGrab;
        private float m_fDelay;
        private float m_fDelayTick = 0;
        public int m_iGrabIndex = 0;
        public int iOldRand;
        private SteamSpawner m_xSteamSpawner;
        private cDeadlyStomper m_xDeadlyStomper;
        /// <summary>
        /// Only the first live instance sets itself up. Any further instance is destroyed at once
        /// and returns with no components.
        /// </summary>
        public cLevelPieceStomper()
        {
            s_iCount++;
            if (s_iCount > 1)
            {
                this.Destroy();
                return;
            }

            m_xStringID = "StomperJAO";
            eType = EntityType.Stomper;
            BaseParent = this;

            // Components
            AddComponent(new TransformComponent(this, new Vector3(0f, 10000f, 0f)));
            m_xTransform.Scale = new Vector3(3f, 3f, 3f);
            AddComponent(new MeshComponent(this, @"Models\Stomper2\Stomper (Done)"));
            AddComponent(new MoveComponent(this, 6f));
            AddComponent(new MaterialShaderComponent(this));
            AddComponent(new AnimationComponent(this));
            AddComponent(new AudioComponent(this, true));

            // The collider is the first mesh's static bounds trimmed by 75 on X and 15 on Z on
            // each side, and it is added only when a mesh loaded. The deadly stomper exists only
            // with a collider and is trimmed by a further 100 on X and 50 on Z.
            if (this.m_xMesh != null)
                AddComponent(new ColliderComponent(this, Mesh.Model.ModelData.Meshes[0].StaticBounds.Minimum + new Vector3(75f, 0f, 15f), Mesh.Model.ModelData.Meshes[0].StaticBounds.Maximum - new Vector3(75f, 0f, 15f)));

            m_xMaterialShader.Shader.SpecularColour = new Vector3(0.8f, 0.8f, 0.8f);

            if (m_xCollider != null)
            {
                Vector3 vOffsetXZ = new Vector3(100f, 0f, 50f);
                m_xDeadlyStomper = new cDeadlyStomper(this, m_xCollider.MinOffset + vOffsetXZ, m_xCollider.MaxOffset - vOffsetXZ);
            }
            m_xSteamSpawner = new SteamSpawner(300f);
            m_bIsActive = false;
            m_bStarted = false;
            m_bAnimationMoveFix = false;
            m_bStartAwayTimer = false;
        }

        public void Init(int iLevelPieceWidth, int iLevelPieceHeight)
        {

            m_iGrabIndex = 0;
            m_iLevelPiecesWidth = iLevelPieceWidth;
            m_iLevelPiecesHeight = iLevelPieceHeight;
            minTimeGrabber = 1;
            maxTimeGrabber = 2;

            m_iDeltaTime = 0;
            rand = new Random();
            randTimeGrabber = rand.Next(minTimeGrabber, maxTimeGrabber + 1);

            m_fDelay = 0.5f;
            m_fDelayTick = 0f;

            // SLEEP is the state in which Update counts toward the first grab.
            this.AddState(State.SLEEP);
        }


        /// <summary>
        /// Updates stomper
        /// </summary>
        /// <param name="p_xState"></param>
        public override void Update(Xen.UpdateState p_xState)
        {
            if (LorroBex.State.GetGameState() != LorroBex.State.GameState.GamePlay)
            {
                this.Destroy();
            }      
            base.Update(p_xState);

            // Start Delay Timer
            if (!m_bStarted)
            {
                m_fStartTick += p_xState.DeltaTimeSeconds;
                if (m_fStartTick > m_fStartTimer)
                {
                    m_bIsActive = true;
                    m_bStarted = true;
                }
            }

            if (m_bIsActive)
            {
                // Only the first matching flag in this chain is handled. A stomper holding only
                // WAITING does nothing here until its TimerComponent calls StopWaiting.
                if ((m_State & State.TOWARDS) == State.TOWARDS)
                {
                    m_xAudio.PlayCue("LVLStomperDown", false);
                    CheckLevelPieceCollision();
                }

                else if ((m_State & State.AWAY) == State.AWAY)
                {
                    // play only evrey 'xx' seconds on the clock
                    if (m_fDelayTick > m_fDelay)
                    {
                        m_xAudio.PlayCue("LVLStomperAway", false);
                        m_xAudio.ReleaseCue("LVLStomperStomp");
                        m_xAudio.ReleaseCue("LVLStomperDown");
        
                        m_fDelayTick = 0;
                    }
                    m_fDelayTick += p_xState.DeltaTimeSeconds;
                }

                else if ((m_State & State.SLEEP) == State.SLEEP)
                {
                    m_xAudio.ReleaseCue("LVLStomperAway");
                    m_xAudio.ReleaseCue("LVLStomperAlarm");
                    // Only SLEEP advances m_iDeltaTime, so only time spent asleep counts toward
                    // the next grab. Zeroing the temp offsets and re-attaching the deadly stomper
                    // undo what the landing and StopWaiting changed.
                    m_iDeltaTime += p_xState.DeltaTimeSeconds; 
                    m_xCollider.SetTempOffset(Vector3.Zero);
                    if (m_xDeadlyStomper != null)
                    {
                        m_xDeadlyStomper.Collider.SetTempOffset(Vector3.Zero);
                        m_xDeadlyStomper.bFollowParent = true;
                    }
                }
                else if ((m_State & State.GRABBING) == State.GRABBING)
                {
                    if (!this.CheckState(State.WAITING))
                    {
                        Xen.Ex.Graphics.AnimationInstance ai = m_xAnimation.AnimInstance;
                        // The animation is frozen only once per grab, because StopWaiting arms
                        // m_bAnimationMoveFix. The freeze zeroes PlaybackSpeed on the read
                        // instance and assigns it back.
                        if (ai.Time > 2.8f)
                        {
                            if (m_bAnimationMoveFix)
                            {
                                m_bAnimationMoveFix = false;
                                Xen.Ex.Graphics.AnimationInstance xStoppedInstance = m_xAnimation.AnimInstance;
                                xStoppedInstance.PlaybackSpeed = 0;
                                m_xAnimation.AnimInstance = xStoppedInstance;
                            }
                            m_bStartAwayTimer = true;
                        }
                    }
                    

                    // Start Stop Animation Timer
                    if (m_bStartAwayTimer)
                    {
                        // if the total stop time exceeds ... then let the madness begin again!
                        if (m_fAwayTick > m_fAwayTime)
                        {
                            Away();
                        }
                        else
                        {
                            // Keep adding time!
                            m_fAwayTick += p_xState.DeltaTimeSeconds;
                        }
                    }
                }
                
                // Update timer
                if (m_iDeltaTime > m_iUpdateFrequency)
                {
                    SelectPieceToGrab();
                    m_iDeltaTime = 0;
                }

                // Once the stomper is more than 8000 units from the world centre in height while
                // carrying a piece away, the piece is deactivated and stopped, and the stomper
                // sleeps again.
                if (this.InsideWorldBounds() == false && (m_State & State.AWAY) == State.AWAY)
                {
                    m_xAudio.ReleaseCue("LVLSteamSteam");
                    m_xAnimation.AnimInstance.StopAnimation();
                    cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].IsActive = false;
                    cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move.Velocity = Vector3.Zero;
                    this.RemoveState(State.AWAY);
                    this.AddState(State.SLEEP);
                }

            }

        }


        /// <summary>
        /// Reverses the stomper's last nonzero velocity and gives the grabbed piece the same
        /// velocity and speed, so both leave together.
        /// </summary>
        public void Away()
        {
            m_bStartAwayTimer = false;
            m_xMove.Velocity = (m_xMove.LastVelocityNotZero) * -1;
            cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move.Velocity = m_xMove.Velocity;
            cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move.Speed = m_xMove.Speed;

            RemoveState(State.GRABBING);
            AddState(State.AWAY);  
        }

        /// <summary>
        /// Chooses X from 1 to 3 and Y from 1 to 2, since Next excludes its upper bound, and
        /// redraws until the piece has IsGrabbed false. The stomper is then placed 7000 units above
        /// that piece and set moving down at speed 5.
        /// </summary>
        public void SelectPieceToGrab()
        {
            Random rand = new Random();

            // Draws 0 to 3, always different from the value stored by the previous call.
            int random;
            do
            {
                random = rand.Next(4);
            } while (random == iOldRand);
            
            iOldRand = random;

            int x0 = 1;
            int y0 = 1;
            int x1 = 4;
            int y1 = 3;

            Vector3 vTranslate = new Vector3();
            m_xMove.Velocity = Vector3.Zero;
            vTranslate.Y = m_fLevelPieceOffset;
            m_xMove.SetVelocityY( -m_fSpeed );
            do
            {

                if (x0 != x1)
                {
                    m_vLevelPieceToGrab.X = rand.Next(x0, x1);
                }
                else
                {
                    m_vLevelPieceToGrab.X = x0;
                }

                if (y0 != y1)
                {
                    m_vLevelPieceToGrab.Y = rand.Next(y0, y1);
                }
                else
                {
                    m_vLevelPieceToGrab.Y = y0;
                }
            } while (cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].IsGrabbed);
            Transform.Position = cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Transform.Position + vTranslate;
            cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].m_bGettingGrabbed = true;
            this.RemoveState(State.SLEEP);
            this.AddState(State.TOWARDS);
            m_xAudio.PlayCue("LVLStomperAlarm", false);

        }

        public bool InsideWorldBounds()
        {
            if (System.Math.Abs(Transform.Position.Y - cLevel.s_xWorldBounds.vCenter.Y) > 8000)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs each frame during TOWARDS. Within 1500 units of height the descent speeds up to 15.
        /// Within 500 units the stomper lands: the deadly stomper is detached and parked far away,
        /// the piece is marked grabbed and stopped, and speed drops to 6. The state then becomes
        /// WAITING, so the landing runs once per descent. Example: at 1200 units only the speed
        /// change happens.
        /// </summary>
        public void CheckLevelPieceCollision()
        {         
            if (System.Math.Abs(Transform.Position.Y - cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Transform.Position.Y) <= 1500f)
            {
                this.m_xMove.Speed = 15;
            }

            if (System.Math.Abs(Transform.Position.Y - cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Transform.Position.Y) <= m_fGrabOffset)
            {
                if( m_xDeadlyStomper != null && m_xDeadlyStomper.Transform != null )
                {
                    m_xDeadlyStomper.bFollowParent = false;
                    m_xDeadlyStomper.Transform.Position = new Vector3( 10000f, 10000f, 10000f );
                }

                m_xAudio.PlayCue("LVLStomperStomp", false);
                Vibration.VibrationOnAll(1.0f, 1.0f, 0.0f, 0.0f, 0.6f, true);
                this.m_xMove.Speed = 6;
                this.m_fAwayTick = 0;
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move.m_bMoveToActive = false;
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].IsGrabbed = true;
                cLevel.g_xLevelPieces[(int)m_vLevelPieceToGrab.X][(int)m_vLevelPieceToGrab.Y].Move.Velocity = Vector3.Zero;
                m_xMove.Velocity = Vector3.Zero;
                this.RemoveState(State.TOWARDS);
                this.AddState(State.WAITING);

                // Smoke puff at the impact point
                Entity smoke = new Entity();
                smoke.fTimeToLive = 0.7f;
                smoke.AddComponent( new TransformComponent( smoke, new Vector3( Transform.Position.X, Transform.Position.Y - 400, Transform.Position.Z ) ) );
                smoke.AddComponent( new ParticleComponent( smoke, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.Stomper ) );
                // After m_fAnimationWaitTimer, one second, this timer calls StopWaiting.
                this.AddComponent(new TimerComponent(this, StopWaiting, m_fAnimationWaitTimer));

                CameraHandler.doShake();
            }


        }
        /// <summary>
        /// Example: with m_State at SLEEP (4), AddState(TOWARDS) gives 6, and RemoveState(SLEEP)
        /// then leaves 2.
        /// </summary>
        public void AddState(State state)
        {
            m_State |= state;
        }

        public void RemoveState(State state)
        {
            m_State &= ~state;
        }

        /// <summary>
        /// Shifts the stomper 75 units along X while giving both colliders a -75 X temp offset,
        /// which SLEEP later resets. It then starts steam at the new position and arms the one-time
        /// animation freeze in Update.
        /// </summary>
        public void StopWaiting()
        {
            m_xAudio.PlayCue("LVLSteamSteam", false);
            m_xAnimation.PlayAnim(2);
            m_xTransform.SetX(m_xTransform.Position.X + 75);
            m_xCollider.SetTempOffset(new Vector3(-75f, 0f, 0f));
            if( m_xDeadlyStomper != null )
            {
                m_xDeadlyStomper.Collider.SetTempOffset(new Vector3(-75f, 0f, 0f));
            }
            if (m_xDeadlyStomper != null && m_xDeadlyStomper.Collider != null)
            {
                m_xDeadlyStomper.Collider.SetTempOffset(new Vector3(-75f, 0f, 0f));
            }
            m_xSteamSpawner.StartSpawnProcess(m_xTransform.Position, 0f);
            m_bAnimationMoveFix = true;
            this.RemoveState(State.WAITING);
            this.AddState(State.GRABBING);

      
        }

        /// <summary>
        /// True only when every bit of state is set, so CheckState(NONE) is always true.
        /// </summary>
        public bool CheckState(State state)
        {
            if ((m_State & state) == state)
            {
                return true;
            }
            return false;
        }

       
        /// <summary>
        /// Nulls the owned spawner and deadly stomper after releasing them, so a repeated Release
        /// skips them.
        /// </summary>
        public override void Release()
        {
            s_iCount--;
            if( m_xSteamSpawner != null )
            {
                m_xSteamSpawner.Release();
                m_xSteamSpawner = null;
            }
            if( m_xDeadlyStomper != null )
            {
                m_xDeadlyStomper.Release();
                m_xDeadlyStomper = null;
            }
            
            base.Release();
        }
    }
}
