/*
 * Runs one thrown remote mine from launch to explosion. The constructor places it ahead of and
 * above its Player owner along the aim direction, gives it components and turns on the remote
 * camera. Each Update pushes it upward by a shrinking amount. The first collision with an entity
 * of another BaseParent plants it and starts two shorter bounce phases. Once planted, a timer
 * calls Explode, which spawns an explosion particle entity and turns the collider into a trigger.
 * A second timer then destroys the mine. Release clears the owner and the spawning RemoteMine's
 * link to it.
 */
using Xen;
using Xen.Ex.Graphics2D;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xen.Graphics;

namespace LorroBex
{
    public class RemoteMineEntity : Entity
    {
        /// <summary>
        /// Explode reads its level and collision box, and Release nulls its entity reference.
        /// </summary>
        RemoteMine m_xRemoteMine;
        private Entity m_xOwner;
        
        private bool m_bThrown;

        public bool m_bExploding;
        public bool m_bPlantedOnGround;

        private Vector3 m_vStartPosition;
        /// <summary>
        /// Seconds spent planted and not exploding, checked against fSelfExplodeTime.
        /// </summary>
        private float m_fSelfExplodeTimeTick;
        /// <summary>
        /// Seconds since Explode, checked against fExplodeTime.
        /// </summary>
        private float m_fExplosionTimeTick;

        public RemoteMineData xRemoteMineData;

        /// <summary>
        /// Bounce phases after landing: Bounce1 uses fVelY2 and Bounce2 uses fVelY3. The phase
        /// flags and these speeds change in HandleCollision and Update.
        /// </summary>
        private bool m_bBounce1;
        private bool m_bBounce2;
        //Velocity since gravity doesn't exist in the game
        private float fVelY1 = 2;
		  private float fVelY2 = 2;
		  private float fVelY3 = 2;

        public RemoteMineEntity(Entity p_Owner, RemoteMineData p_xRemoteMineData, RemoteMine p_xRemoteMine)
            : base()
        {
            fTimeToLive = 40;
            BaseParent = p_Owner.BaseParent;

            m_xRemoteMine = p_xRemoteMine;

            eType = EntityType.RemoteMine;
            m_xOwner = p_Owner;
            m_bIsActive = true;

            xRemoteMineData = p_xRemoteMineData;

            AddComponent(new TransformComponent(this, m_xOwner.Transform.Position));

            Transform.Scale = new Vector3(0.6f, 0.6f, 0.6f);
            Transform.SetRotationX(90);

            AddComponent(new MeshComponent(this, "Models/Grenade/RemoteMine(Red)"));
            AddComponent(new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.GrenadeTrail)); // Trail for Nade !
            AddComponent(new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.NadeWarningLight));
            AddComponent(new MoveComponent(this, xRemoteMineData.fMoveSpeed));
            AddComponent(new AudioComponent(this, true));

            m_bThrown = true;
            m_bExploding = false;
            m_bPlantedOnGround = false;
            m_vStartPosition = Vector3.Zero;

            m_fSelfExplodeTimeTick = 0;
            m_fExplosionTimeTick = 0;

            // Owner must be a Player or the cast throws. For example, an owner at (0,0,0) aiming
            // along (1,0,0) puts the mine at (80,100,0), and that point is kept for
            // MaxRangeTravled.
            Transform.Position = m_vStartPosition = m_xOwner.Transform.Position + ((Player)m_xOwner).Aim.Transform.ForwardVector * 80 + new Vector3(0, 100, 0);

            Move.Velocity = ((Player)m_xOwner).Aim.Transform.ForwardVector;

            AddComponent(new ColliderComponent(this, new Vector3(100, 100, 100)));
            m_xCollider.iCollisionWeight = 30;


            // Static flag and camera target hand the view to this mine until the explosion phase
            // clears the flag.
            RemoteMine.s_bRemoteCam = true;
            CameraHandler.xRemote = this;
        }

       

     

        public override void HandleCollision(Entity p_xEntity)
        {
            // Hits on entities sharing the thrower's BaseParent are ignored, so the mine doesn't
            // land on its owner's side.
            if (p_xEntity.BaseParent == BaseParent)
                return;

            // Physics is added on the first hit only, so repeated collisions don't stack
            // components.
            if (m_xPhysics == null)
                AddComponent(new PhysicsComponent(this));

            m_xMove.bRotateToActive = false;
            m_bPlantedOnGround = true;

				// fVelY2 starts at 2 and loses 0.03334 per update, so after about 15 Bounce1
				// updates it is below 1.5 and the next hit switches to the second bounce.
				if (m_bBounce1 && fVelY2 < 1.5f)
				{
					m_bBounce1 = false;
					m_bBounce2 = true;
				}
				// fVelY3 loses 0.05001 per update, so after about 10 Bounce2 updates the next hit
				// stops all motion and disables physics.
				if (m_bBounce2 && fVelY3 < 1.5f)
				{
					m_bBounce2 = false;
					m_xMove.Speed = 0;
					m_xMove.Velocity = Vector3.Zero;
					m_xMove.AddVelocity = Vector3.Zero;
					m_xPhysics.bEnabled = false;
				}
        }

        public void Explode()
        {
            if (m_xMove != null)
                m_xMove.bEnabled = false;
            // The collider becomes a trigger resized to the mine's blast box, so it marks the
            // blast area rather than blocking.
            m_xCollider.bTrigger = true;


            m_xCollider.SetCollboxScale(m_xRemoteMine.xRemoteMineData.vCollbox);

            Entity _nadeXplosionSprite = new Entity();
            _nadeXplosionSprite.fTimeToLive = 2.7f;
            _nadeXplosionSprite.AddComponent(new TransformComponent(_nadeXplosionSprite, Transform.Position));

            // Levels 0 to 2 use GrenadeExplosion, and any other level, negative ones included,
            // uses GrenadeExplosion2.
            if (m_xRemoteMine.iLevel == 0)
                _nadeXplosionSprite.AddComponentAfterUpdate(new ParticleComponent(_nadeXplosionSprite, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.GrenadeExplosion));
            else if (m_xRemoteMine.iLevel == 1)
                _nadeXplosionSprite.AddComponentAfterUpdate(new ParticleComponent(_nadeXplosionSprite, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.GrenadeExplosion));
            else if (m_xRemoteMine.iLevel == 2)
                _nadeXplosionSprite.AddComponentAfterUpdate(new ParticleComponent(_nadeXplosionSprite, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.GrenadeExplosion));
            else if (m_xRemoteMine.iLevel == 3)
                _nadeXplosionSprite.AddComponentAfterUpdate(new ParticleComponent(_nadeXplosionSprite, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.GrenadeExplosion2));
            else if (m_xRemoteMine.iLevel == 4)
                _nadeXplosionSprite.AddComponentAfterUpdate(new ParticleComponent(_nadeXplosionSprite, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.GrenadeExplosion2));
            else
                _nadeXplosionSprite.AddComponentAfterUpdate(new ParticleComponent(_nadeXplosionSprite, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.GrenadeExplosion2));



            m_xOwner.Audio.PlayCue("FXSGrenade", false);
            // Hidden at once, while the mesh component itself is removed after this update.
            m_xMesh.m_bDrawThis = false;
            RemoveComponentAfterUpdate(m_xMesh);

            m_bExploding = true;
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);

            if (m_bPlantedOnGround && m_bBounce1)
            {
                fVelY2 -= 0.03334f; // Bounceness
                m_xMove.AddVelocityY(fVelY2);
            }
				if (m_bPlantedOnGround && m_bBounce2)
				{
					fVelY3 -= 0.05001f; // Bounceness
					m_xMove.AddVelocityY(fVelY3);
				}

				// While airborne, fVelY1 drops 0.06668 per update from 2, so it turns downward
				// after about 30 updates. Bounce1 is armed for the first landing.
				if (m_bThrown && !m_bPlantedOnGround)
				{
					fVelY1 -= 0.06668f; // Bounceness
					m_xMove.AddVelocityY(fVelY1);
					m_bBounce1 = true;
				}
				else if (m_bPlantedOnGround && !m_bExploding)
				{
					// The check comes before the increment, so a fSelfExplodeTime of 0 explodes on
					// the first planted update.
					if (m_fSelfExplodeTimeTick >= xRemoteMineData.fSelfExplodeTime)
						Explode();

					m_fSelfExplodeTimeTick += p_xState.DeltaTimeSeconds;
				}

				if (m_bExploding)
				{
					// Destroy is called once the tick exceeds fExplodeTime. The remote camera flag
					// is still cleared on every exploding update.
					if (m_fExplosionTimeTick > xRemoteMineData.fExplodeTime)
						Destroy();

					RemoteMine.s_bRemoteCam = false;

					m_fExplosionTimeTick += p_xState.DeltaTimeSeconds;
					
				}

        }

       
        /// <summary>
        /// Distance is horizontal only (X and Z), compared squared to avoid a square root. For
        /// example, a start at (0,100,0) and a position of (300,50,400) give 250000, which is over
        /// 160000 for a range of 400.
        /// </summary>
        public bool MaxRangeTravled()
        {
            //Get Vector between points
            Vector3 m_vDelta = m_vStartPosition - Transform.Position;

            //Calculate the length between
            float m_fSqrLength = m_vDelta.X * m_vDelta.X + m_vDelta.Z * m_vDelta.Z;

            //Check if it's larger then max length
            if (m_fSqrLength > xRemoteMineData.fRange * xRemoteMineData.fRange)
                return true;
            else
                return false;
        }

        public override void Release()
        {
            // The cue is released through the owner before the owner reference is nulled.
            m_xOwner.Audio.ReleaseCue("FXSGrenade");
            m_xOwner = null;
            m_xRemoteMine.m_xRemoteMineEntity = null;

            base.Release();
        }

    }
}
