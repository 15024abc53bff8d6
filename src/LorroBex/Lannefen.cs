/*
 * Implements a player ability that, while active, heals its owner a little on each update and
 * fills the owner's Lannefen meter (kept between 0 and 100), showing a particle effect during the
 * heal. Per-level rates, cast time and cooldown come from the global Lannefen data table through
 * SetLevel. Activate is refused while on cooldown, while the static disable flag is set, or while
 * the owner is invincible. DeActivate starts a 0.5 second delay, and Update clears the active flag
 * once that delay has passed. The instance joins the update manager when it is built and leaves it
 * in Release.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Xen.Graphics;
using Xen;
using Xen.Input;
using Xen.Ex.Geometry;


namespace LorroBex
{
    public class Lannefen : Ability
    {
        private const float m_fDeactivateTimer = 0.5f;
        
        private LannefenData m_xLannefenData;
        
        private float m_fHealthAddPerFrame;
        private float m_fAddLannefenPerFrame;

        // Effect
        private Entity AbzEntityParticle;

        // Temporary Bool
        static public bool s_bAbzCam;
        public static bool s_bDisable;
        
        // Temporary Private Vars
        private bool m_bStartTimer;
        private float m_fDeactivateTick;
        

        public Lannefen(Entity p_Owner)
        {
            m_xOwner = (Player)p_Owner;
            cGame.s_xUpdateMgr.Add(this);
            m_bActive = false;
            iLevel = 0;
            SetLevel( iLevel );

            m_bStartTimer = false;
            s_bAbzCam = false;
            s_bDisable = false;
            m_fDeactivateTick = 0.0f;
        }

        public bool SetLevel( int p_iLevel )
        {
            bool bRes = true;
            iLevel = p_iLevel;

            // The level is clamped to the table's range but still applied, so with iLevelsCnt 3 a
            // request for 5 selects level 2 and returns false.
            if( iLevel > Globals.s_LannefenData.iLevelsCnt-1 )
            {
                iLevel = Globals.s_LannefenData.iLevelsCnt-1;
                bRes = false;
            }
            else if( iLevel < 0 )
            {
                iLevel = 0;
                bRes = false;
            }

            // Per-second rates become per-frame amounts by multiplying by 0.0166, about 1/60, so
            // an fHealthAddPerSec of 30 gives about 0.5 per update.
            m_xLannefenData = Globals.s_LannefenData.aLannefenData[ iLevel ];

            // 60 fphs
            m_fHealthAddPerFrame = m_xLannefenData.fHealthAddPerSec * 0.0166f;
            // 60 fphs
            m_fAddLannefenPerFrame = m_xLannefenData.fRegenPercent * 0.0166f;
            
            m_fCastTime = m_xLannefenData.fCastTime;
            
            m_fCooldown = m_xLannefenData.fCooldownTime;

            // The owner's player data keeps a copy of the applied level.
            m_xOwner.xPlayerData.iLannefenLevel = iLevel;

            return bRes;
        }

        /// <summary>
        /// At either end of the table these return false and leave the level where it is.
        /// </summary>
        public bool NextLevel() { return SetLevel( iLevel+1 ); }
        public bool PreviousLevel() { return SetLevel( iLevel-1 ); }

        public override void Activate()
        {
            if( m_bOnCooldown || s_bDisable )
                return;

            if( m_xOwner.CheckState( Player.PlayerState.INVINCIBLE ) )
                return;

            // s_bAbzCam is static, so it is shared by every instance and is not tied to this owner
            // alone.
            m_bActive = true;
            s_bAbzCam = true;
            CameraHandler.xPlayer = m_xOwner;

            base.Activate();
        }

        public override void DeActivate()
        {
            if (AbzEntityParticle != null)
            {
                // The effect is left to expire after 1.5 seconds instead of the 9999 set at
                // creation, and the reference is dropped so the next heal builds a new one.
                AbzEntityParticle.fTimeToLive = 1.5f;

                AbzEntityParticle = null;
            }

            m_bStartTimer = true;
            
            m_fDeactivateTick = 0.0f;

            s_bAbzCam = false;

            m_xOwner.Audio.ReleaseCue("FXSChargeLannefen");
            
            base.DeActivate();

            m_bActive = true;
        }

        

        public bool bActive
        {
            set { m_bActive = value; }
            get { return m_bActive;  }
        }


        public override UpdateFrequency Update( UpdateState p_xState)
        {
            base.Update( p_xState );

            // Regeneration runs only while the deactivation delay is not counting.
            if( m_bActive && !m_bStartTimer )
                CastAbility();
           
            if( m_bStartTimer )
            {
                m_fDeactivateTick += p_xState.DeltaTimeSeconds;
                // Once more than 0.5 seconds have built up, the ability goes inactive and the
                // timer is reset.
                if( m_fDeactivateTick > m_fDeactivateTimer )
                {
                    m_bActive = false;
                    m_bStartTimer = false;
                    m_fDeactivateTick = 0.0f;
                }
            }

            // An exact full meter also ends the ability and clears the static disable flag.
            if( m_xOwner.Lannefen == 100.0f )
            {
                m_bActive = false;
                s_bDisable = false;
            }
            

            return UpdateFrequency.Normal;
        } // Update()

        public override void CastAbility()
        {
            base.CastAbility();

            RegenLannefen();
        }


        public void RegenLannefen()
        {
            if( null == m_xOwner )
                return;

            // In sudden death, neither the full-meter check nor the low-health check stops
            // regeneration.
            bool bSuddenDeathMode = ( State.GetGameState() == State.GameState.SuddenDeath );

            // ## Player has full lannefen ##
            if( m_xOwner.Lannefen >= 100.0f && !bSuddenDeathMode )
                return;
         
            // ## Player Dead?
            if (m_xOwner.Health <= 1.0f && !bSuddenDeathMode )
                return;

            // ## Add Health
            if( m_xOwner.AddHealth( m_fHealthAddPerFrame ) )
            {
                // Only one effect entity exists at a time; it is created on the first successful
                // heal and reused after that.
                if( null == AbzEntityParticle )
                {
                    AbzEntityParticle = new Entity();
                    AbzEntityParticle.fTimeToLive = 9999.0f;
                    AbzEntityParticle.AddComponent( new ParticleComponent( m_xOwner,
                                                                           ParticleComponent.ParticleType.BillBoardParticles3D,
                                                                           ParticleComponent.ParticleName.Lannefen) );
                }

                // ## Add player Lannefen
                AddLannefen( m_fAddLannefenPerFrame );
            }
        } // RegenLannefen()


        public bool AddLannefen( float p_fValue )
        {
            bool bRes = true;
            m_xOwner.Lannefen += p_fValue;

            // Clamped values return false, e.g. 99.8 plus 0.5 becomes 100 with false.
            if( m_xOwner.Lannefen > 100.0f )
            {
                m_xOwner.Lannefen = 100.0f;
                bRes = false;
            }
            else if( m_xOwner.Lannefen < 0.0f )
            {
                m_xOwner.Lannefen = 0.0f;
                bRes = false;
            }
            return bRes;
        }


        /// <inheritdoc />
        public override void Release()
        {
            // Removal pairs with the registration made in the constructor, so updates stop before
            // the base release runs.
            cGame.s_xUpdateMgr.Remove(this);

            base.Release();
        }
    }

} // namespace LorroBex
