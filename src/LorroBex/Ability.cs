/*
 * Runs a timed ability in two phases, a cast then a cooldown, each advanced by the frame's
 * DeltaTimeSeconds in Update. Activate starts the cast. Once the cast time has passed, Update sets
 * m_bCast, and a subclass is expected to call base.Update, see m_bCast and then call CastAbility.
 * CastAbility clears the cast state and starts the cooldown, which Update then counts up until it
 * reaches m_fCooldown. Subclasses set m_fCastTime and m_fCooldown; both start at zero here.
 */
namespace LorroBex
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Graphics.PackedVector;	
    using Microsoft.Xna.Framework.Input;

    public abstract class Ability : Xen.IUpdate
    {
        #region Members
        protected Player m_xOwner;
        public int iLevel;
        protected bool m_bOnCooldown;
        protected bool m_bIsCasting;
        protected bool m_bCast;
        protected bool m_bActive;

        protected float m_fCooldownTick;
        public float m_fCastTimeTick;

        protected float m_fCooldown;
        protected float m_fCastTime;

        /// <summary>
        /// Fraction of the cooldown that has passed; it starts at 1 and is recalculated on every
        /// cooldown tick, so with a 2 s cooldown it reads 0.5 after one second.
        /// </summary>
        public float fCooldownPercent;
        #endregion

        #region Methods

        protected Ability()
        {
            m_bOnCooldown = false;
            m_bIsCasting = false;
            m_bCast = false;

            m_fCastTime = 0f;
            m_fCastTimeTick = 0f;

            m_fCooldown = 0f;
            m_fCooldownTick = 0f;

            fCooldownPercent = 1f;
        }
        #region IUpdate
        /// <summary>
        /// Update the ability
        /// </summary>
        /// <param name="p_xState"> Current xen updateState </param>
        /// <returns> Xen.UpdateFrequency </returns>
        public virtual Xen.UpdateFrequency Update(Xen.UpdateState p_xState)
        {
            #region Cooldown
            if (m_bOnCooldown)
            {
                // The end test comes before the increment, so the cooldown clears one frame after
                // the tick reaches m_fCooldown; a zero cooldown clears on the first Update and
                // leaves fCooldownPercent unchanged.
                if (m_fCooldownTick >= m_fCooldown)
                {
                    m_bOnCooldown = false;
                }
                else
                {
                    m_fCooldownTick += p_xState.DeltaTimeSeconds;
                    fCooldownPercent = m_fCooldownTick / m_fCooldown;                    
                }
            }
            #endregion

            #region Casting
            if (m_bIsCasting)
            {
                // With a 0.3 s cast time at 0.1 s frames, m_bCast is raised on the fourth Update;
                // the tick is then advanced again after being zeroed, and CastAbility zeroes it
                // once more.
                if (m_fCastTimeTick >= m_fCastTime)
                {
                    m_bIsCasting = false;
                    m_fCastTimeTick = 0f;
                    m_bCast = true;
                }
                m_fCastTimeTick+=p_xState.DeltaTimeSeconds;
            }
            #endregion

            return Xen.UpdateFrequency.Normal;
        }
        #endregion

        #region Activate
        public virtual void Activate()
        {
            m_bIsCasting = true;
        }
        #endregion

        #region DeActivate
        public virtual void DeActivate()
        {
            m_bIsCasting = false;
            m_bActive = false;
        }
        #endregion

        #region Release
        public virtual void Release()
        {
            m_xOwner = null;
        }
        #endregion

        #region CastAbility
        /// <summary>
        /// Must run after m_bCast is seen, because it clears m_bCast and the cast state and
        /// restarts the cooldown from zero, which blocks subclasses that check m_bOnCooldown in
        /// Activate.
        /// </summary>
        public virtual void CastAbility()
        {
            m_bActive = true;
            m_bCast = false;
            m_bIsCasting = false;
            m_fCastTimeTick = 0f;
            m_bOnCooldown = true;
            m_fCooldownTick = 0f;
        }
        #endregion

        #endregion

        #region Get/Set
        public float Cooldown
        {
            get { return m_fCooldown; }
        }

        public float CooldownTick
        {
            get { return m_fCooldownTick; }
        }

        public Player Player
        {
            get { return m_xOwner; }
        }

        public bool IsActive
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }
        #endregion
    }
}
