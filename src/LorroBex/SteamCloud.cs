/*
 * Defines a short-lived trigger entity that heals any Player it touches. The constructor attaches
 * transform, collider and timer components, hands the timer Destroy and the requested duration,
 * and adds the cloud to the static s_axSteamClouds list. Release removes it from that list. Update
 * counts fDuration down by each frame's time.
 */
using System.Collections.Generic;
using Xen;
using Xen.Ex;
using Xen.Graphics;
using Xen.Camera;
using global::Xen.Ex.Graphics2D;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorroBex
{
    public class SteamCloud : Entity
    {
        public static List<SteamCloud> s_axSteamClouds = new List<SteamCloud>();

        private const float DURATION = 5.0f;

        private const float m_fHealthAmount = 0.25f;
        public float fDuration;
        public bool bActive;

        public SteamCloud(Vector3 p_vPosition, Vector3 p_vCollisionOffset, float fDurationTime)
        {
            eType = EntityType.SteamCloud;

            BaseParent = this;
            m_bIsActive = true;
            fDuration = fDurationTime;
            bActive = true;

            AddComponent(new TransformComponent(this, p_vPosition));
            AddComponent(new ColliderComponent(this, p_vCollisionOffset));
            AddComponent(new TimerComponent(this, Destroy, fDurationTime));

            // m_xCollider is inherited; the weight and trigger flag are set only when it is
            // non-null.
            if (null != m_xCollider)
            {
                m_xCollider.iCollisionWeight = 20;
                m_xCollider.bTrigger = true;
            }

            s_axSteamClouds.Add(this);
        }

        public override void Update(UpdateState p_xState)
        {
            fDuration -= p_xState.DeltaTimeSeconds;
            base.Update(p_xState);
        }

        public override void Release()
        {
            s_axSteamClouds.Remove(this);
            base.Release();
        }

        /// <summary>
        /// Each collision call with a Player adds 0.25 health, so healing adds up per call rather
        /// than once per cloud.
        /// </summary>
        public override void HandleCollision(Entity p_xEntity)
        {
            if (p_xEntity.eType == EntityType.Player)
            {
                ((Player)p_xEntity).AddHealth(m_fHealthAmount);
            }

            base.HandleCollision(p_xEntity);
        }
    }
}
