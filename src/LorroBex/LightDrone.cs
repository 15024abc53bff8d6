/*
 * Spawns a light-carrying drone entity that either loops through eight random waypoints or trails
 * the camera focus. The constructor assembles its components and seeds the waypoint loop, and
 * Update advances that loop on a short timer or retargets the camera each frame. A static counter
 * lifts each new drone 100 units above the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorroBex
{
    class LightDrone : Entity
    {
        const float m_fMoveInterval = 0.2f;
        const float m_fLightDroneHeight = 1000;
        const float m_fScale = 10.0f;
        /// <summary>
        /// Shared by all drones and never reset here, so every construction raises the height of
        /// the next drone.
        /// </summary>
        static int m_iOffsets;

        List<Vector3> m_axWayPointList;
        int iCtr;
        float m_fMoveTick;
        private bool m_bFollowCamera;        

        public LightDrone(bool FollowCamera)
        {
            m_bFollowCamera = FollowCamera;
            this.eType = EntityType.LightDrone;
            
            // Random.Next excludes its upper bound, so X is 0 to 2999 and Z is 0 to 2249; the
            // first drone starts at Y 1000.
            this.AddComponent(new TransformComponent(this, new Vector3(cMath.s_Random.Next(0, 3000), m_fLightDroneHeight + m_iOffsets, cMath.s_Random.Next(0, 2250))));
            this.AddComponent(new MeshComponent(this, "Models/LightDrone/LightDroneTexAnim"));
            // The light sits below the drone, e.g. at Y 1000 the offset is -600.
            this.AddComponent(new PointLightComponent(this, new Vector3(0, -(this.Transform.Position.Y - 400), 0)));

            // Raised after the spawn position but before the waypoints, so the first drone starts
            // at Y 1000 yet patrols at Y 1100.
            m_iOffsets += 100;

            // Patrolling drones get a random speed of 7 to 13; camera followers use a fixed 3.
            if (m_bFollowCamera == false)
            {
                this.AddComponent(new MoveComponent(this, cMath.s_Random.Next(7, 14)));
            }
            else
            {
                this.AddComponent(new MoveComponent(this, 3));
            }

            this.AddComponent(new MaterialShaderComponent(this));
            this.AddComponent(new AnimationComponent(this));
            
            m_axWayPointList = new List<Vector3>();
            m_axWayPointList.Add(new Vector3(cMath.s_Random.Next(0, 3000), m_fLightDroneHeight + m_iOffsets, cMath.s_Random.Next(0, 2250)));
            m_axWayPointList.Add(new Vector3(cMath.s_Random.Next(0, 3000), m_fLightDroneHeight + m_iOffsets, cMath.s_Random.Next(0, 2250)));
            m_axWayPointList.Add(new Vector3(cMath.s_Random.Next(0, 3000), m_fLightDroneHeight + m_iOffsets, cMath.s_Random.Next(0, 2250)));
            m_axWayPointList.Add(new Vector3(cMath.s_Random.Next(0, 3000), m_fLightDroneHeight + m_iOffsets, cMath.s_Random.Next(0, 2250)));
            m_axWayPointList.Add(new Vector3(cMath.s_Random.Next(0, 3000), m_fLightDroneHeight + m_iOffsets, cMath.s_Random.Next(0, 2250)));
            m_axWayPointList.Add(new Vector3(cMath.s_Random.Next(0, 3000), m_fLightDroneHeight + m_iOffsets, cMath.s_Random.Next(0, 2250)));
            m_axWayPointList.Add(new Vector3(cMath.s_Random.Next(0, 3000), m_fLightDroneHeight + m_iOffsets, cMath.s_Random.Next(0, 2250)));
            m_axWayPointList.Add(new Vector3(cMath.s_Random.Next(0, 3000), m_fLightDroneHeight + m_iOffsets, cMath.s_Random.Next(0, 2250)));

            m_bIsActive = true;
            m_xStringID = "light";
            m_fMoveTick = 0;
            iCtr = 0;
            m_xTransform.Scale = new Vector3(m_fScale, m_fScale, m_fScale);

            m_xAnimation.PlayLoopingAnim(2);
        }
        
        /// <summary>
        /// Patrol mode returns early until at least 0.2 seconds have built up. After that, the
        /// index only advances and the timer only resets once the move component reports its MoveTo
        /// done, so while travelling the same waypoint is sent again every frame.
        /// </summary>
        public override void Update(Xen.UpdateState p_xState)
        {
            if (m_bFollowCamera == false)
            {
                if (m_fMoveTick < m_fMoveInterval)
                {
                    m_fMoveTick += p_xState.DeltaTimeSeconds;
                    return;
                }
                else
                {   //changing  where it needs to go.
                    if (m_xMove.bMoveToOnMoveToDone == true)
                    {
                        iCtr++;
                        // Wraps after the eighth waypoint: index 7 becomes 8, equals Count and
                        // goes back to 0.
                        if (iCtr == m_axWayPointList.Count)
                            iCtr = 0;
                        m_fMoveTick = 0;
                    }

                    m_xMove.MoveTo(m_axWayPointList[iCtr], false);
                }
            }
            else
            {
                // Tracks only the camera focus X and Z, holding a fixed height of 900.
                m_xMove.MoveTo(new Vector3(CameraHandler.cameraFocus.X, 900, CameraHandler.cameraFocus.Z), true);
            }
            base.Update(p_xState);
        }

        public override void Release()
        {
            base.Release();
        }
    }
}
