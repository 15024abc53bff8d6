/*
 * Spawns a short-lived melee hit volume, a trigger box 160 units ahead of the owner's aim
 * direction. A trigger collider reports hits through HandleCollision: the owner and players are
 * ignored, and a static collider box makes it spawn an explosion particle entity and destroy
 * itself. Update destroys it once its 0.5 s lifetime has passed, so it lasts only a brief instant.
 */
using Xen;
using Xen.Ex.Graphics;
using Xen.Graphics;
using Xen.Camera;
using Xen.Ex.Graphics.Content;

namespace LorroBex
{
    class MeleeEntity: Entity
    {

        #region Variables
        private MeleeData m_xMeleeData;
        public Entity m_xOwner;

        private float m_fLifeTime;
        private float m_fLifeTimeTick;
        #endregion

        #region Constructors
        public MeleeEntity(Entity p_xEntity, MeleeData p_xMeleeData)
        {
            m_xOwner = p_xEntity;
            BaseParent = m_xOwner.BaseParent;
            m_xMeleeData = p_xMeleeData;
            eType = EntityType.Melee;
            m_bIsActive = true;
            AddComponent(new TransformComponent(this, m_xOwner.Transform.Position));
            // Box size 90 x 60 x 110; marked as a trigger so it reports overlaps through
            // HandleCollision.
            AddComponent(new ColliderComponent(this, new Microsoft.Xna.Framework.Vector3(90, 60, 110)));
            ((ColliderComponent)GetComponent(ComponentType.Collider)).bTrigger = true;

            // The owner is cast to Player to reach its aim transform, so only a Player owner works
            // here. For example, an owner at (0,0,0) aiming along +X puts the box at (160,0,0).
            Transform.Position = m_xOwner.Transform.Position + ((Player)m_xOwner).Aim.Transform.ForwardVector * 160;

            m_fLifeTime = 0.5f;
            m_fLifeTimeTick = 0f;

          
        }
        #endregion

        #region Collider
        public override void HandleCollision(Entity p_xEntity)
        {
            // The box starts on top of its owner's reach, so the owner's own collider must be
            // skipped.
            if (p_xEntity == m_xOwner)
            {
                return;
            }
            switch (p_xEntity.eType)
            {
                case EntityType.Player:
                    break;

                case EntityType.StaticColliderBox:
                    Entity xEx;
                    // A throwaway entity that exists only to show the impact particles and expires
                    // after 0.14 s.
                    xEx = new Entity();
                    xEx.fTimeToLive = 0.14f;
                    xEx.AddComponent(new TransformComponent(xEx, Transform.Position));
                    xEx.AddComponent(new ParticleComponent(xEx, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.MissileXplosion));
                    Destroy();
                    break;

            }
        }
        #endregion

        #region Update
        public override void Update(UpdateState p_xState)
        {
            base.Update(p_xState);

            // The elapsed time is added after this check, so destruction happens on the first
            // update after the tick passes 0.5 s, not on the exact frame it crosses.
            if (m_fLifeTimeTick > m_fLifeTime)
            {
                Destroy();
                m_fLifeTimeTick = 0f;
            }
            m_fLifeTimeTick += p_xState.DeltaTimeSeconds;
        }
        #endregion

        #region Destructors
        public override void Release()
        {
            m_xOwner = null;
            base.Release();
        }
        #endregion

        #region Properties
        public MeleeData MeleeData
        {
            get { return m_xMeleeData; }
            set { m_xMeleeData = value; }
        }

        #endregion
    }
}
