/*
 * A missile fired by a Player spawns ahead of and above the owner's aim and flies toward a point
 * along the aim direction. It destroys itself on arrival or on a qualifying hit. While alive it is
 * set as the missile camera target, and Release clears the missile camera flag. On collision, an
 * active reflecting shield takes over ownership, a smaller missile does not stop a larger one, and
 * any other hit leaves a short-lived explosion particle entity.
 */
using Microsoft.Xna.Framework;

namespace LorroBex
{
    internal class MissileEntity : Entity
    {
        public Entity m_xOwner;

        public MissileData xMissileData;

        private Vector3 m_vOriginalPosition;

        private float m_fExplosionTimeToLive;
        public bool m_bReflected = false;

        public MissileEntity(Entity p_xOwner, MissileData p_xMissileData)
            : base()
        {

            fTimeToLive = 6;
            // The explosion lifetime grows with size: a scale X of 2 gives 2 * 0.05 + 0.14 = 0.24
            // seconds.
            m_fExplosionTimeToLive = (p_xMissileData.vScale.X * 0.05f) + 0.14f;
            BaseParent = p_xOwner.BaseParent;

            eType = EntityType.Missile;
            m_xOwner = p_xOwner;
            xMissileData = p_xMissileData;
            m_bIsActive = true;


            // The owner is cast to Player here and below, so constructing with any other Entity
            // throws. The spawn point is 130 units along the aim's forward vector from the owner.
            AddComponent(new TransformComponent(this, p_xOwner.Transform.Position + ((Player)m_xOwner).m_xAim.Transform.ForwardVector * 130));

            m_xTransform.Position += new Vector3(0, 30, 0);

            AddComponent(new ColliderComponent(this, new Vector3(30,30,30)));

            AddComponent(new MoveComponent(this, p_xMissileData.fMoveSpeed));

            Transform.Scale = p_xMissileData.vScale;


            // The weight is only set when AddComponent has filled m_xCollider.
            if (m_xCollider != null)
                m_xCollider.iCollisionWeight = 20;

			// The trail colour follows the owner's player index, and each of the four indices
			// picks its own particle.
			if (((Player)m_xOwner).m_ePlayerIndex == PlayerIndex.One )
			{
				AddComponent(new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.BMissile3));
			}
			else if (((Player)m_xOwner).m_ePlayerIndex == PlayerIndex.Two)
			{
				AddComponent(new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.RMissile3));
			}
			else if (((Player)m_xOwner).m_ePlayerIndex == PlayerIndex.Three)
			{
				AddComponent(new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.GMissile3));
			}
			else if (((Player)m_xOwner).m_ePlayerIndex == PlayerIndex.Four)
			{
				AddComponent(new ParticleComponent(this, ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.YMissile3));
			}

			m_vOriginalPosition = m_xTransform.Position;

            //// set target vector
            Vector3 target = m_xOwner.Transform.Position + ((Player)m_xOwner).Aim.Transform.ForwardVector * (200 + xMissileData.fRange);

            // The target is measured from the owner's position, not the spawn point: 200 plus
            // fRange along the aim direction, so a range of 300 aims 500 units out.
            m_xMove.MoveTo(target, true, true);

            // Makes this missile the camera's missile target. Release resets the flag when the
            // missile goes away.
            Missile.s_bMissilesMissileCam = true;
            CameraHandler.xMissile = this;
        }

        public override void HandleCollision(Entity p_xEntity)
        {
            // Anything sharing this missile's BaseParent is ignored, so the owner's own side never
            // triggers it.
            if (p_xEntity.BaseParent == BaseParent)
                return;

            if (p_xEntity.eType == EntityType.Shield)
            {
                ShieldEntity _shield = (ShieldEntity)p_xEntity;
                // An inactive shield is passed through as if absent.
                if (!_shield.m_bSActive)
                {
                    return;
                }

                // Reflection hands ownership to the shield's side and returns without exploding,
                // so later hits on that side are ignored by the check above.
                if (_shield.xShieldData.bReflect)
                {
                    m_xOwner = p_xEntity.BaseParent;
                    BaseParent = p_xEntity.BaseParent;
                    _shield.Reflect(this);
                    return;
                }
            }

            if (p_xEntity.eType == EntityType.Missile)
            {
                // A smaller missile leaves this one intact. An equal or larger missile falls
                // through to the explosion.
                if (((MissileEntity)p_xEntity).xMissileData.vScale.X < xMissileData.vScale.X)
                { return; }
            }

            // The explosion is a bare Entity placed at the impact position that lives for
            // m_fExplosionTimeToLive.
            Entity _missileXplosion = new Entity();
            _missileXplosion.fTimeToLive = m_fExplosionTimeToLive;
            _missileXplosion.AddComponent(new TransformComponent(_missileXplosion, Transform.Position));
            _missileXplosion.AddComponent(new ParticleComponent(_missileXplosion, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.MissileXplosion));


            Destroy();

        }

        public override void Update(Xen.UpdateState p_xState)
        {
            // Reaching the MoveTo target ends the missile without spawning an explosion.
            if (m_xMove.bMoveToOnMoveToDone)
            {
                Destroy();
            }

            base.Update(p_xState);
        }

        public override void Release()
        {
            m_xOwner = null;
            Missile.s_bMissilesMissileCam = false;
            base.Release();
        }
    }
}
