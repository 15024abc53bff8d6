/*
 * Lowers its entity by a fixed amount on each enabled update, refreshes whether the level reports
 * the position as ground-bound, and kills the entity once it falls below a fixed height.
 */
using Microsoft.Xna.Framework;
namespace LorroBex
{
    public class PhysicsComponent : Component
    {
        private const float m_fGravity = 10.8f;
        private const float m_fKillY = -750f;
        private bool m_bGroundBound;
        public float fAddedGravity;
        public bool bEnabled;
        public PhysicsComponent( Entity p_xEntity )
        {
            m_xParent = p_xEntity;
            m_xType = ComponentType.Physics;
            m_bGroundBound = false;
            bEnabled = true;
            fAddedGravity = 0;
        }
        public override void Update( Entity xEntity, Xen.UpdateState p_xState )
        {
            if ( bEnabled == false )
            {
                return;
            }
            // GroundBound is refreshed here but not read below, so the fall is applied whether or
            // not the entity is on ground.
            m_bGroundBound = cLevel.CheckIfGroundBound( m_xParent.Transform.Position );
            if ( m_xParent.Transform.Position.Y < m_fKillY )
            {
                m_xParent.KillXYZ( );
            }
            // The drop is per call, not scaled by frame time: with fAddedGravity at 4 the entity
            // falls 14.8 units on each update.
            m_xParent.Transform.SetY( m_xParent.Transform.Position.Y - m_fGravity - fAddedGravity );
            base.Update( xEntity, p_xState );
        }

        public override void Release( )
        {
            base.Release( );
        }
        public bool GroundBound
        {
            get { return m_bGroundBound; }
            set { m_bGroundBound = value; }
        }
    }
}
