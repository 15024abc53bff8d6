/*
 * Tests whether a point lies over a box's X–Z footprint and on or above its top face, inside a
 * fixed height band.
 */
using Xen;
using Xen.Graphics;
using Xen.Camera;
using Xen.Ex.Graphics;
using Microsoft.Xna.Framework;

namespace LorroBex
{
    class Collision
    {
        public static bool CheckPointWithinAndAboveBounds(Vector3 vPos, Vector3 vMinPoint, Vector3 vMaxPoint)
        {
            if(vPos.X >= vMinPoint.X 
                && vPos.X <= vMaxPoint.X )
            {
                if(vPos.Z >= vMinPoint.Z
                    && vPos.Z <= vMaxPoint.Z)
                {
                    // Y must be at or above the box top and less than 1000 over it; e.g. with a
                    // top at 50, Y 1049 passes and Y 1050 fails.
                    if(vPos.Y >= vMaxPoint.Y
                        && vPos.Y - vMaxPoint.Y < 1000.0f)
                    {
                        return true;
                    }
                }
            }

            return false;

        }
    }
}
