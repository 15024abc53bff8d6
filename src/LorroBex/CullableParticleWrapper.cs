/*
 * Wraps a 3D particle drawer so the game's draw list can hold and cull it. The constructor adds
 * the wrapper to the screen draw target. CullTest decides visibility either from the DrawThis flag
 * set by ParticleComponent.Update or from a box around the parent entity. Draw then also requires
 * the drawer to pass its own cull test before drawing. Release takes the wrapper back out of the
 * draw target and disposes the drawer's particle system.
 */
using System.Collections.Generic;
using System.Linq;
using Xen.Graphics;
using Microsoft.Xna.Framework;
using LorroBex;
using Xen.Ex.Graphics;
using Xen.Ex.Graphics.Content;
using Xen.Ex.Graphics.Display;
namespace LorroBex
{
    public class CullableParticleWrapper : Xen.IDraw, Xen.ICullable
    {
        public bool bDraw;
        Xen.Ex.Graphics.Display.ParticleDrawer3D particleDrawer;
        Microsoft.Xna.Framework.Matrix worldMatrix;

        /// <summary>
        /// ParticleComponent.Update writes this visibility flag each update. For the names listed
        /// in CullTest it replaces the box test entirely.
        /// </summary>
        public bool DrawThis;

        private Entity m_xParent;
        /// <summary>
        /// Position used to update the transform directly
        /// </summary>
        public Vector3 local_position;
        /// <summary>
        /// Offset from LocalPosition
        /// </summary>
        Vector3 sphereOffset;
        float sphereRadius;
        ParticleComponent.ParticleName m_epName;

        Vector3 v = new Vector3();
        public CullableParticleWrapper(Entity p_xEntity, Xen.Ex.Graphics.Display.ParticleDrawer3D particleDrawer,
                                       Microsoft.Xna.Framework.Vector3 worldPosition,
                                       Microsoft.Xna.Framework.Vector3 cullSphereOffset,
                                       float cullSphereRadius, ParticleComponent.ParticleName p_name)
        {
            bDraw = true;
            cGame.s_xDrawTargetScreen.Add(this);
            m_xParent = p_xEntity;
            DrawThis = true;
            m_epName = p_name;
            this.local_position = worldPosition;
            Microsoft.Xna.Framework.Matrix.CreateTranslation(ref this.local_position, out worldMatrix);
            // Translating by worldPosition moves the offset into world space. With worldPosition
            // zero and offset (0,2,0), the result stays (0,2,0).
            sphereOffset = Microsoft.Xna.Framework.Vector3.Transform(cullSphereOffset, worldMatrix);
            sphereRadius = cullSphereRadius;
            this.particleDrawer = particleDrawer;

        }

        public void Update()
        {
            Microsoft.Xna.Framework.Matrix.CreateTranslation(ref this.local_position, out worldMatrix);
        }

        public void Draw(Xen.DrawState state)
        {
            if (!particleDrawer.CullTest(state.Culler))
            {
                return;
            }

            particleDrawer.Draw(state);
        }

        public bool CullTest(Xen.ICuller culler)
        {
            // These effects ignore the culler and show exactly when DrawThis is true, whatever the
            // camera sees.
            if (m_epName == ParticleComponent.ParticleName.Mist || m_epName == ParticleComponent.ParticleName.WarningLight || m_epName == ParticleComponent.ParticleName.StomperSteam ||
                m_epName == ParticleComponent.ParticleName.Stomper || m_epName == ParticleComponent.ParticleName.Death ||
                m_epName == ParticleComponent.ParticleName.BluePlayerSpawn || m_epName == ParticleComponent.ParticleName.RedPlayerSpawn || m_epName == ParticleComponent.ParticleName.YellowPlayerSpawn|| 
                m_epName == ParticleComponent.ParticleName.GreenPlayerSpawn|| m_epName == ParticleComponent.ParticleName.Fog || 
                m_epName == ParticleComponent.ParticleName.Lannefen)
            {
                return DrawThis;
            }
            // Other effects pass when a box from the parent position minus (5,5,0) to plus (5,5,0)
            // intersects the view. This box has no depth along Z.
            v.X = 5;
            v.Y = 5;
            v.Z = 0;
            return culler.TestBox(m_xParent.Transform.Position - v, m_xParent.Transform.Position + v);
        }

        public void Release()
        {
            cGame.s_xDrawTargetScreen.Remove(this);
            // Nulling the drawer after disposal lets a second Release skip the dispose.
            if (particleDrawer != null)
            {
                particleDrawer.ParticleSystem.Dispose();
                particleDrawer = null;
            }
            m_xParent = null;
        }
    }
}
