///Purpose: Missile ability

namespace LorroBex
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Xen;
    using Xen.Ex.Graphics;
    using Xen.Ex.Geometry;

    /// <summary>
    /// Charge-and-fire missile ability. Activate starts charging, and each Update while cast adds
    /// to the charge time. Once DeActivate clears m_bCharge, the next such Update fires a
    /// MissileEntity built from the highest sub-level whose charge time was passed.
    /// </summary>
    public class Missile : Ability
    {
        public MissileData xMissileData;
        /// <summary>
        /// m_bCharge is set by Activate and cleared by DeActivate. m_bUCharge is set when the
        /// charge reaches sub-level 1 and cleared after the cast.
        /// </summary>
        public bool m_bCharge;
        public bool m_bUCharge;
        /// <summary>
        /// Seconds of charge, summed from DeltaTimeSeconds and reset to 0 after each cast.
        /// </summary>
        public float m_fChargeTimeTick;

        /// <summary>
        /// Created on the first Activate and reused until DeActivate gives it 1.5 seconds to live
        /// and drops the reference.
        /// </summary>
        private Entity MissileChargeParticle;

        /// <summary>
        /// These statics are shared by every Missile, and each new Missile's constructor resets all
        /// three.
        /// </summary>
        public static bool s_bMissileCam;
        public static bool s_bMissilesMissileCam;
        public static bool s_bDisable;

        /// <summary>
        /// The owner must be a Player, or the cast throws. The ability registers with the update
        /// manager, which Release undoes, and takes its starting level from the owner's player
        /// data.
        /// </summary>
        public Missile(Entity p_xOwner)
        {
            m_xOwner = (Player)p_xOwner;

            cGame.s_xUpdateMgr.Add(this);

            m_bCharge = m_bUCharge = false;
            m_fChargeTimeTick = 0f;

            xMissileData = new MissileData();
            xMissileData.xOwner = m_xOwner;
            iLevel = m_xOwner.xPlayerData.iMissileLevel;
            SetLevel(iLevel, 0);

            s_bDisable = false;

            s_bMissileCam = s_bMissilesMissileCam = false;
            m_xOwner.AddComponent(new AudioComponent(m_xOwner, true));
        }

        /// <summary>
        /// Clamps the level to 0..iLevelsCnt-1 and returns false if clamping was needed. For
        /// example, 5 with 3 levels becomes 2 and returns false. The sub-level is clamped to
        /// 0..iLevelSubLevels[level] without affecting the result. The method then loads that data
        /// row and cooldown and writes the level back to the owner.
        /// </summary>
        public bool SetLevel(int p_iLevel, int p_iSubLevel)
        {
            bool flag = true;
            iLevel = p_iLevel; //Update member variable so it makes sense when returned

            if (iLevel > Globals.s_MissileData.iLevelsCnt - 1)
            {
                iLevel = Globals.s_MissileData.iLevelsCnt - 1;
                flag = false;
            }
            else if (iLevel < 0)
            {
                iLevel = 0;
                flag = false;
            }

            if (p_iSubLevel > Globals.s_MissileData.iLevelSubLevels[iLevel])
            {
                p_iSubLevel = Globals.s_MissileData.iLevelSubLevels[iLevel];
            }
            else if (p_iSubLevel < 0)
            {
                p_iSubLevel = 0;
            }

            xMissileData = Globals.s_MissileData.xMissileData[iLevel, p_iSubLevel];

            m_fCooldown = xMissileData.fCooldownTime;

            m_xOwner.xPlayerData.iMissileLevel = iLevel;

            return flag;
        }

        public bool NextLevel()
        {
            return SetLevel(iLevel + 1, 0);
        }

        public bool PreviousLevel()
        {
            return SetLevel(iLevel - 1, 0);
        }

        public override void Activate()
        {
            if (m_bOnCooldown || s_bDisable)
                return;

            if (MissileChargeParticle == null)
            {
                MissileChargeParticle = new Entity();
                MissileChargeParticle.fTimeToLive = -1f;
                MissileChargeParticle.AddComponent(new ParticleComponent(m_xOwner, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.MissileCharge));
            }

            m_bCharge = true;

            base.Activate();
        }

        public override void DeActivate()
        {
            m_bCharge = false;

            if (MissileChargeParticle != null)
            {
                MissileChargeParticle.fTimeToLive = 1.5f;
                MissileChargeParticle = null;
            }

            m_xOwner.Audio.ReleaseCue("FXSMissileLevel1");
            m_xOwner.Audio.ReleaseCue("FXSMissileLevel3");
            s_bMissilesMissileCam = false;

            base.DeActivate();
        }

        public override Xen.UpdateFrequency Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);          // AbilityBase

            if (m_bCast)
            {
                /// Do charge logic
                m_fChargeTimeTick += p_xState.DeltaTimeSeconds; //Count charge time

                // Scans sub-levels from the highest down and handles only the first one whose
                // fChargeTime the timer has passed. Reaching sub-level 1 sets m_bUCharge, plays
                // the charge cue again on each such Update, and points the missile camera at the
                // owner. A lower match clears s_bMissileCam.
                for (int iSubLevel = Globals.s_MissileData.iLevelSubLevels[iLevel] -1; iSubLevel >= 0; iSubLevel--)
                {
                    if (m_fChargeTimeTick > Globals.s_MissileData.xMissileData[iLevel, iSubLevel].fChargeTime)
                    {
                        if (iSubLevel == 1)
                        {
                            m_bUCharge = true;

                            m_xOwner.Audio.PlayCue("FXSChargeLevel3", false);
                            s_bMissileCam = true;
                            CameraHandler.xPlayer = m_xOwner;

                            break;
                        }
                        else
                        {
                            s_bMissileCam = false;
                        }
                        break;/// Go down the subs and try to find a match in chargetime, then set the next level down, load level as a new and break out if loop
                    }
                }

                // Charging has ended while the cast is still active, so the missile fires and the
                // charge state resets.
                if (!m_bCharge)
                {
                    CastAbility();

                    m_fChargeTimeTick = 0f;
                    m_bUCharge = false;
                }
            }

            // Runs at the 15 Hz partial rate, so charge time grows in steps of that update's
            // delta.
            return UpdateFrequency.PartialUpdate15hz;
        }

        /// <summary>
        /// Create a Entity with the data in the struct
        /// </summary>
        public override void CastAbility()
        {
            base.CastAbility(); // Do cleanups in (super)ability base

            /// Figure out which entity to cast and with how much damage
            for (int iSubLevel = Globals.s_MissileData.iLevelSubLevels[iLevel] - 1; iSubLevel >= 0; iSubLevel--)
            {
                // Same top-down scan as Update. The matched sub-level plays its firing cue,
                // releases the charge cue if it is sub-level 1, and loads that sub-level's data.
                // For example, with charge times 0 and 1.0 and 0.6 s held, sub-level 0 is used. If
                // no charge time was passed, the last loaded data is fired.
                if (m_fChargeTimeTick > Globals.s_MissileData.xMissileData[iLevel, iSubLevel].fChargeTime)
                {
                    if (iSubLevel == 0)
                    {
                        m_xOwner.Audio.PlayCue("FXSMissileLevel1", false);
                    }
                    if (iSubLevel == 1)
                    {
                        m_xOwner.Audio.PlayCue("FXSMissileLevel3", false);
                        m_xOwner.Audio.ReleaseCue("FXSChargeLevel3");
                    }

                    SetLevel(iLevel, iSubLevel);
                    break;/// Go down the subs and try to find a match in chargetime, then set the next level down, load level as a new and break out if loop
                }
            }

            // The new entity is built from the data chosen above; no reference to it is kept here.
            new MissileEntity(m_xOwner ,xMissileData);
        }

        /// <summary>
        /// Unregisters from the update manager so Update stops running before the base cleanup.
        /// </summary>
        public override void Release()
        {
            cGame.s_xUpdateMgr.Remove(this);
            base.Release();
        }
    }
}
