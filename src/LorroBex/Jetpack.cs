/*
 * Implements a jetpack ability for a Player owner that switches on by itself whenever the owner
 * leaves the ground. While airborne, Update plays the jetpack loop, starts the sound and a
 * particle entity, and after a short delay drains fuel and adds upward velocity each frame,
 * capping height at Y 300. The fuel is the owner's Health: it is drained through AddHealth, and a
 * refused drain blocks thrust. Touching the ground deactivates the jetpack, stopping the cue,
 * giving the particles a finite lifetime and resetting the delay. CastAbility sets a jump flag
 * that pushes the owner up every frame until the same height cap. SetLevel reads drain, regen and
 * speed from the global jetpack table.
 */
#region USING

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xen;
using Xen.Ex.Graphics2D;

#endregion

namespace LorroBex
{
    public class Jetpack : Ability
    {
        #region VARIABLES

        // --------------------------------

        private const float m_cfFuelMax = 100.0f;
        private const float m_fMaxFlyHeight = 100f;
        /// <summary>
        /// Upward velocity added on every update while the jump flag is set, not once per jump.
        /// </summary>
        private const float fJUMP_SPEED = 5.4f;

        public bool bActive { get { return m_bActive; } set { m_bActive = value; } }
        /// <summary>
        /// True while the jetpack is engaged; Activate sets it and DeActivate clears it.
        /// </summary>
        public bool m_bActivate;
        /// <summary>
        /// Set when AddHealth rejects a drain; while set, AddSpeed adds no thrust.
        /// </summary>
        private bool m_bOutOfFuel;

        /// <summary>
        /// Per-update amounts derived in SetLevel from the table's percent values.
        /// </summary>
        private float m_fFuelDrainPercentage;
        private float m_fFuelRegenPercentage;

        /// <summary>
        /// Multiplier applied to each drain; Init sets it to 1.
        /// </summary>
        private float m_fFuelTime;
        private float m_fSpeed;

        public JetpackData xJetpackData;

        // jump
        private float m_fAutoActivateTime;
        /// <summary>
        /// Seconds spent airborne, compared against m_fAutoActivateTime (0.5 s). DeActivate resets
        /// it to 0.
        /// </summary>
        private float m_fAutoActivateTimeTick;

        /// <summary>
        /// Jump flag set by CastAbility; cleared only when the owner passes Y 300.
        /// </summary>
        private bool m_bJump;

        /// <summary>
        /// Particle emitter for the active jetpack; created on first Activate and detached in
        /// DeActivate.
        /// </summary>
        private Entity JetpackEntityParticle;

        // --------------------------------

        #endregion

        #region CONSTRUCTOR_DESTRUCTOR

        // --------------------------------

        public Jetpack(Entity p_Owner)
        {
            // The cast requires the owner to be a Player; any other Entity throws here.
            m_xOwner = (Player)p_Owner;

            // update
            cGame.s_xUpdateMgr.Add(this);

            Init();

            // jetpack
            m_xOwner.AddComponent(new AudioComponent(m_xOwner, true));
        }

        // --------------------------------

        public void Init()
        {
            // init values
            m_bActivate         = false;
            // Init resets state and applies level 0, so it can also serve as a reset.
            m_bOutOfFuel        = false;
            m_fFuelTime         = 1.0f;

            // Auto jetpack
            m_fAutoActivateTime     = 0.5f;
            // A tick of 0 means thrust waits the full delay after the owner next leaves the
            // ground.
            m_fAutoActivateTimeTick = 0;

            // jump
            m_bJump = false;

            // Level 0 supplies the starting drain, regen and speed values.
            SetLevel(0);
        }

        // --------------------------------

        public void SetLevel(int p_iLevel)
        {
            // Levels above the last table entry are clamped to the last one.
            if (p_iLevel > Globals.s_JetpackData.iLevelsCnt - 1)
            {
                p_iLevel = Globals.s_JetpackData.iLevelsCnt - 1;
            }

            // Multiplying by about 1/60 matches the 60 Hz update rate, so a table value of 30
            // becomes 0.5 per update.
            m_fFuelRegenPercentage  = Globals.s_JetpackData.aJetpackData[p_iLevel].fRegenPercent    * 0.0166667f;
            m_fFuelDrainPercentage  = Globals.s_JetpackData.aJetpackData[p_iLevel].fDrainPercent    * 0.0166667f;
            // Move speed is scaled by 0.3, so a table value of 10 adds 3 to vertical velocity per
            // update.
            m_fSpeed                = Globals.s_JetpackData.aJetpackData[p_iLevel].fMoveSpeed       * 0.3f;
        }

        // --------------------------------
        
        public override void Activate()
        {
            {
                // Marks the jetpack engaged so Update and UpdAutoJetpack do not call Activate
                // again every frame.
                m_bActivate = true;

                m_xOwner.Audio.PlayCue("FXSJetpack", true);

                // Only one particle entity exists at a time; it is reused until DeActivate
                // detaches it.
                if (JetpackEntityParticle == null)
                {
                    JetpackEntityParticle = new Entity();
                    // Starts with a negative lifetime; DeActivate later replaces it with 1.5
                    // seconds.
                    JetpackEntityParticle.fTimeToLive = -1f;
                    JetpackEntityParticle.AddComponent(new ParticleComponent(m_xOwner, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.Jetpack));
                    JetpackEntityParticle.AddComponent(new ParticleComponent(m_xOwner, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.Jetpack2));
                }
                
                base.Activate();
            }
        }

        // --------------------------------

        public override void DeActivate()
        {
            if (JetpackEntityParticle != null)
            {
                // Rather than removing the particles at once, they get 1.5 seconds to live. The
                // reference is dropped so the next Activate builds a fresh entity.
                JetpackEntityParticle.fTimeToLive = 1.5f;
                JetpackEntityParticle = null;
            }

            m_bActivate = false;
            // Resetting the tick makes the next airborne phase wait the full delay before thrust.
            m_fAutoActivateTimeTick = 0;

            m_xOwner.Audio.ReleaseCue("FXSJetpack");

            // animation
            if (m_xOwner.Animation != null)
                m_xOwner.Animation.ResetAnimation();

            base.DeActivate();
        }

        // --------------------------------
        
        public override UpdateFrequency Update(UpdateState p_xState)
        {
            // The logic runs only when an owner exists and its GetAliveStatus() returns false. The
            // 60 Hz frequency is returned either way.
            if (m_xOwner != null && !m_xOwner.GetAliveStatus())
            {
                base.Update(p_xState);

                // The out-of-fuel flag is re-evaluated every update: any positive Health clears
                // it. It therefore blocks thrust only in the update where the drain failed, or
                // while Health is not above zero.
                if (m_xOwner.Health > 0)
                {
                    m_bOutOfFuel = false;
                }
                
                // auto activate
                if (!m_xOwner.Physics.GroundBound)
                {
                    // The sound, particles and animation start the moment the owner is off the
                    // ground, but fuel drain and thrust inside UpdAutoJetpack wait for the delay.
                    UpdAutoJetpack(p_xState);
                    if (!m_bActivate)
                    {

                        Activate();
                    }
                }
                else
                {
                    // Landing ends the jetpack phase, which also resets the airborne timer.
                    if (m_bActivate)
                        DeActivate();
                }
                

                if (m_bCast)
                {
                    // A pending cast turns into the jump flag through CastAbility.
                    CastAbility();
                }

                // jump. move up on each update
                if (m_bJump)
                {
                    // Thrust from the jump goes through AddSpeed, so it is also suppressed while
                    // out of fuel.
                    AddSpeed(fJUMP_SPEED);

                    // set max hight
                    if (m_xOwner.Transform.Position.Y > 300f)
                    {
                        // Clamps the owner at Y 300 and ends the jump there.
                        m_xOwner.Transform.SetY(300f);
                        m_bJump = false;
                    }
                }
            }
            
            return UpdateFrequency.FullUpdate60hz;
        }
        // --------------------------------

        public void DecreaseFuel()
        {
            // The drain goes through the owner's Health; a false return from AddHealth marks the
            // jetpack out of fuel.
            if (!m_xOwner.AddHealth(-(m_fFuelDrainPercentage * m_fFuelTime)))
                m_bOutOfFuel = true;
        }

        // --------------------------------

        public void AddSpeed(float p_fSpeed)
        {
            // No velocity is added while out of fuel; this applies to both auto thrust and jumps.
            if(m_bOutOfFuel)
                return;

            // Adds to the current vertical velocity rather than setting it, so thrust accumulates
            // from frame to frame.
            m_xOwner.Move.AddVelocityY(p_fSpeed);
        }

        // --------------------------------

        public void UpdAutoJetpack(UpdateState p_xState)
        {
            // Keeps the jetpack loop animation playing on every airborne update.
            if (m_xOwner.Animation != null)
                m_xOwner.Animation.PlayLoopingAnim((int)AnimationComponent.Anim.JETPACK);

            // The check is strict and the tick grows after it, so thrust begins on the update
            // after more than 0.5 s of airtime has accumulated.
            if (m_fAutoActivateTimeTick > m_fAutoActivateTime)
            {
                if (!m_bActivate)
                    Activate();

                // The drain runs before the thrust, so a failed drain blocks AddSpeed in the same
                // update.
                DecreaseFuel();
                AddSpeed(m_fSpeed);

                // set max hight
                if (m_xOwner.Transform.Position.Y > 300f)
                {
                    // The same Y 300 ceiling as the jump; here it clamps without ending anything.
                    m_xOwner.Transform.SetY(300f);
                }
            }
            
            // Airtime accumulates on every airborne update, including those that thrust.
            m_fAutoActivateTimeTick += p_xState.DeltaTimeSeconds;
        }

        // --------------------------------

        public override void CastAbility()
        {
            // The flag stays set across updates until the height cap clears it, so one cast keeps
            // pushing upward.
            m_bJump = true;
            base.CastAbility();
        }

        // --------------------------------

        public override void Release()
        {
            // Unregisters from the update manager so Update stops being called after release.
            cGame.s_xUpdateMgr.Remove(this);
            base.Release();
        }

        // --------------------------------
        
        #endregion
    }
}
