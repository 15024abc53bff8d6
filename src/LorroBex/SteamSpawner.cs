/*
 * Emits a delayed one-off burst of steam at a chosen point. StartSpawnProcess stores the position
 * and adds a timer whose callback, SpawnSteam, creates a short-lived particle entity and a steam
 * cloud there. The spawner also precomputes eight direction vectors 45 degrees apart, each scaled
 * by the center offset.
 */
using Microsoft.Xna.Framework;

namespace LorroBex
{
    class SteamSpawner : Entity
    {
        private const int SPAWN_INFO_AMOUNT = 8;
        private const float ANGLE_INTERVAL = 45.0f;

        private float m_fCenterOffset;

        private Vector3[] m_avSpawnOffset;
        private Vector3[] m_avSteamForwardVector;

        private const int m_iSteamMaxSpawnAmount = 3;

        private Vector3 m_vCurrentSpawnPosition;

        public SteamSpawner(float p_fCenterOffset)
        {
            m_bIsActive = true;
            m_fCenterOffset = p_fCenterOffset;
            InitSpawnPositions();
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);
        }

        public void InitSpawnPositions()
        {
            m_avSpawnOffset = new Vector3[SPAWN_INFO_AMOUNT];
            m_avSteamForwardVector = new Vector3[SPAWN_INFO_AMOUNT];

            for (int i = 0; i < SPAWN_INFO_AMOUNT; i++)
            {
                // GetForwardVector maps angle a to (sin a, 0, cos a): i = 0 gives (0, 0, 1), i = 2
                // gives (1, 0, 0), and i = 4 gives about (0, 0, -1).
                m_avSteamForwardVector[i] = cMath.GetForwardVector(MathHelper.ToRadians(ANGLE_INTERVAL * i));
                m_avSpawnOffset[i] = m_avSteamForwardVector[i] * m_fCenterOffset;
            }
        }

        public void StartSpawnProcess(Vector3 p_vPosition, float p_fTime)
        {
            // Each call overwrites the stored position and adds another timer, so a pending spawn
            // uses the latest position.
            m_vCurrentSpawnPosition = p_vPosition;
            AddComponent(new TimerComponent(this, new TimerComponent.CallbackFunc(SpawnSteam), p_fTime));
        }

        public void SpawnSteam()
        {
            Entity xSteamParticles = new Entity();
            // The particles sit 270 below the spawn point. The cloud, sized (650, 50, 650), sits
            // 350 below and 75 back on X. Both last 3.7.
            xSteamParticles.fTimeToLive = 3.7f;
            xSteamParticles.AddComponent(new TransformComponent(xSteamParticles, 
                new Vector3(m_vCurrentSpawnPosition.X, m_vCurrentSpawnPosition.Y - 270f, m_vCurrentSpawnPosition.Z)));
            xSteamParticles.AddComponent(new ParticleComponent(xSteamParticles, ParticleComponent.ParticleType.BillBoardParticles3D,
                 ParticleComponent.ParticleName.StomperSteam));

            new SteamCloud(m_vCurrentSpawnPosition - new Vector3(75, 350, 0), new Vector3(650, 50, 650), 3.7f);
        }
    }
}
