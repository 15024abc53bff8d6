/*
 * An entity of type StomperDeadly with a trigger collider between the given offsets, placed at its
 * parent's position. While bFollowParent is true, each update copies the parent's position before
 * the base update runs.
 */
using Microsoft.Xna.Framework;

namespace LorroBex
{
    class cDeadlyStomper : Entity
    {
        /// <summary>
        /// When false, the stomper stays where it last was.
        /// </summary>
        public bool bFollowParent;

        public cDeadlyStomper(Entity p_xParent, Vector3 p_vMinOffset, Vector3 p_vMaxOffset)
        {
            BaseParent = p_xParent;
            eType = EntityType.StomperDeadly;

            this.AddComponent(new TransformComponent(this, BaseParent.Transform.Position));
            this.AddComponent(new ColliderComponent(this, p_vMinOffset, p_vMaxOffset));

            if (this.m_xCollider != null)
                this.m_xCollider.bTrigger = true;

            bFollowParent = true;
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            if (bFollowParent && m_xTransform != null &&
                BaseParent != null &&
                BaseParent.Transform != null)
            {
                m_xTransform.Position = BaseParent.Transform.Position;
            }

            base.Update(p_xState);
        }
    }
}
