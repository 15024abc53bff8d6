/*
 * A player's charged ultimate. It appears tiny at the owner's position, grows through Grow calls
 * up to the data's maximum scale, and on Explode spawns particle effects, a vibration on all
 * controllers and three UltimateCollision damage zones of increasing size. While exploding it
 * stays on the owner, scales up and spins every update. After the explode time it deactivates the
 * owner's ultimate and destroys itself and its three zones. The explode branch of Update destroys
 * those zones, so it relies on Explode having created them.
 */
using Microsoft.Xna.Framework;
using Xen.Input.State;
using Xen.Ex.Graphics;

namespace LorroBex
{
    public class UltimateEntity : Entity
    {
        private Player m_xOwner;
        private UltimateData m_xUltimateData;
        private const float fScaleValue = 0.3f;

        public bool m_bExploding;
        /// <summary>
        /// Seconds the explosion lasts (0.5), and seconds elapsed since Explode.
        /// </summary>
        float m_fExplodeTime;
        float m_fExplodeTimeTick;

        UltimateCollision m_xUlt1;
        UltimateCollision m_xUlt2;
        UltimateCollision m_xUlt3;

        public UltimateEntity(Player p_xOwner, UltimateData p_xUltimateData)
        {
            BaseParent = p_xOwner.BaseParent;
            m_xOwner = p_xOwner;
            eType = EntityType.Ultimate;
            m_xStringID = "Ultimate";
            m_xUltimateData = p_xUltimateData;

            //Components
            AddComponent(new MeshComponent(this, "Models\\Shockbomb\\ulti_alpha_naga"));
            AddComponent(new TransformComponent(this, m_xOwner.Transform.Position));
            // Starts at 0.01 on each axis; Grow adds to it from there.
            m_xTransform.Scale = new Vector3(0.01f, 0.01f, 0.01f);
            this.Transform.SetRotationX(270f);

            m_fExplodeTime = 0.5f;
            m_fExplodeTimeTick = 0f;

            bDrawAdditive = true;
        }

        public override void HandleCollision(Entity p_xEntity)
        {
            // Neither path hands the collision on to the base handler; the collision zones deal
            // the damage.
            if (p_xEntity.BaseParent == BaseParent)
                return;
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);

            #region Explode
            if (m_bExploding)
            {
                // Each exploding frame adds 0.3 to the scale and 15 degrees to the Y rotation, and
                // the collider box is rescaled to match.
                m_xTransform.Position = m_xOwner.Transform.Position;
                m_xTransform.Scale += new Vector3(fScaleValue, fScaleValue, fScaleValue);

                m_xTransform.SetRotationY(m_xTransform.Rotation.Y + 15f);

                Collider.SetCollboxScale(m_xTransform.Scale);

                // The tick is added after this check, so the check sees the total from earlier
                // frames. At 60 updates per second, the 0.5 limit is reached on about the 31st
                // exploding frame.
                if (m_fExplodeTimeTick >= m_fExplodeTime)
                {
                    // The owner's ultimate is deactivated before this entity and its zones are
                    // destroyed. The zone fields are nulled so Release skips them.
                    m_xOwner.PlayerAbilityComponent.Ultimate.DeActivate();
                    this.Destroy();

                    //Release
                    m_xUlt1.Destroy();
                    m_xUlt2.Destroy();
                    m_xUlt3.Destroy();
                    m_xUlt1 = null;
                    m_xUlt2 = null;
                    m_xUlt3 = null;
                }
                m_fExplodeTimeTick += p_xState.DeltaTimeSeconds;
            }
            #endregion
        }

        public void Grow()
        {
            // Grows while scale X is not above fMaxScale, so the last step can overshoot. With
            // fMaxScale 1 and fChargeRate 0.4, X goes 0.01, 0.41, 0.81, 1.21 and then stops.
            if(!(m_xTransform.Scale.X > m_xUltimateData.fMaxScale))
                m_xTransform.Scale += new Vector3(m_xUltimateData.fChargeRate, m_xUltimateData.fChargeRate, m_xUltimateData.fChargeRate);
        }

        public void Explode()
        {
            // A second call while already exploding does nothing.
            if (m_bExploding)
                return;

            m_xOwner.PlayerAbilityComponent.Ultimate.ExplodeSound();

            //Explosion Particles
            Entity xExplosionParticles = new Entity();
            // Two separate particle entities, with time to live 2.7 and 0.45.
            xExplosionParticles.fTimeToLive = 2.7f;
            xExplosionParticles.AddComponent(new TransformComponent(xExplosionParticles, Transform.Position));
            xExplosionParticles.AddComponent(new ParticleComponent(xExplosionParticles, ParticleComponent.ParticleType.BillBoardParticles3D,
             ParticleComponent.ParticleName.Disturbance));
            xExplosionParticles.AddComponent(new ParticleComponent(xExplosionParticles, ParticleComponent.ParticleType.BillBoardParticles3D,
             ParticleComponent.ParticleName.Ulti));

            Entity xExplosionBurst = new Entity();
            xExplosionBurst.fTimeToLive = 0.45f;
            xExplosionBurst.AddComponent(new TransformComponent(xExplosionBurst, Transform.Position));
            xExplosionBurst.AddComponent(new ParticleComponent(xExplosionBurst, ParticleComponent.ParticleType.VelocityBillBoardParticles3D,
             ParticleComponent.ParticleName.Ulti3));

            AddComponent(new ColliderComponent(this));
            // All three zones start at this entity's position with the owner's current Lannefen,
            // sized 350, 600 and 900. The middle and outer zones get index 1 and 2, and their
            // data's knockback distance is divided by 6 and 3. Each zone divides its damage by 3,
            // so a player hit by all three takes the full scaled damage.
            m_xUlt1 = new UltimateCollision(this, m_xTransform.Position, Vector3.One * 350.0f, m_xUltimateData, m_xOwner.Lannefen);
            m_xUlt2 = new UltimateCollision(this, m_xTransform.Position, Vector3.One * 600.0f, m_xUltimateData, m_xOwner.Lannefen);
            m_xUlt2.iCollIdx = 1;
            m_xUlt2.m_xData.fKnockbackDistance /= 6;
            m_xUlt3 = new UltimateCollision(this, m_xTransform.Position, Vector3.One * 900.0f, m_xUltimateData, m_xOwner.Lannefen);
            m_xUlt3.iCollIdx = 2;
            m_xUlt3.m_xData.fKnockbackDistance /= 3;
            Vibration.VibrationOnAll(1f, 1f, 0f, 0f, 0.7f, true);

            m_xCollider.bTrigger = true;

            m_bExploding = true;

            // Resets the time that Update compares against m_fExplodeTime.
            m_fExplodeTimeTick = 0f;

            fTimeToLive = 6.0f;
        }

        public override void Release()
        {   
            // Zones still held, for example when the entity is released before its explosion ends,
            // are released here.
            m_xOwner = null;            

            if (m_xUlt1 != null) 
                m_xUlt1.Release();

            if (m_xUlt2 != null) 
                m_xUlt2.Release();

            if (m_xUlt3 != null) 
                m_xUlt3.Release();

            m_xUlt1 = null;
            m_xUlt2 = null;
            m_xUlt3 = null;

            base.Release();
        }

        public UltimateData UltimateData
        {
            get { return m_xUltimateData; }
        }
    }
}
