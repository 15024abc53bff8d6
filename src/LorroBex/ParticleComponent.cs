/*
 * Attaches a particle effect to an entity and keeps its emitter placed and shown to match the
 * entity's state. Init fills a static table of content paths indexed by ParticleName. A
 * constructor creates a particle system and a CullableParticleWrapper holding its drawer, then
 * registers with a content register so LoadContent can load the system data from that path. Each
 * Update picks a branch by effect name that sets the emit position, and for some names also the
 * colour, size, velocity and the wrapper's DrawThis flag. Any hidden effect finally has its
 * emitter moved to a fixed far point.
 */
using System;
using Xen.Ex.Graphics.Content;
using Xen;
using Xen.Graphics;
using Xen.Ex.Graphics;
using Xen.Ex.Graphics.Display;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
namespace LorroBex
{
    public class ParticleComponent : Component, IContentOwner
    {
        /// <summary>
        /// Only the two 3D billboard kinds are handled by the constructors. Size marks the count
        /// and is used as an array length.
        /// </summary>
        public enum ParticleType
        {
            BillBoardParticles2DElement,
            BillBoardParticles3D,
            ParticleDrawer2DElement,
            ParticleDrawer3D,
            VelocityBillBoardParticles3D,
            VelocityLineParticles2DElement,
            Size
        }

        /// <summary>
        /// Order matters here: each value indexes m_asParticleName. A new name must get its path at
        /// the same position in Init, before Size.
        /// </summary>
        public enum ParticleName
        {
            RedPlayerSpawn, BluePlayerSpawn, YellowPlayerSpawn, GreenPlayerSpawn, BMissile3, GMissile3, 
            RMissile3, YMissile3, MissileCharge, MissileXplosion, Mist, Dash, Ulti, Ulti2, Ulti3,
            Steam1, Jetpack, Jetpack2, Death, Disturbance, Lannefen, WarningLight, Stomper, StomperSteam, SteamMachineSteam, SteamMachineSteam2, GrenadeTrail, GrenadeExplosion,
            GrenadeExplosion2, NadeWarningLight, triboxsteam, triboxsteam2, triboxsteam3, FaceLift, Fog, Size
        }
        private static string[] m_asParticleName = new string[Convert.ToInt32(ParticleType.Size)];
        private static string[] m_asParticleType = new string[Convert.ToInt32(ParticleName.Size)];
        /// <summary>
        /// Missile fade alpha. It starts at zero unless set elsewhere, so the first missile update
        /// clamps it up to 0.3.
        /// </summary>
        public float m_fAlpha;
        private float m_fSize;

        private Xen.Ex.Graphics.ParticleSystem s_xParticleSystem;
        private string resourceName;
        
        public ParticleComponent(Entity xEntity, ParticleType p_particleType, ParticleName p_ParticleName)
        {
            // The count rises on each construction and falls in Release only while a parent is
            // still set.
            ++numofParticleEffects;
            m_fSize = 1.0f;
            // Missiles whose scale X is exactly 3 start at double emit size. The fade in Update
            // then shrinks the size from 2.0 instead of 1.0.
            if (xEntity.eType == EntityType.Missile && ((MissileEntity)xEntity).xMissileData.vScale.X == 3.0f)
            {
                m_fSize = 2.0f;
            }
            
            m_xParticleEffect = null;
            m_eParticleName = p_ParticleName;
            m_xType = ComponentType.ParticleEmitter;
            m_xParent = xEntity;
            // Each component owns its own particle system, driven by the shared update manager.
            s_xParticleSystem = new Xen.Ex.Graphics.ParticleSystem(cGame.s_xUpdateMgr);
            s_xParticleSystem.PauseUpdatingWhileCulled = true;
            if (p_particleType == ParticleType.VelocityBillBoardParticles3D)
            {
                Xen.Ex.Graphics.Display.ParticleDrawer3D particleDrawer;
                particleDrawer = new VelocityBillboardParticles3D(s_xParticleSystem, true);
                m_xParticleEffect = new CullableParticleWrapper(xEntity, particleDrawer, Vector3.Zero, new Vector3(0f, 2.0f, 0f), 4f, m_eParticleName);
                // This lookup needs Init to have run first, since Init sizes the table to
                // ParticleName.Size and fills it.
                resourceName = m_asParticleName[System.Convert.ToInt32(p_ParticleName)];
            }
            else if (p_particleType == ParticleType.BillBoardParticles3D)
            {
                Xen.Ex.Graphics.Display.ParticleDrawer3D particleDrawer;
                particleDrawer = new BillboardParticles3D(s_xParticleSystem);
                m_xParticleEffect = new CullableParticleWrapper(xEntity, particleDrawer, Vector3.Zero, new Vector3(0f, 2.0f, 0f), 4f, m_eParticleName);
                resourceName = m_asParticleName[System.Convert.ToInt32(p_ParticleName)];
            }
            // For any type other than the two handled above, no wrapper is made and resourceName
            // stays null. This constructor registers with the global content register; the second
            // one uses s_xContentRegister instead.
            cGame.s_xGlobalContentRegister.Add(this);
        }
        /// <summary>
        /// Same setup as the first constructor but without the missile size rule. It stores
        /// Position and Direction in static fields that every instance shares.
        /// </summary>
        public ParticleComponent(Entity xEntity, ParticleType p_particleType, ParticleName p_ParticleName, Vector3 Position, Vector3 Direction)
        {
            ++numofParticleEffects;
            m_vEmitPosition = Position;
            m_vEmitDirection = Direction;
            m_xParticleEffect = null;
            m_eParticleName = p_ParticleName;
            m_xType = ComponentType.ParticleEmitter;
            m_xParent = xEntity;
           
            s_xParticleSystem = new Xen.Ex.Graphics.ParticleSystem(cGame.s_xUpdateMgr);
            s_xParticleSystem.PauseUpdatingWhileCulled = true;

            if (p_particleType == ParticleType.VelocityBillBoardParticles3D)
            {
                Xen.Ex.Graphics.Display.ParticleDrawer3D particleDrawer;
                particleDrawer = new VelocityBillboardParticles3D(s_xParticleSystem, true);
                m_xParticleEffect = new CullableParticleWrapper(xEntity, particleDrawer, Vector3.Zero, new Vector3(0f, 2.0f, 0f), 4f, m_eParticleName);
                resourceName = m_asParticleName[System.Convert.ToInt32(p_ParticleName)];              
            }
            else if (p_particleType == ParticleType.BillBoardParticles3D)
            {
                Xen.Ex.Graphics.Display.ParticleDrawer3D particleDrawer;
                particleDrawer = new BillboardParticles3D(s_xParticleSystem);
                m_xParticleEffect = new CullableParticleWrapper(xEntity, particleDrawer, Vector3.Zero, new Vector3(0f, 2.0f, 0f), 4f, m_eParticleName);
                resourceName = m_asParticleName[System.Convert.ToInt32(p_ParticleName)];
             }

            cGame.s_xContentRegister.Add(this);
        }

        /// <summary>
        /// Static scratch values shared by all instances. Each Update branch fills defaultPos and
        /// related fields and copies them into its own system straight away.
        /// </summary>
        static Vector3 m_vEmitPosition;
        static Vector3 m_vEmitDirection;
        static Vector3 defaultPos = new Vector3();
        static Vector3 defaultPvel = new Vector3();
        static Vector4 defaultVCol = new Vector4();
        static Vector3 vVelocity = new Vector3();
        static float defaultfSize = new float();
        static Vector3 vParticleHell;
        ParticleName m_eParticleName;
        public static void Init()
        {
            m_vEmitPosition = new Vector3();
            m_vEmitDirection = new Vector3();
            defaultPos = new Vector3();
            defaultPvel = new Vector3();
            defaultVCol = new Vector4();
            vVelocity = new Vector3();
            // Emitters are moved to this point whenever an effect is hidden. Before Init runs, it
            // is the zero vector.
            vParticleHell = new Vector3(26000.0f, 26000.0f, 26000.0f);


            // Names of the ParticleType values, in declaration order.
            m_asParticleType = new string[Convert.ToInt32(ParticleType.Size)];
            m_asParticleType[0] = "BillBoardParticles2DElement";
            m_asParticleType[1] = "BillBoardParticles3D";
            m_asParticleType[2] = "ParticleDrawer2DElement";
            m_asParticleType[3] = "ParticleDrawer3D";
            m_asParticleType[4] = "VelocityBillBoardParticles3D";
            m_asParticleType[5] = "VelocityLineParticles2DElement";


            // One path per ParticleName, in enum order, 35 entries in all. Jetpack2 shares the
            // Jetpack path, and the three triboxsteam names share one path, differing only in how
            // Update aims them.
            m_asParticleName = new string[Convert.ToInt32(ParticleName.Size)];
            int cnt = 0;
            m_asParticleName[cnt++] = "Particles/Spawn/RedPlayerSpawn";
            m_asParticleName[cnt++] = "Particles/Spawn/BluePlayerSpawn";
            m_asParticleName[cnt++] = "Particles/Spawn/YellowPlayerSpawn";
            m_asParticleName[cnt++] = "Particles/Spawn/GreenPlayerSpawn";
            m_asParticleName[cnt++] = "Particles/Missiles/BMissile3";
            m_asParticleName[cnt++] = "Particles/Missiles/GMissile3";
            m_asParticleName[cnt++] = "Particles/Missiles/RMissile3";
            m_asParticleName[cnt++] = "Particles/Missiles/YMissile3";
            m_asParticleName[cnt++] = "Particles/MissileCharge";
            m_asParticleName[cnt++] = "Particles/MissileXplosion";
            m_asParticleName[cnt++] = "Particles/Mist";
            m_asParticleName[cnt++] = "Particles/Dash";
            m_asParticleName[cnt++] = "Particles/Ulti";
            m_asParticleName[cnt++] = "Particles/Ulti2";
            m_asParticleName[cnt++] = "Particles/Ulti3";
            m_asParticleName[cnt++] = "Particles/Steam1";
            m_asParticleName[cnt++] = "Particles/Jetpack";
            m_asParticleName[cnt++] = "Particles/Jetpack";
            m_asParticleName[cnt++] = "Particles/Death";
            m_asParticleName[cnt++] = "Particles/disturbance";
            m_asParticleName[cnt++] = "Particles/Lannefen";
            m_asParticleName[cnt++] = "Particles/WarningLight";
            m_asParticleName[cnt++] = "Particles/Stomper";
            m_asParticleName[cnt++] = "Particles/StomperSteam";            
            m_asParticleName[cnt++] = "Particles/SteamMachineSteam";
            m_asParticleName[cnt++] = "Particles/SteamMachineSteam2";
            m_asParticleName[cnt++] = "Particles/GrenadeTrail";
            m_asParticleName[cnt++] = "Particles/GrenadeExplosion";
            m_asParticleName[cnt++] = "Particles/GrenadeExplosion2";
            m_asParticleName[cnt++] = "Particles/NadeWarningLight";
            m_asParticleName[cnt++] = "Particles/triboxsteam";
            m_asParticleName[cnt++] = "Particles/triboxsteam";
            m_asParticleName[cnt++] = "Particles/triboxsteam";
            m_asParticleName[cnt++] = "Particles/FaceLift";
            m_asParticleName[cnt++] = "Particles/Fog";
        }
        /// <summary>
        /// Loads the system data from the path chosen at construction and starts emission at the
        /// parent's current position. Skipped once Release has nulled the system.
        /// </summary>
        public void LoadContent(ContentState state)
        {
            if (s_xParticleSystem != null){
                s_xParticleSystem.ParticleSystemData = state.Load<ParticleSystemData>(resourceName);
                s_xParticleSystem.DefaultParticleEmitPosition = m_xParent.Transform.Position;
            }
        }

        /// <summary>
        /// Writes through the shared defaultPos. The next Update overwrites this position for every
        /// name except StomperSteam, which keeps the set position until its hide step.
        /// </summary>
        public void setPosition(Vector3 p_pos){
            defaultPos = p_pos;
            s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
        }
        public void UnloadContent(ContentRegister content, DrawState state)
        {
        }
        public override void Update(Entity xEntity, UpdateState p_xState)
        {
            // Returns early once Release has disposed the system.
            if (s_xParticleSystem == null){
                return;
            }
            // Missile trails lose 0.005 alpha and size per update, each floored at 0.3. A size
            // starting at 1.0 reaches the floor after 140 updates; one starting at 2.0 reaches it
            // after 340.
            if (m_eParticleName == ParticleName.BMissile3 || m_eParticleName == ParticleName.GMissile3 || m_eParticleName == ParticleName.RMissile3 || m_eParticleName == ParticleName.YMissile3){
                m_fAlpha -= 0.005f;
                if (m_fAlpha < 0.3f){
                    m_fAlpha = 0.3f;
                }

                m_fSize -= 0.005f;
                if (m_fSize < 0.3f){
                    m_fSize = 0.3f;
                }
                
                // The colour is read back first so only its alpha changes.
                defaultVCol = s_xParticleSystem.DefaultParticleEmitColour;
                defaultVCol.W = m_fAlpha;
                s_xParticleSystem.DefaultParticleEmitColour = defaultVCol;
                defaultfSize = m_fSize;
                s_xParticleSystem.DefaultParticleEmitSize = defaultfSize;
                
                defaultPos = xEntity.Transform.Position;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            //IMPORTANT TO UPDATE POSITION
            else if (m_eParticleName == ParticleName.BluePlayerSpawn || m_eParticleName == ParticleName.RedPlayerSpawn || m_eParticleName == ParticleName.GreenPlayerSpawn || m_eParticleName == ParticleName.YellowPlayerSpawn)
            {
                // Spawn effects show only while the owning player is dead, and they emit at the
                // player's start position, not the current one.
                m_xParticleEffect.DrawThis = ((Player)m_xParent).m_bIsDead;
                defaultPos = ((Player)m_xParent).m_vStartPos;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            else if (m_eParticleName == ParticleName.Dash){
                m_xParticleEffect.DrawThis = ((Player)m_xParent).PlayerAbilityComponent.Dash.IsActive;
                defaultPos = m_xParent.Transform.Position;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            else if (m_eParticleName == ParticleName.MissileCharge){
                m_xParticleEffect.DrawThis = ((Player)m_xParent).PlayerAbilityComponent.Missile.m_bUCharge;
                // Charge velocity grows with charge time. A tick of 3.0 gives (3.0 - 2.0) * 0.5 =
                // 0.5 per axis. From 4.5 on it jumps to a flat 2.5 per axis, where the formula
                // alone would give 1.25 at 4.5.
                if (((Player)m_xParent).PlayerAbilityComponent.Missile.m_fChargeTimeTick >= 4.5f)
                {
                    defaultPvel = Vector3.One * 2.5f;
                }
                else
                {
                    defaultPvel.X = (((Player)m_xParent).PlayerAbilityComponent.Missile.m_fChargeTimeTick - 2.0f) * 0.5f;
                    defaultPvel.Y = (((Player)m_xParent).PlayerAbilityComponent.Missile.m_fChargeTimeTick - 2.0f) * 0.5f;
                    defaultPvel.Z = (((Player)m_xParent).PlayerAbilityComponent.Missile.m_fChargeTimeTick - 2.0f) * 0.5f;
                }
                s_xParticleSystem.DefaultParticleEmitVelocity = defaultPvel;
                
                // Takes the vector from the player to its aim, rotates it slightly about Y,
                // stretches it by 1.7 and adds 30 on Y. This places the charge out toward the aim
                // and above the player.
                defaultPos = m_xParent.Transform.Position + Vector3.Transform(((Player)m_xParent).Aim.Transform.Position - m_xParent.Transform.Position, Matrix.CreateRotationY(-0.09424778f)) * 1.7f;
                defaultPos.Y += 30.0f;

                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }

            else if (m_eParticleName == ParticleName.MissileXplosion || m_eParticleName == ParticleName.Ulti || m_eParticleName == ParticleName.Steam1)
            {
                defaultPos = m_xParent.Transform.Position;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            else if (m_eParticleName == ParticleName.Jetpack)
            {
                m_xParticleEffect.DrawThis = ((Player)m_xParent).PlayerAbilityComponent.Jetpack.m_bActivate;
                // Places the first jet off the player by the aim vector rotated about Y, scaled to
                // 0.48 of its length and lowered by 80. Its visibility follows the jetpack's
                // activation flag.
                defaultPos = m_xParent.Transform.Position + Vector3.Transform(((Player)m_xParent).Aim.Transform.Position - m_xParent.Transform.Position, Matrix.CreateRotationY(2.5415926f)) * 0.48f;
                defaultPos.Y -= 80.0f;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            else if (m_eParticleName == ParticleName.Jetpack2)
            {
                m_xParticleEffect.DrawThis = ((Player)m_xParent).PlayerAbilityComponent.Jetpack.m_bActivate;
                // The second jet turns the aim vector a full 180 degrees, so it points straight
                // away from the aim, at 0.4 of its length and with the same 80 drop.
                defaultPos = m_xParent.Transform.Position + Vector3.Transform(((Player)m_xParent).Aim.Transform.Position - m_xParent.Transform.Position, Matrix.CreateRotationY(MathHelper.ToRadians(180f))) * 0.4f;
                defaultPos.Y -= 80.0f;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            else if (m_eParticleName == ParticleName.Lannefen)
            {
                m_xParticleEffect.DrawThis = ((Player)m_xParent).PlayerAbilityComponent.Lannefen.IsActive;
                defaultPos = m_xParent.Transform.Position;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            else if (m_eParticleName == ParticleName.GrenadeTrail)
            {
                // The trail shows while the mine is not yet planted, and the warning light only
                // once it is planted. Either one is hidden whenever the mine mesh isn't drawn.
                m_xParticleEffect.DrawThis = !((RemoteMineEntity)m_xParent).m_bPlantedOnGround;
                if (!((RemoteMineEntity)m_xParent).Mesh.m_bDrawThis)
                    m_xParticleEffect.DrawThis = false;
                defaultPos = m_xParent.Transform.Position;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            else if (m_eParticleName == ParticleName.NadeWarningLight)
            {
                m_xParticleEffect.DrawThis = ((RemoteMineEntity)m_xParent).m_bPlantedOnGround;
                if (!((RemoteMineEntity)m_xParent).Mesh.m_bDrawThis)
                    m_xParticleEffect.DrawThis = false;
                defaultPos = m_xParent.Transform.Position;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            else if (m_eParticleName == ParticleName.SteamMachineSteam)
            {
                // Emits 200 units above the entity.
                defaultPos.X = xEntity.Transform.Position.X;
                defaultPos.Y = xEntity.Transform.Position.Y + 200f;
                defaultPos.Z = xEntity.Transform.Position.Z;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            else if (m_eParticleName == ParticleName.StomperSteam)
            {
                // Within 0.8 of the parent's lifetime, the steam is hidden. The position is only
                // read back and rewritten here, and the hide step below then moves it away.
                // Nothing in this branch sets DrawThis true again.
                if ((m_xParent.fTimeToLiveTick + 0.8) >= m_xParent.fTimeToLive)
                {
                    defaultPos = s_xParticleSystem.DefaultParticleEmitPosition;
                    m_xParticleEffect.DrawThis = false;
                    s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
                }
            }
            else if (m_eParticleName == ParticleName.triboxsteam)
            {
                // Emits along the forward vector of the base parent's Y rotation, converted from
                // degrees, starting 10 units out. The second and third jets add +120 and -120
                // degrees, spacing the three evenly around the parent. These branches leave
                // DrawThis untouched.
                s_xParticleSystem.DefaultParticleEmitVelocity = cMath.GetForwardVector(MathHelper.ToRadians(xEntity.BaseParent.Transform.Rotation.Y));
                s_xParticleSystem.DefaultParticleEmitPosition = (xEntity.Transform.Position + cMath.GetForwardVector(MathHelper.ToRadians(xEntity.BaseParent.Transform.Rotation.Y)) * 10f);

            }
            else if (m_eParticleName == ParticleName.triboxsteam2)
            {
                s_xParticleSystem.DefaultParticleEmitVelocity = cMath.GetForwardVector(MathHelper.ToRadians(xEntity.BaseParent.Transform.Rotation.Y + 120f));
                s_xParticleSystem.DefaultParticleEmitPosition = (xEntity.Transform.Position + cMath.GetForwardVector(MathHelper.ToRadians(xEntity.BaseParent.Transform.Rotation.Y + 120f)) * 10f);

            }
            else if (m_eParticleName == ParticleName.triboxsteam3)
            {
                s_xParticleSystem.DefaultParticleEmitVelocity = cMath.GetForwardVector(MathHelper.ToRadians(xEntity.BaseParent.Transform.Rotation.Y - 120f));
                s_xParticleSystem.DefaultParticleEmitPosition = (xEntity.Transform.Position + cMath.GetForwardVector(MathHelper.ToRadians(xEntity.BaseParent.Transform.Rotation.Y - 120f)) * 10f);
            }

                
            else{
                // Remaining names, such as Mist, Fog, Death and the grenade explosions, follow the
                // parent's position.
                defaultPos = m_xParent.Transform.Position;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
            // This runs after every branch, so a hidden effect emits at the far point set in Init
            // instead of wherever its branch placed it.
            if (!m_xParticleEffect.DrawThis)
            {
                defaultPos = vParticleHell;
                s_xParticleSystem.DefaultParticleEmitPosition = defaultPos;
            }
        }
        
        public override void Release()
        {
            // Disposes the system only if it is still live, then releases the wrapper, which
            // removes it from the draw target. Nulling both lets a repeat Release skip them.
            if (s_xParticleSystem != null && !s_xParticleSystem.IsDisposed)
            {
                s_xParticleSystem.Dispose();
                s_xParticleSystem = null;
            }
            if (m_xParticleEffect != null)
            {
                m_xParticleEffect.Release();
                m_xParticleEffect = null;
            }
            if (m_xParent != null)
                numofParticleEffects--;
            base.Release();
        }
        /// <summary>
        /// The wrapper whose DrawThis flag Update sets. It stays null for types the constructors
        /// don't handle.
        /// </summary>
        public CullableParticleWrapper m_xParticleEffect;
        public static int numofParticleEffects = 0;
    }

}
