using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace LorroBex
{  
    public class cMath
    {
        public static Random s_Random = new System.Random();

        /// <summary>
        /// Calculates The Rotation In Radians Between 2 Points
        /// </summary>
        public static float CalcRotationBetweenPointsInRadians(Vector3 vPosA, Vector3 vPosB)
        {
            Vector3 fDirection = vPosA - vPosB;
            // Atan2(X, Z) measures the angle from +Z toward +X. The direction is A minus B, so it
            // points from B to A. For example, A = (1,0,0) and B = origin give π/2.
            float fAngle = (float)System.Math.Atan2(fDirection.X, fDirection.Z);
            return fAngle;
        }

        public static float CalcRotationFromVector(Vector2 vPosA)
        {
            // Atan2(X, Y) measures the angle from +Y toward +X. For example, (1,0) gives π/2 and
            // (0,1) gives 0.
            float fAngle = (float)System.Math.Atan2(vPosA.X, vPosA.Y);
            return fAngle;
        }

        /// <summary>
        /// Gets forward facing vector for a 360 Calc
        /// </summary>
        public static Vector3 GetForwardVector(float fAngle)
        {
            Vector3 vForward = Vector3.Zero;
  
            // An angle of exactly -1 returns the zero vector, so -1 radians itself can never
            // produce a direction here.
            if (fAngle != -1)
            {
                // Sin on X and Cos on Z invert CalcRotationBetweenPointsInRadians. For example,
                // angle 0 gives (0,0,1).
                vForward.X = (float)System.Math.Sin(fAngle);
                vForward.Z = (float)System.Math.Cos(fAngle);
                vForward.Normalize();

                return vForward;
            }

            return vForward;
        }

        public static Vector3 GetForwardVectorXZ(Vector3 vPosA, Vector3 vPosB)
        {
            return GetForwardVector(CalcRotationBetweenPointsInRadians(vPosA, vPosB));
        }

        public static Vector3 GetForwardVector(Vector3 vPosA, Vector3 vPosB)
        {
            Vector3 vDirection = vPosA - vPosB;
            // If A equals B the length is zero, and XNA's Normalize then yields NaN components.
            vDirection.Normalize();

            return vDirection;
        }

        /// <summary>
        /// Calculates The Distance Between Point A And Point B
        /// </summary>
        public static float GetDistanceBetweenPoints(Vector3 vPosA, Vector3 vPosB)
        {
            Vector3 fDirection = vPosA - vPosB;
            // Squaring the XY length again makes this the plain 3D length. For example, (3,4,12)
            // gives 13.
            double fDist1 = System.Math.Sqrt(fDirection.X * fDirection.X + fDirection.Y * fDirection.Y);
            return (float)System.Math.Sqrt(fDist1 * fDist1 + fDirection.Z * fDirection.Z);
        }       

        /// <summary>
        /// Gets offset position by adding the forward vector to the position
        /// </summary>
        /// <returns>OffsetPosition</returns>
        public static Vector3 GetOffsetPosition(Vector3 p_vPosition, Vector3 p_vForward)
        {
            Vector3 vOffsetPos = p_vPosition + p_vForward;

            return vOffsetPos;
        }

        /// <summary>
        /// Returns the forward facing vector
        /// </summary>
        public static Vector3 GetVectorFromAngleInRadians(double angle)
        {
            // Calculate coords from angle
            Vector3 vForward = new Vector3();
            // Cos on X and Sin on Z differ from GetForwardVector: angle 0 gives (1,0,0) here but
            // (0,0,1) there.
            vForward.X = (float)System.Math.Cos(angle);
            vForward.Z = (float)System.Math.Sin(angle);

            return vForward;
        }

    }
}
