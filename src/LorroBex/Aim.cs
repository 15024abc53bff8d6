/*
 * Keeps an aim marker a fixed distance from its owning entity along the owner's forward direction.
 * The constructor shares the owner's BaseParent and creates the transform. Each Update then moves
 * the marker again through SetPosition, using the owner's current forward vector.
 */
using Microsoft.Xna.Framework;

namespace LorroBex
{
    public class Aim : Entity
    {
        const float m_fCenterOffset = 100; // Amount we want the aim to be away from the player in all directions

        private Entity m_xOwner;
        private Vector3 m_vOffsetPosition;

        public Aim(Entity p_xOwner)
            : base()
        {
            BaseParent = p_xOwner.BaseParent;

            m_xOwner = p_xOwner;
            m_bIsActive = true;
            AddComponent(new TransformComponent(this, cMath.GetOffsetPosition(cMath.GetForwardVector(Vector3.Zero, m_xOwner.Transform.Position), m_xOwner.Transform.Position * m_fCenterOffset)));
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            // Re-placing the marker every frame overwrites whatever position the constructor
            // computed.
            SetPosition(m_xOwner.Transform.ForwardVector);
        }

        public void RotateAroundCenter()
        {
        }

        public void SetPosition(Vector3 p_vForward)
        {
            // Forward is scaled by m_fCenterOffset, so a unit forward of (1,0,0) gives an offset
            // of (100,0,0) before cMath.GetOffsetPosition applies it to the owner's position.
            m_vOffsetPosition = p_vForward * m_fCenterOffset;
            m_xTransform.Position = cMath.GetOffsetPosition(m_xOwner.Transform.Position, m_vOffsetPosition);
        }

        public override void Release()
        {
            m_xOwner = null;
            base.Release();
        }
    }
}
