/*
 * Dashes the owning Player forward along its aim direction. The constructor registers the dash
 * with the game's update manager and loads its level data. Activate checks the gates, spawns a
 * particle effect, switches on the dash camera and starts the cast. When the base Update reports
 * the cast complete, CastAbility swaps in the dash speed, issues a MoveTo and stuns the player.
 * Once movement reports the MoveTo done, Reset restores speed, clears the stun and ends the dash.
 * Release must be called to take the dash out of the update manager.
 */
namespace LorroBex
{
    using System.Collections.Generic;
    using Xen;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;

    public class Dash : Ability
    {
        #region Members
        private bool m_bIsActive;
        public DashData xDashData;
        private float m_fOwnerMoveSpeed;
        /// <summary>
        /// Static, so every Dash shares it; each new Dash resets it and s_bDisable for all players.
        /// </summary>
        public static bool s_bDashCam = false;
        static public bool s_bDisable;
        #endregion

        #region Methods

        public Dash(Entity xOwner)
        {
            m_xOwner = (Player)xOwner;
            cGame.s_xUpdateMgr.Add(this);
            xDashData = new DashData();
            m_bIsActive = false;

            iLevel = 10;
            SetLevel(iLevel);

            s_bDashCam = false;
            s_bDisable = false;
        }

        /// <summary>
        /// Clamps to 0..iLevelsCnt-1 and returns false when clamping was needed: with 5 levels,
        /// asking for 7 gives level 4 and false. It then copies that level's cast and cooldown
        /// times and records the level on the owner's player data.
        /// </summary>
        public bool SetLevel(int p_iLevel)
        {
            bool result = true;
            iLevel = p_iLevel;
            if (iLevel > Globals.s_DashData.iLevelsCnt - 1)
            {
                iLevel = Globals.s_DashData.iLevelsCnt - 1;
                result = false;
            }
            else if (iLevel < 0)
            {
                iLevel = 0;
                result = false;
            }

            xDashData = Globals.s_DashData.aDashData[iLevel];
            m_fCastTime = xDashData.fCastTime;
            m_fCooldown = xDashData.fCooldownTime;

            m_xOwner.xPlayerData.iDashLevel = iLevel;
            return result;
        }

        public bool NextLevel()
        {
            return SetLevel(iLevel + 1);
        }

        public bool PreviousLevel()
        {
            return SetLevel(iLevel - 1);
        }

        public override void Activate()
        {
            // A dash is refused while one is running, during cooldown, while dashes are globally
            // disabled, or while the owner is already moving to a target.
            if (m_bIsActive||m_bOnCooldown||s_bDisable)
            {
                return;
            }

            if (m_xOwner.Move.m_bMoveToActive)
            {
                return;
            }

            Entity tempDashEffect = new Entity();
            // The effect entity lives 5.7 s; its particles are created with the owner passed to
            // ParticleComponent.
            tempDashEffect.fTimeToLive = 5.7f;

            s_bDashCam = true;
            CameraHandler.xPlayer = m_xOwner;

            tempDashEffect.AddComponent(new ParticleComponent(m_xOwner, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.Dash));
            base.Activate();
        }

        public override Xen.UpdateFrequency Update(Xen.UpdateState p_xState)
        {
            // Base first, so a cast that completes this frame is cast this same frame.
            base.Update(p_xState);

            if (m_bCast)
            {
                CastAbility();
            }
            // The dash ends when the owner's movement reports the MoveTo done; the dash sound cue
            // is released then.
            if (m_xOwner != null && m_xOwner.Move.bMoveToOnMoveToDone)
            {
                Reset();
                m_xOwner.Audio.ReleaseCue("FXSDash");
            }
            return Xen.UpdateFrequency.Normal;
        }

        public override void CastAbility()
        {
            m_bIsActive = true;
            // The current speed is saved before the dash speed replaces it, so Reset can put it
            // back.
            m_fOwnerMoveSpeed = m_xOwner.Move.Speed;
            m_xOwner.Move.Speed = xDashData.fMoveSpeed;
            m_xOwner.Move.MoveTo(m_xOwner.Transform.Position + m_xOwner.Aim.Transform.ForwardVector * xDashData.fRange, true, true);

            // The stun with a -1 duration is removed in Reset; while it holds, BtnLayoutComponent
            // clears all ability presses and movement, so the dash cannot be steered or chained.
            m_xOwner.addState(null, Player.PlayerState.STUNNED, -1f);
            if (m_xOwner.Animation != null)
            {
                m_xOwner.Animation.PlayAnim((int)AnimationComponent.Anim.DASH);
                m_xOwner.Animation.PlaybackSpeed = 3f;
            }

            base.CastAbility();
        }

        /// <summary>
        /// RESETS(reverts) a player's state after a dash has finished.
        /// </summary>
        public void Reset()
        {
            // The saved speed is restored and then replaced by 10 if different, so the owner
            // leaves every dash at speed 10.
            m_xOwner.Move.Speed = m_fOwnerMoveSpeed;

            if (m_xOwner.Move.Speed != 10f)
            {
                m_xOwner.Move.Speed = 10f;
            }

            m_xOwner.removeState(Player.PlayerState.STUNNED);

            if (m_xOwner.Animation != null)
            {
                m_xOwner.Animation.ResetAnimation();
            }

            m_bIsActive = false;
        }

        public override void Release()
        {
            cGame.s_xUpdateMgr.Remove(this);
            base.Release();
        }

        #endregion

        #region Get/Set

        /// <summary>
        /// Hides the base IsActive and reports only this dash's own flag, which is true from
        /// CastAbility until Reset.
        /// </summary>
        public bool IsActive
        {
            get { return m_bIsActive; }
        }
        #endregion
    }
}
