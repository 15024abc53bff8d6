/*
 * Damage zone created by an exploding ultimate. It follows its owning ultimate every update and,
 * on collision, hurts each opposing player at most once. Damage is scaled by the Lannefen value
 * captured at creation and credited to the owner's player.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace LorroBex
{
    public class UltimateCollision : Entity
    {
        private Entity m_xOwner;
        public UltimateData m_xData;

        List<Entity> m_axEntitiesColl;

        public int iCollIdx;
        float m_fOwnerLannefen; //We need to store this value so we can caluculator damage on the previous Ultimate location

        public UltimateCollision(Entity p_xEntity, Vector3 p_vPosition, Vector3 p_vOffset, UltimateData p_xData, float p_fLannefen)
        {
            iCollIdx = 0;
            eType = EntityType.UltimateCollision;
            // Shares its owner's BaseParent; that is how collisions with the caster's own side are
            // recognised and skipped.
            BaseParent = p_xEntity.BaseParent;
            m_xOwner = p_xEntity;
            m_xData = p_xData;
            m_fOwnerLannefen = p_fLannefen;
            this.m_axEntitiesColl = new List<Entity>();
            AddComponent(new TransformComponent(this, p_vPosition));
            AddComponent(new ColliderComponent(this, p_vOffset));
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);
            // Position is reset to the owner's position after the base update, every frame.
            m_xTransform.Position = m_xOwner.Transform.Position;
        }


        public override void HandleCollision(Entity p_xEntity)
        {
            if (p_xEntity.BaseParent == BaseParent)
                return;

            //Check if entity already has collided.
            for (int i = m_axEntitiesColl.Count - 1; i >= 0; --i)
            {
                if (p_xEntity == m_axEntitiesColl[i])
                    return;
            }

            if (p_xEntity.eType == EntityType.Player)
            {
                // Damage applies when the teams differ, or when the target's team is Free4All or
                // None.
                if (((Player)m_xOwner.BaseParent).m_eTeam != ((Player)p_xEntity).m_eTeam
                    || ((Player)p_xEntity).m_eTeam == Player.eTeamType.Free4All || ((Player)p_xEntity).m_eTeam == Player.eTeamType.None)
                {
                    // Example: fDamage 90 and Lannefen 50 give 90 * 0.5 = 45, which divided by 3
                    // is 15. The damage-done stat adds this value truncated to int.
                    float fDamage = m_xData.fDamage * (m_fOwnerLannefen * 0.01f); //Calculate new damage
                    fDamage /= 3f; //Add correct damage
                    ((Player)p_xEntity).AddHealth(-fDamage);
                    ((Player)m_xOwner.BaseParent).xPlayerData.iPlayerDamageDone += (int)fDamage;
                    m_axEntitiesColl.Add(p_xEntity);
                }
            }    
        }

        public override void Release()
        {
            if (this.m_axEntitiesColl != null)
            {
                // Entries are nulled and the list dropped before the base release.
                for (int i = m_axEntitiesColl.Count - 1; i >= 0; --i)
                {
                    m_axEntitiesColl[i] = null;
                }
                this.m_axEntitiesColl = null;
            }

            base.Release();
        }
    }
}
