/*
 * Remote mine ability. The first activation plays a throw animation and, once the base cast
 * finishes, spawns a RemoteMineEntity. A second activation while that mine exists detonates it
 * instead. Per-level cast time and cooldown come from the global RemoteMineData table and are
 * stored back into the owner's player data. The ability registers with the update manager and asks
 * for 30 Hz updates.
 */
using System.Collections.Generic;

using Xen;
using Xen.Ex.Graphics;
using Xen.Graphics;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MCoreInput = Microsoft.Xna.Framework.Input;

using Texture = Microsoft.Xna.Framework.Graphics.Texture2D;
using Xen.Input.State;

namespace LorroBex
{
    public class RemoteMine : Ability
    {
        #region Variables
        public RemoteMineData xRemoteMineData;

        public RemoteMineEntity m_xRemoteMineEntity;

        /// <summary>
        /// Static, so these flags are shared by every RemoteMine. Each new instance resets both to
        /// false.
        /// </summary>
        public static bool s_bRemoteCam;
        public static bool s_bDisable;

        #endregion

        #region Constructors
        public RemoteMine(Entity p_Owner)
        {
            m_xOwner = (Player)p_Owner;
            xRemoteMineData = new RemoteMineData();
            cGame.s_xUpdateMgr.Add(this);
            
            iLevel = 0;
            SetLevel(iLevel);

            s_bRemoteCam = false;
            s_bDisable = false;
        }
        #endregion

        #region Level Update Methods
        public bool SetLevel(int p_iLevel)
        {
            bool bIsLegal = true;

            iLevel = p_iLevel;

            // Out-of-range levels are clamped, and the clamped level's data is still applied. For
            // example, with 3 levels SetLevel(5) uses level 2 and returns false.
            if (iLevel > Globals.s_RemoteMineData.iLevelsCnt - 1)
            {
                iLevel = Globals.s_RemoteMineData.iLevelsCnt - 1;
                bIsLegal = false;
            }
            else if (iLevel < 0)
            {
                iLevel = 0;
                bIsLegal = false;
            }

            xRemoteMineData = Globals.s_RemoteMineData.aRemoteMineData[iLevel];
            m_fCastTime = xRemoteMineData.fCastTime;
            m_fCooldown = xRemoteMineData.fCooldownTime;
            m_xOwner.xPlayerData.iRemoteMineLevel = iLevel;

            return bIsLegal;

        }

        public bool NextLevel()
        {
            return SetLevel(iLevel + 1);
        }

        public bool PreviousLevel()
        {
            return SetLevel(iLevel - 1);
        }

        #endregion

        #region Methods
        public override void Activate()
        {

            if (m_xOwner.m_bIsDead || s_bDisable)
                return;

            // Detonation skips the cooldown and dead checks below it. A mine that is already
            // exploding ignores the press.
            if (m_xRemoteMineEntity != null)
            {
                if (!m_xRemoteMineEntity.m_bExploding)
                {
                    m_xRemoteMineEntity.Explode();
                }

                return;
            }

            if (m_bOnCooldown)
            {
                return;
            }

            m_xOwner.Animation.PlayAnim((int)AnimationComponent.Anim.GRENADE_THROW);
            // Plays the throw animation at double speed.
            m_xOwner.Animation.PlaybackSpeed = 2f;
            base.Activate();
        }

        public override Xen.UpdateFrequency Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);

             // m_bCast is set by the base ability logic. Each cast creates a mine that receives
             // this ability as a back-reference.
             if (m_bCast == true)
            {
               CastAbility();
            }

            return Xen.UpdateFrequency.HalfUpdate30hz;
        }

        public override void CastAbility()
        {
            base.CastAbility();

            m_xRemoteMineEntity = new RemoteMineEntity(m_xOwner, xRemoteMineData, this);
        }
        #endregion

        #region DESTRUCTORS
        public override void Release()
        {
            cGame.s_xUpdateMgr.Remove(this);
            base.Release();
        }
        #endregion
    }
}
