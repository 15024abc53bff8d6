/*
 * Level hazard that emits steam. Machines alternate between two engine models, and each plays a
 * looping animation that speeds up over time and, on a timer, releases a steam cloud with matching
 * particles for a fixed duration. Every update, the parent's movement is added to the machine's
 * position. The machine queues itself for release when it leaves world bounds, and destroys itself
 * when play leaves the GamePlay state. Init must be called after construction to start the spawn
 * timer and the animation, and a static counter tracks how many machines exist.
 */
using System.Timers;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Xen.Graphics;
using Xen.Camera;
using Xen.Input;
using Xen.Ex.Graphics2D;
using Xen.Ex.Graphics;


namespace LorroBex
{
    public class SteamMachine : Entity
    {
        /// <summary>
        /// Shared by all machines: the first one built gets the Engine1 mesh, the second Engine5,
        /// the third Engine1 again, and so on.
        /// </summary>
        private static bool whichsteamtochoose = true;

        private const float SPAWN_STEAM_TIME = 4.0f;
        private const float SPAWN_STEAM_DURATION = 15.0f;

        //Animation
        private const float m_fAnimationSpeedInterval = 6.0f;
        /// <summary>
        /// Multiplier for the next speed-up threshold; Init sets it to 1.
        /// </summary>
        private int m_iAnimationIntervalFactor;
        private const float m_fAnimationAddSpeed = 0.3f;

        //Properties
        public static int s_iSteamMachineCount = 0;
        /// <summary>
        /// Reset to 0 by every new machine.
        /// </summary>
        public static int s_iLevelPiecesNotSpawnedSteamMachineCount = 0;

        //Machine
        private const float m_fOffset = 300f;
        private Vector3 m_vSpawnOffset;
        private Vector3 m_vSteamForwardVector;

        public SteamMachine(Entity p_xParent, Vector3 p_vPosition)
        {
            eType = EntityType.SteamMachine;
            // BaseParent points to this machine while its components are added, then is switched
            // to the given parent.
            BaseParent = this;

            //Add Components
            AddComponent(new TransformComponent(this, p_vPosition));
            m_xTransform.Scale = new Vector3(2.0f, 2.0f, 2.0f);

            cMath.s_Random.Next(0, 1);
            if (whichsteamtochoose)
            {
                whichsteamtochoose = false;
                AddComponent(new MeshComponent(this, "Models\\SteamMachine\\1\\Engine1(REALFINAL)"));
            }
            else
            {
                whichsteamtochoose = true;
                AddComponent(new MeshComponent(this, "Models\\SteamMachine\\5\\Engine5 (Done)"));
            }

            AddComponent(new AnimationComponent(this));
            AddComponent(new PhysicsComponent(this));
            AddComponent(new ColliderComponent(this));
            BaseParent = p_xParent;

            m_xStringID = "Steam";

            // At 90 degrees GetForwardVector gives (1, 0, 0), so the spawn offset is (300, 0, 0),
            // raised to (300, 50, 0).
            m_vSteamForwardVector = cMath.GetForwardVector(MathHelper.ToRadians(90.0f));
            m_vSpawnOffset = m_vSteamForwardVector * m_fOffset;
            m_vSpawnOffset.Y += 50.0f;          

            if (m_xTransform != null)
            {
                m_xTransform.SetRotationY(180);
            }

            if (m_xCollider != null)
            {
                m_xCollider.iCollisionWeight = 35;
            }

            s_iSteamMachineCount++;
            s_iLevelPiecesNotSpawnedSteamMachineCount = 0;
        }

        public void Init()
        {
            // SpawnSteam is the timer's callback, given SPAWN_STEAM_TIME (4.0).
            AddComponent(new TimerComponent(this, new TimerComponent.CallbackFunc(SpawnSteam), SPAWN_STEAM_TIME));

            if (m_xAnimation != null)
                m_xAnimation.PlayLoopingAnim(2);

            m_iAnimationIntervalFactor = 1;

            //Set Animation speed
            if (m_xAnimation != null)
            {
                // Playback starts at half speed; Update raises it in steps.
                Xen.Ex.Graphics.AnimationInstance tmp = m_xAnimation.AnimInstance;
                tmp.PlaybackSpeed = 0.5f;
                m_xAnimation.AnimInstance = tmp;
            }
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            // Leaving gameplay destroys the machine, but the rest of this update still runs.
            if (State.GetGameState() != State.GameState.GamePlay)
                Destroy();

            if (m_xAnimation != null)
            {
                TimerComponent tmpTimer = (TimerComponent)GetComponent(ComponentType.Timer);
                if (tmpTimer != null)
                    if (tmpTimer.TimerTick > m_fAnimationSpeedInterval * m_iAnimationIntervalFactor)
                    {
                        Xen.Ex.Graphics.AnimationInstance tmp = m_xAnimation.AnimInstance;
                        tmp.PlaybackSpeed += m_fAnimationAddSpeed;
                        m_xAnimation.AnimInstance = tmp;

                        m_iAnimationIntervalFactor++;
                    }
            }

            // Follows a moving parent by adding the parent's velocity times its speed each frame.
            // With no parent, Move or transform, the position stays put.
            if(this.BaseParent != null)
                if (this.BaseParent.Move != null)
                    if (m_xTransform != null)
                        m_xTransform.Position += this.BaseParent.Move.Velocity * BaseParent.Move.Speed;

            KillXYZ();

            base.Update(p_xState);
        }

        public override void HandleCollision(Entity p_xEntity)
        {
            // Collisions with an ultimate's damage zones are ignored; all others go to the base
            // handler.
            if (EntityType.UltimateCollision == p_xEntity.eType)
                return;             

            base.HandleCollision(p_xEntity);        

        }

        public void SpawnSteam()
        {
            // The mesh resource name decides which variant fires. Engine1 gets a cloud sized (210,
            // 500, 460) with SteamMachineSteam2 particles, and the other model gets a (400, 500,
            // 290) cloud with SteamMachineSteam. Both clouds sit 100 units above the machine and
            // last SPAWN_STEAM_DURATION (15).
            if (Mesh.ResourceName == "Models\\SteamMachine\\1\\Engine1(REALFINAL)")
            {
                new SteamCloud(m_xTransform.Position + new Vector3(0, 100, 0),
                    new Vector3(210, 500, 460), SPAWN_STEAM_DURATION);

                // This runs as a timer callback. The particle component, and a timer that removes
                // it after SPAWN_STEAM_DURATION, are queued through the AfterUpdate calls.
                AddComponentAfterUpdate(new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D,
                 ParticleComponent.ParticleName.SteamMachineSteam2));


                AddComponentAfterUpdate(new TimerComponent(this,
                new TimerComponent.CallbackFunc(this.RemoveParticle), SPAWN_STEAM_DURATION));
            }
            else
            {
                new SteamCloud(m_xTransform.Position + new Vector3(0, 100, 0),
                    new Vector3(400, 500, 290), SPAWN_STEAM_DURATION);

                AddComponentAfterUpdate(new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D,
                 ParticleComponent.ParticleName.SteamMachineSteam));


                AddComponentAfterUpdate(new TimerComponent(this,
                new TimerComponent.CallbackFunc(this.RemoveParticle), SPAWN_STEAM_DURATION));
            }
        }

        public void RemoveParticle()
        {
            // Removes whichever particle component m_xParticleEmitter holds, also through the
            // after-update path.
            RemoveComponentAfterUpdate(m_xParticleEmitter);
        }

        public override void KillXYZ()
        {
            // Once CheckWorldBounds reports true, the machine is added to the shared release list
            // rather than released here.
            if (CheckWorldBounds())
                Entity.m_axReleaseEntities.Add(this);
        }

        public override void Release()
        {
            // Keeps s_iSteamMachineCount in step with the increment in the constructor.
            s_iSteamMachineCount--;
            base.Release();
        }
    }
}
