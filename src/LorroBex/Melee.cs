/*
 * Runs a timed melee combo for a Player owner. A cast spawns the first MeleeEntity, plays the
 * first melee animation and adds SILENCED to the owner. After that, each update advances a timer,
 * and every 0.5 s AddMeleeEntity spawns another hit with the next animation and raises the shared
 * camera flag. Once the level's hit count is used, it resets the counters, deactivates the base
 * ability and removes SILENCED. The level comes from the owner's player data and is clamped into
 * the global melee table, which supplies cast time and cooldown. The static fields are shared by
 * all Melee instances, and each constructor resets them.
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
    public class Melee : Ability
    {
        #region VARIABLES

        // --------------------------------

        public MeleeData xMeleeData;

        /// <summary>
        /// HitCount reads and writes m_iHitCnt directly, with no range check.
        /// </summary>
        private float m_fAddHitTime; public int HitCount { get { return m_iHitCnt; } set { m_iHitCnt = value; } }
        /// <summary>
        /// Time since the last combo step; it grows only on updates where no hit fires.
        /// </summary>
        private float m_fAddHitTimeTick;
        /// <summary>
        /// Follow-up hits in the current combo; returned to 0 when the combo ends.
        /// </summary>
        private int m_iHitCnt;

        /// <summary>
        /// Shared across instances; set when a follow-up hit spawns, and never cleared in this
        /// class.
        /// </summary>
        public static bool s_bMeleeCam;
        /// <summary>
        /// Starts at 1 and rises by one per follow-up hit across every instance; the end of a combo
        /// resets it to 1.
        /// </summary>
        public static int s_iMeleeCount;
        /// <summary>
        /// While true, Activate refuses to start any Melee.
        /// </summary>
        public static bool s_bDisable;


        // --------------------------------

        #endregion

        #region CONSTRUCTOR_DESTRUCTOR

        // --------------------------------

        public Melee(Entity p_xOwner)
        {
            // A placeholder until SetLevel replaces it with the table entry for the level.
            xMeleeData = new MeleeData();
            m_xOwner = (Player)p_xOwner;
            cGame.s_xUpdateMgr.Add(this);

            // ------------------

            m_fAddHitTime       = 0.5f;
            m_fAddHitTimeTick   = 0;
            m_iHitCnt           = 0;

            // Starts at the level stored in the owner's player data.
            iLevel = m_xOwner.xPlayerData.iMeleeLevel;

            SetLevel(iLevel);

            s_bMeleeCam     = false;
            s_iMeleeCount   = 1;
            s_bDisable      = false;
        }

        // --------------------------------

        #endregion

        #region METHODS

        // --------------------------------

        public bool SetLevel(int p_iLevel)
        {
            bool bReturn = true;
            iLevel       = p_iLevel;

            // Out-of-range levels are clamped and reported with false. With 3 levels, SetLevel(5)
            // gives level 2 and SetLevel(-1) gives level 0.
            if (iLevel > Globals.s_MeleeData.iLevelsCnt - 1)
            {
                iLevel  = Globals.s_MeleeData.iLevelsCnt - 1;
                bReturn = false;
            }
            else if (iLevel < 0)
            {
                iLevel = 0;
                bReturn = false;
            }

            // The table entry sets the hit count, cast time and cooldown for the level.
            xMeleeData      = Globals.s_MeleeData.aMeleeData[iLevel];
            m_fCastTime     = xMeleeData.fCastTime;
            m_fCooldown     = xMeleeData.fCooldownTime;

            // Writes the clamped level back so the player data never holds an out-of-range value.
            m_xOwner.xPlayerData.iMeleeLevel = iLevel;

            return bReturn;
        }

        public bool NextLevel()
        {
            // At the top level this returns false but still reapplies the top entry.
            return SetLevel(iLevel + 1);
        }

        public bool PreviousLevel()
        {
            return SetLevel(iLevel - 1);
        }

        // --------------------------------

        public override void Activate()
        {
            // Cooldown or the global disable flag blocks activation.
            if (m_bOnCooldown || s_bDisable)
                return;

            base.Activate();
        }

        // --------------------------------
        
        public override UpdateFrequency Update(UpdateState p_xState)
        {
            base.Update(p_xState);

            if (m_bCast)
            {
                CastAbility();
            }

            // Runs on every update; AddMeleeEntity returns at once unless the ability is active.
            AddMeleeEntity(p_xState);
            
            return UpdateFrequency.FullUpdate60hz;
        }

        // --------------------------------

        public override void DeActivate()
        {
            // Only the sound cue is released here. The ability itself is deactivated inside
            // AddMeleeEntity through base.DeActivate.
            m_xOwner.Audio.ReleaseCue("FXSMelee");
        }

        // --------------------------------

        public override void CastAbility()
        {
            base.CastAbility();
            // Passing null selects the first-hit branch of AddMeleeEntity.
            AddMeleeEntity(null);
        }

        // --------------------------------

        public void AddMeleeEntity(UpdateState p_xState)
        {
            if (!m_bActive)
                return;

            // A null state means the initial hit from CastAbility; non-null means a timed
            // follow-up from Update.
            if (p_xState == null)
            {
                new MeleeEntity(m_xOwner, xMeleeData);
                m_xOwner.Animation.PlayAnim((int)AnimationComponent.Anim.MELEE_ONE);
                m_xOwner.Animation.PlaybackSpeed = 2f;

                // SILENCED stays until the combo ends and removeState takes it off.
                m_xOwner.addState(null, Player.PlayerState.SILENCED, -1);
            }
            else
            {
                if (m_fAddHitTimeTick >= m_fAddHitTime)
                {
                    // Pre-increment decides the count. With iHits 2, follow-ups fire at counts 1
                    // and 2 (animations MELEE_ONE+1 and +2), and count 3 ends the combo. That is
                    // three hits in total, counting the cast's first hit.
                    if (++m_iHitCnt < xMeleeData.iHits + 1)
                    {
                        ++s_iMeleeCount;
                        s_bMeleeCam = true;
                        CameraHandler.xPlayer = m_xOwner;
                        
                        new MeleeEntity(m_xOwner, xMeleeData);

                        // add animation
                        m_xOwner.Animation.PlayAnim((int)AnimationComponent.Anim.MELEE_ONE + m_iHitCnt);
                        // Each follow-up plays the animation offset by the hit count, at double
                        // speed.
                        m_xOwner.Animation.PlaybackSpeed = 2f;
                        m_xOwner.Animation.WeightingValue = 0.06f;
                    }
                    else
                    {
                        // Ends the combo: the counters reset, the base ability deactivates and the
                        // silence is lifted.
                        m_iHitCnt = 0;
                        base.DeActivate();
                        s_iMeleeCount = 1;

                        m_xOwner.removeState(Player.PlayerState.SILENCED);
                    }

                    // The step timer restarts whether a hit fired or the combo ended.
                    m_fAddHitTimeTick = 0;
                }
                else
                {
                    // Time is added only on updates that do not fire, so each gap is measured from
                    // zero after the previous step.
                    m_fAddHitTimeTick += p_xState.DeltaTimeSeconds;
                }
            }
        }

        // --------------------------------

        public override void Release()
        {
            // Unregisters from the update manager.
            cGame.s_xUpdateMgr.Remove(this);
            base.Release();
        }

        // --------------------------------

        #endregion
    }
}
