/*
 * Builds the level's static scenery: a background entity carrying ten meshes, offset and scaled
 * up, plus mist and fog particle effects on this entity and two light drones. Release tears these
 * down one by one before the base release.
 */
using Microsoft.Xna.Framework;

namespace LorroBex
{
	class LevelMisc : Entity
	{
		Entity bg;

        public LightDrone lightDrone1;
        public LightDrone lightDrone2;

        //ConveyorBelt
        Entity xConveyorBelt;
        ParticleComponent MistParticles;

		public LevelMisc()
		{
			bg = new Entity();
			float scale = 9;
			// The background origin is (1500, -3300, 1200), and all ten meshes share the
			// background's single transform, scaled by 9 on every axis.
			Vector3 pos = new Vector3(1500, 0, 1200) + new Vector3(0, -3300, 0);
			bg.AddComponent(new TransformComponent(bg, pos));
            bg.AddComponent(new MeshComponent(bg, "Models/Background/mLarge Tubes"));
            bg.AddComponent(new MeshComponent(bg, "Models/Background/mLevel"));
            bg.AddComponent(new MeshComponent(bg, "Models/Background/mLevel2"));
            bg.AddComponent(new MeshComponent(bg, "Models/Background/mLevel3"));
            bg.AddComponent(new MeshComponent(bg, "Models/Background/mLower Floors"));
            bg.AddComponent(new MeshComponent(bg, "Models/Background/mMachinery"));
            bg.AddComponent(new MeshComponent(bg, "Models/Background/mSupports"));
            bg.AddComponent(new MeshComponent(bg, "Models/Background/mWall"));
            bg.AddComponent(new MeshComponent(bg, "Models/Background/mWall2"));
            bg.AddComponent(new MeshComponent(bg, "Models/Background/mWall3"));
			
			

            bg.Transform.Scale = Vector3.One * scale;

            //ConveyorBelt
            Vector3 fmPosition = new Vector3(500, 300, 400);
            // This entity's own transform at (500, 300, 400) carries the mist and fog particle
            // components.
            AddComponent(new TransformComponent(this, fmPosition));
            // Mist is kept in a field so Release can free it directly; the fog component is held
            // only in the component list.
            MistParticles = new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.Mist);
            this.AddComponent(MistParticles);
            this.AddComponent(new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.Fog));
            // Both drones are built with the same false argument and exposed as public fields.
            lightDrone1 = new LightDrone(false);
            lightDrone2 = new LightDrone(false);
		}
		public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);
        }
        /// <summary>
        /// Each owned object is released and its field nulled, so a second Release skips it;
        /// base.Release runs last.
        /// </summary>
        public override void Release()
        {
            if (bg != null)
            {
                bg.Release();
                bg = null;
            }

            if (lightDrone1 != null)
            {
                lightDrone1.Release();
                lightDrone1 = null;
            }
            if (lightDrone2 != null)
            {
                lightDrone2.Release();
                lightDrone2 = null;
            }

            if (xConveyorBelt != null)
            {
                xConveyorBelt.Release();
                xConveyorBelt = null;
            }

            if (MistParticles != null)
            {
                MistParticles.Release();
                MistParticles = null;
            }
            base.Release();
        }
	}
}
