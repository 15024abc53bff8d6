/*
 * A player ability that raises a shield entity and regrows its size while it is down. SetLevel
 * clamps the level, takes cast time and cooldown from the shield table, and derives scale values
 * from the missile damage table. Activate creates the ShieldEntity on first use and switches it
 * on, silencing the owner; DeActivate reverses that. Update runs through the shared update
 * manager, casting when the base class flags it and regrowing the shield.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xen;
using Xen.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace LorroBex
{
    public class Shield : Ability
    {
        private bool m_bIsActive;

        public ShieldData xShieldData;

        public ShieldEntity m_xShieldEntity;
        public static bool s_bShieldCam;
        public static bool s_bDisable;

        public Shield(Entity p_xOwner)
        {
            m_xOwner = (Player)p_xOwner;
            cGame.s_xUpdateMgr.Add(this);
            m_bIsActive = false;

            iLevel = m_xOwner.xPlayerData.iShieldLevel;
            SetLevel(iLevel);
            s_bDisable = false; 

        }
        /// <summary>
        /// Clamps the level into 0 to iLevelsCnt - 1 and returns false when clamping happened. With
        /// 3 levels, asking for 5 yields level 2 and false.
        /// </summary>
        public bool SetLevel(int p_iLevel)
        {
            bool bRet = true;
            iLevel = p_iLevel;
            if (iLevel > Globals.s_ShieldData.iLevelsCnt - 1)
            {
                iLevel = Globals.s_ShieldData.iLevelsCnt - 1;
                bRet = false;
            }
            else if (iLevel < 0)
            {
                iLevel = 0;
                bRet = false;
            }

            xShieldData = Globals.s_ShieldData.aShieldData[iLevel];

            m_fCastTime = xShieldData.fCastTime;
            m_fCooldown = xShieldData.fCooldown;
            m_xOwner.xPlayerData.iShieldLevel = iLevel;

            // Shield scales come from column 1 of the missile damage table. A damage of 30 gives
            // start scale 60, decrease 30/90 ≈ 0.33 and regen 60/4/60 = 0.25 per update, so full
            // regrowth from zero takes 240 updates.
            float fScale = Globals.s_MissileData.xMissileData[iLevel, 1].fDamage;
            xShieldData.fStartScale = fScale * 2.0f;
            xShieldData.fDecreaseRate = fScale / 90.0f;
            xShieldData.fRegenRate = xShieldData.fStartScale / 4.0f / 60;

            return bRet;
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

            // The entity is created before any checks, so even a refused activation leaves one in
            // place.
            if (m_xShieldEntity == null)
            {
                m_xShieldEntity = new ShieldEntity(m_xOwner, xShieldData);
            }
            if (m_bIsActive || s_bDisable)
            {
                return;
            }

            if (m_bOnCooldown)
            {
                return;
            }

            // Refuses to raise a shield whose regrown maximum has not yet reached the minimum
            // size.
            if (m_xShieldEntity.m_fMaxScale < m_xShieldEntity.m_fMinScale){
                return;
            }


            m_xShieldEntity.m_bSActive = true;           
            // Silences the owner while the shield is up; DeActivate removes this state.
            m_xOwner.addState(null, Player.PlayerState.SILENCED, -1);
            m_bIsActive = true;
            m_xShieldEntity.m_bActiveShield = true;
            base.Activate();

        }

        public override UpdateFrequency Update(UpdateState p_xState)
        {
            base.Update(p_xState);
            if (m_bCast)
            {
                CastAbility();
            }
            if (m_xShieldEntity != null)
            {
                ShieldHealthRegen();
            }
            return UpdateFrequency.OncePerFrameAsync;
        }

        public override void DeActivate()
        {            
            // When no entity exists, flags and silence are left as they are, though the base
            // DeActivate still runs.
            if (m_xShieldEntity != null)
            {
                m_xShieldEntity.m_bSActive = false;
                Shield.s_bShieldCam = false;
                m_bActive = false;
                m_bIsActive = false;
                m_xOwner.removeState(Player.PlayerState.SILENCED);
            }
            
            base.DeActivate();
        }

        public override void CastAbility()
        {
            base.CastAbility();

            if (m_xShieldEntity == null)
            {
                m_xShieldEntity = new ShieldEntity(m_xOwner, xShieldData);
            }
            m_xShieldEntity.m_bSActive = true;  
        }

        public void ShieldHealthRegen()
        {
            // Regrows only while the shield is down, adding fRegenRate per call and clamping at
            // fStartScale.
            if (!m_xShieldEntity.m_bSActive)
            {
                if (m_xShieldEntity.m_fMaxScale >= xShieldData.fStartScale)
                {
                    m_xShieldEntity.m_fMaxScale = xShieldData.fStartScale;
                    return;
                }
                m_xShieldEntity.m_fMaxScale += xShieldData.fRegenRate;

            }            
        }

        public override void Release()
        {
            cGame.s_xUpdateMgr.Remove(this);
            if (m_xShieldEntity != null)
            {
                m_xShieldEntity.Destroy();
            }
            base.Release();
        }
    }
}
