/*
 * Holds a square collision area as minimum and maximum corner points placed around a centre at a
 * fixed offset. SetMaxMinPoints moves both corners to follow a new centre.
 */
namespace LorroBex
{
    /// <summary>
    /// Class for Square collisionBounds.
    /// </summary>
    public class CollisionBoundsSquare : CollisionBounds
    {
        private Microsoft.Xna.Framework.Vector3 m_vMinPoint;
        private Microsoft.Xna.Framework.Vector3 m_vMaxPoint;

        private float m_fOffsetFromCenter;

        public CollisionBoundsSquare()
        {
        }

        ~CollisionBoundsSquare()
        {
        }

        /// <summary>
        /// Sets X and Y of each corner to the centre plus or minus m_fOffsetFromCenter; Z of both
        /// corners is left as it was. For example, centre (10, 4) with offset 2 gives min (8, 2)
        /// and max (12, 6).
        /// </summary>
        public void SetMaxMinPoints(Microsoft.Xna.Framework.Vector3 vCenter)
        {
            m_vMinPoint.X = vCenter.X - m_fOffsetFromCenter;
            m_vMinPoint.Y = vCenter.Y - m_fOffsetFromCenter;

            m_vMaxPoint.X = vCenter.X + m_fOffsetFromCenter;
            m_vMaxPoint.Y = vCenter.Y + m_fOffsetFromCenter;
        }
    }
}
