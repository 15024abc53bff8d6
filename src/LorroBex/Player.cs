/*
 * Runs one player character: the constructor assembles its components, and Update drives it each
 * frame by clamping it to the arena, counting down death and respawn, setting silence from ground
 * contact, playing run audio, expiring the last attacker's credit, ending timed states, ageing the
 * collision grace list and picking an animation. Status effects are bit flags in m_xState; any
 * that should end on their own get an entry in m_axStateCallbackList, which
 * UpdStateRemoveConditions checks. HandleCollision switches on the other entity's type to apply
 * damage, knockback and stun, and records the attacking player in m_xPlayerLastHit. AddHealth
 * keeps health in the 0 to 100 range and, on a death, credits that attacker with the kill and
 * possibly first blood. Enabled, playerStart and ResetAllValues move the player between its
 * disabled, playing and reset conditions.
 */
using System;
using System.Collections.Generic;
using Xen;
using Xen.Ex.Graphics;
using Microsoft.Xna.Framework;
using Xen.Camera;
using Microsoft.Xna.Framework.Input;
using Xen.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace LorroBex
{
    /// <summary>
    /// Game-controlled character that owns its components, its state flags and its hit bookkeeping.
    /// </summary>
    public class Player : Entity
    {
        #region Player State

        //due to people want cool effects that's nothing to do with who I am for the project this was added into the players class
        //all funtionality of the ring is handled within the class
        public PlayerRing m_xPlayerRing;

        /// <summary>
        /// Each value is a single bit, so several states can be held at once: addState ORs them
        /// into m_xState, removeState masks them out and CheckState tests them.
        /// </summary>
        public enum PlayerState
        {
            NONE = 0,
            STUNNED = 1 << 0,
            IMMOBILIZED = 1 << 1,
            SILENCED = 1 << 2,
            KNOCKBACKED = 1 << 3,
            INVINCIBLE = 1 << 4,
            DASHED = 1 << 5,
        }

        /// <summary>
        /// Optional extra work that runs when a timed state ends, after the state bit has been
        /// cleared.
        /// </summary>
        public delegate void StateSpecificCallback();
        /// <summary>
        /// Takes the state to clear; addState always binds it to removeState.
        /// </summary>
        public delegate void StateCallback(PlayerState xState);
        public delegate void FirstBloodHandler();

        /// <summary>
        /// A single timed state: UpdStateRemoveConditions adds frame time to fRemoveTick and, once
        /// it passes fRemoveTimer, calls xStateCallback with xStateCallbackArg, then the specific
        /// callback, then drops the entry.
        /// </summary>
        public class StateCallbackData
        {
            public PlayerState xStateCallbackArg;
            public StateCallback xStateCallback;
            public StateSpecificCallback xStateSpecificCallback;

            /// <summary>
            /// Lifetime in seconds; -1 makes UpdStateRemoveConditions skip the entry, though
            /// addState never stores entries with -1.
            /// </summary>
            public float fRemoveTimer;
            public float fRemoveTick;

            public StateCallbackData()
            {
            }

	        /// <summary>
	        /// Works in place on list items because this is a class; AbilityEntCollided is a struct
	        /// and needs a copy written back instead.
	        /// </summary>
	        public void AddRemoveTick(float fValue)
	        {
		        this.fRemoveTick += fValue;
            }
        }

        /// <summary>
        /// An entity that HandleCollision ignores until fNoCollisionTimeTick reaches
        /// fNoCollisionTime; a time of -1 never expires. Because it is a struct,
        /// UpdateAbilityEntCollidedList reads a copy, advances it and stores it back.
        /// </summary>
        public struct AbilityEntCollided
        {
            public Entity xEntity;
            public float fNoCollisionTime;
            public float fNoCollisionTimeTick;

            /// <summary>
            /// Clears the entity reference held by this value.
            /// </summary>
            public void Release()
            {
                xEntity = null;
            }
        }

        //for now player is only setting setting health
        public float m_fHealth;


        #endregion

        #region Client Ref
        //these are public as I'll probably want to change the values but for now they are at the start

        public static int iAbilityStartPoints = 2;

        #endregion

        /// <summary>
        /// Model instance created by the constructor.
        /// </summary>
        public ModelInstance xModel;

        /// <summary>
        /// Multiplier in Knockback's health-based distance boost; see the worked example there.
        /// </summary>
        private const float m_fKnockbackFactor = 1.1f;
        /// <summary>
        /// Update returns at once while false; change it through the Enabled property, which also
        /// toggles drawing, GUI and respawn.
        /// </summary>
        private bool m_bEnabled;
        /// <summary>
        /// Base movement speed that ResetMoveSpeed restores after Knockback raises it to 33.
        /// </summary>
        private const float fMOVE_SPEED = 10f;
        /// <summary>
        /// Seconds after the last hit before m_xPlayerLastHit is forgotten and a death no longer
        /// credits anyone.
        /// </summary>
        private const float fLAST_HIT_TIME = 10f;


        public bool bPlaying; //player is playing the game so update him and show him
        public bool bKillingBlow;
        /// <summary>
        /// Stun duration copied from the dashing player's data; applied only when the dash
        /// knockback move finishes.
        /// </summary>
        private float m_fStunFromDashTime;
        private BonusText m_xBonusText;

        /// <summary>
        /// Current set of PlayerState bits.
        /// </summary>
        public PlayerState m_xState;
        /// <summary>
        /// Timed removals; addState keeps at most one entry per state by removing older entries for
        /// the same state.
        /// </summary>
        private List<StateCallbackData> m_axStateCallbackList;

        /// <summary>
        /// Run-sound interval: the FXSRun cue replays once m_fStartTick exceeds this many seconds
        /// of grounded movement.
        /// </summary>
        private float m_fDelay;
        private float m_fStartTick;

        /// <summary>
        /// Facing angle in radians computed by CalcRotation from stick input.
        /// </summary>
        private float m_fAimAngle;

        public PlayerData xPlayerData;

        //int that corresonds to this object in the player management array
        public PlayerIndex m_ePlayerIndex;

        /// <summary>
        /// Cached by the AddComponent override when the ability component is attached.
        /// </summary>
        private PlayerAbilityComponent m_xPlayerAbilityComponent;

        /// <summary>
        /// Entities currently in their no-collision grace period.
        /// </summary>
        private List<AbilityEntCollided> m_xAbilityEntCollided;

        public Aim m_xAim;

        /// <summary>
        /// Resource value exposed through the Lannefen property; zeroed while dead and on respawn.
        /// </summary>
        private float m_fLannefen;

        //has first blood already been given?
        public static bool s_xFirstBlood = false;

        /// <summary>
        /// True while dead; Update uses it to choose between tracking the death position and
        /// running UpdRespawn.
        /// </summary>
        public bool m_bIsDead;
        /// <summary>
        /// Seconds spent dead, reset when a respawn happens.
        /// </summary>
        private float m_fDeathTimer;
        /// <summary>
        /// One-shot guard so the death and spawn effects are created once per death; set back to
        /// true on respawn and on playerStart.
        /// </summary>
        private bool spawnDeathParticle = true;

        /// <summary>
        /// Copied from the position every alive frame, so the death effect appears where the player
        /// last stood before being moved away to 5000,5000.
        /// </summary>
        public Vector3 m_vDeathPos;
        public Vector3 m_vStartPos;

        /// <summary>
        /// Spawn effect built in spawnDeathParticleEffects and released in Release.
        /// </summary>
        private ParticleComponent m_xPlayerSpawnParticle;

        //keep record of last person that put player into low hp
        private Player m_xPlayerLastHit;
        /// <summary>
        /// Seconds since m_xPlayerLastHit was set; advances only while an attacker is recorded.
        /// </summary>
        private float m_fLastHitTimeTick;

        /// <summary>
        /// When true the attacker gains half the hit's damage as Lannefen; when false this player
        /// gains the full damage instead.
        /// </summary>
        private bool m_bGainAbzHurting = true; 

        /// <summary>
        /// Lannefen helper that HandleCollision calls AddLannefen on when resource is awarded.
        /// </summary>
        private Lannefen m_xLannefen;

        /// <summary>
        /// Raised on the killing player, not the victim, by AddHealth.
        /// </summary>
        public event FirstBloodHandler OnFirstBlood;

        /// <summary>
        /// Compared in HandleCollision to skip friendly hits.
        /// </summary>
        public eTeamType m_eTeam;

        /// <summary>
        /// Only Red and Blue count as teams; None and Free4All players never ignore each other's
        /// hits.
        /// </summary>
        public enum eTeamType
        {
            None = 0,
            Free4All,
            Red,
            Blue,
        };

        /// <summary>
        /// Returns m_bIsDead, so true means the player is currently dead.
        /// </summary>
        public bool GetAliveStatus()
        {
            return m_bIsDead;
        }

        /// <summary>
        /// Puts the player back in a pre-match condition: stats replaced, health full, abilities
        /// deactivated, all state flags and timers cleared, and left marked dead with no team.
        /// </summary>
        public void ResetAllValues()
        {
            m_bEnabled = false;
            bPlaying = false;
            bKillingBlow = false;
            m_fStunFromDashTime = 0f;
            // Static, so resetting any single player also re-arms first blood for every player.
            s_xFirstBlood = false;

            m_xState = PlayerState.NONE;
            // Pending timed states are fired before the list is cleared, so their specific
            // callbacks still run instead of being dropped.
            for (int i = m_axStateCallbackList.Count - 1; i >= 0; i--)
            {
                m_axStateCallbackList[i].xStateCallback.Invoke(m_axStateCallbackList[i].xStateCallbackArg);
                if (m_axStateCallbackList[i].xStateSpecificCallback != null)
                    m_axStateCallbackList[i].xStateSpecificCallback.Invoke();
            }
            // Clears all six bits, including states added with -1 that never had a timer entry.
            removeState(PlayerState.STUNNED);
            removeState(PlayerState.IMMOBILIZED);
            removeState(PlayerState.SILENCED);
            removeState(PlayerState.KNOCKBACKED);
            removeState(PlayerState.INVINCIBLE);
            removeState(PlayerState.DASHED);
            m_axStateCallbackList.Clear();

            // The Jetpack is deactivated here although DeactivateAllAbilities does not touch it;
            // Dash is reset rather than deactivated.
            m_xPlayerAbilityComponent.Lannefen.DeActivate();
            m_xPlayerAbilityComponent.Dash.Reset();
            m_xPlayerAbilityComponent.Jetpack.DeActivate();
            m_xPlayerAbilityComponent.Melee.DeActivate();
            m_xPlayerAbilityComponent.Missile.DeActivate();
            m_xPlayerAbilityComponent.RemoteMine.DeActivate();
            m_xPlayerAbilityComponent.Shield.DeActivate();
            m_xPlayerAbilityComponent.Ultimate.DeActivate();

            // Discards kills, deaths, damage and the other stats for a fresh PlayerData.
            xPlayerData = new PlayerData();

            m_xAbilityEntCollided.Clear();

            m_fHealth = 100;
            m_fLannefen = 0;

            // Left dead, so once enabled and active the next Update goes down the UpdRespawn path.
            m_bIsDead = true;
            m_fDeathTimer = 0;

            // Re-reads the level spawn point and resets the move component; the position itself is
            // set later by a respawn.
            setStartPos();
            RemoveKnockback();
            ResetMoveSpeed();

            m_xPlayerLastHit = null;
            m_fLastHitTimeTick = 0f;
            m_bGainAbzHurting = true;

            m_eTeam = eTeamType.None;
        }

        /// <summary>
        /// Assembles the components in order: the transform first, the mesh before the collider
        /// because the collider reads the mesh bounds, and the ability component before
        /// GetAbilityLevels is called.
        /// </summary>
        public Player(PlayerIndex PlayerIndex)
        {
            xModel = new ModelInstance();

            //legacy call /////////////
            xPlayerData.iControllerIdx = (int)PlayerIndex;
            // Starts without a team, so every other player can hit it.
            m_eTeam = eTeamType.None;
            /////////////////////////

            m_bEnabled = true;

            // PlayerIndex.Two gives the ID "Player2", since the index is zero-based.
            m_ePlayerIndex = PlayerIndex;
            m_xStringID = "Player" + ((int)PlayerIndex + 1);

            // Not updated until playerStart or the Enabled setter activates it.
            m_bIsActive = false;
            m_bIsDead = true;

            // The player is its own base parent; HandleCollision ignores any entity whose
            // BaseParent matches, such as hits from entities this player owns.
            this.BaseParent = this;
            eType = EntityType.Player;

            //First we must create the transform component seeing as nearly everything uses that
            //we have a non-uniformly scaled character
            AddComponent(new TransformComponent(this, new Vector3(7000f, 6000f, 6000f)));

            // One-based number for asset names, so PlayerIndex.Three loads PlayerFinal3.
            int iCont = (int)PlayerIndex + 1;

            //Mesh component with the name of the mesh we will be using
            AddComponent(new MeshComponent(this, "Models\\Character\\PlayerFinal" + iCont));

            //Collision Boundaries - created from the mesh bounds
            AddComponent(new ColliderComponent(this, m_xMesh.Model.ModelData.Meshes[0].StaticBounds.Minimum - new Vector3(30f, 150f, 40f), m_xMesh.Model.ModelData.Meshes[0].StaticBounds.Maximum + new Vector3(30f,50f,40f)));

            // The ring object is given this player as its owner.
            m_xPlayerRing = new PlayerRing(this);

            // Routed through the AddComponent override, which caches it in
            // m_xPlayerAbilityComponent for use below.
            AddComponent(new PlayerAbilityComponent(this));
            AddComponent(new AnimationComponent(this));
            AddComponent(new MoveComponent(this, fMOVE_SPEED));
            AddComponent(new PhysicsComponent(this));
            AddComponent(new AudioComponent(this, true));            
            AddComponent(new PlayerGuiComponent(this, (int)m_ePlayerIndex));
            AddComponent(new BtnLayoutComponent(this, 0, (int)m_ePlayerIndex));

            AddComponent(new MaterialShaderComponent(this));

            AddComponent(new AIComponent(this, (int)m_ePlayerIndex));

            // A uniform scale of 65 is applied after construction of the transform.
            float fScale = 65f;
            m_xTransform.SetScale(fScale, fScale, fScale);
            m_xTransform.SetRotationX(90);

            // Zero-based index into the four texture names, so PlayerIndex.One gives
            // Models\Character\character_blue.
            int cont = (int)PlayerIndex;
            string s_sTextureName = s_sPlayerTexturePath + s_asPlayerTextureFilename[cont];

            AddComponent(new TextureComponent(this, s_sTextureName));

            // Weight passed to the collider, set after it is created.
            m_xCollider.iCollisionWeight = 30;

            m_xPhysics.GroundBound = true;


            bPlaying = false;
            // Created after the components are added; the state methods need it before the first
            // Update.
            m_axStateCallbackList = new List<StateCallbackData>();

            m_bIsActive = false;

            xPlayerData = new PlayerData();
            xPlayerData.iAbilityPoints = iAbilityStartPoints;
            // xPlayerData is replaced with the value returned by the ability component.
            xPlayerData = m_xPlayerAbilityComponent.GetAbilityLevels();


            m_xAbilityEntCollided = new List<AbilityEntCollided>();

            m_xAim = new Aim(this);

            m_fHealth = 100;
            m_fLannefen = 0;

            s_iPlayerCount += 1;

            // Seconds between replays of the run sound in Update.
            m_fDelay = 0.35f;
            m_fStartTick = 0;

            m_xPlayerLastHit = null;

            // Bonus text tracks multi-kills, stomps and its own death flag for this player.
            m_xBonusText = new BonusText(this);

            m_xLannefen = new Lannefen(this);
        }

        /// <summary>
        /// Marks the player dead and parks it at 5000,5000 without going through AddHealth, so no
        /// death or kill is counted; KillXYZ clamps that position back inside the arena on the next
        /// Update, and UpdRespawn parks it again.
        /// </summary>
        public void Suicide()
        {
            m_fHealth = 0;
            m_bIsDead = true;
            m_xTransform.SetX(5000f);
            m_xTransform.SetZ(5000f);
        }


        /// <summary>
        /// Records where the next respawn will happen: the level's spawn point for this index if
        /// the level has one, otherwise the previous value, with the height always forced to 200.
        /// Each index also gets a fixed diagonal facing, for example One faces 45 degrees with aim
        /// (1,0,1). It does not move the player.
        /// </summary>
        public void setStartPos()
        {
            m_xMove.ResetAllValues();
            if (cLevel.m_iPlayerSpawn != null)
                m_vStartPos = cLevel.m_iPlayerSpawn[(int)m_ePlayerIndex];
            m_vStartPos.Y = 200f;
            if (m_ePlayerIndex == PlayerIndex.One)
            {
                m_xTransform.SetRotationY(45f);
                m_xAim.Transform.ForwardVector = new Vector3(1, 0, 1);
            }
            else if (m_ePlayerIndex == PlayerIndex.Two)
            {
                m_xTransform.SetRotationY(315f);
                m_xAim.Transform.ForwardVector = new Vector3(-1, 0, 1);
            }
            else if (m_ePlayerIndex == PlayerIndex.Three)
            {
                m_xTransform.SetRotationY(135f);
                m_xAim.Transform.ForwardVector = new Vector3(1, 0, -1);
            }
            else if (m_ePlayerIndex == PlayerIndex.Four)
            {
                m_xTransform.SetRotationY(225f);
                m_xAim.Transform.ForwardVector = new Vector3(-1, 0, -1);
            }
        }

        /// <summary>
        /// Starts play: setting Enabled runs RespawnPlayer at the old start point and adds three
        /// seconds of invincibility, but the loop and removeState calls below clear that, so after
        /// playerStart the player is at the new start point with full health and no states.
        /// </summary>
        public void playerStart()
        {
            Enabled = true;
            this.PlayerAbilityComponent.Lannefen.IsActive = false;
            

            setStartPos();
            ResetMoveSpeed();
            
            for (int i = m_axStateCallbackList.Count - 1; i >= 0; i--)
            {
                m_axStateCallbackList[i].xStateCallback.Invoke(m_axStateCallbackList[i].xStateCallbackArg);
                if (m_axStateCallbackList[i].xStateSpecificCallback != null)
                    m_axStateCallbackList[i].xStateSpecificCallback.Invoke();

            }
            removeState(PlayerState.STUNNED);
            removeState(PlayerState.IMMOBILIZED);
            removeState(PlayerState.SILENCED);
            removeState(PlayerState.KNOCKBACKED);
            removeState(PlayerState.INVINCIBLE);
            removeState(PlayerState.DASHED);
            m_axStateCallbackList.Clear();

            // The player is moved here because setStartPos only records the point.
            m_xTransform.Position = m_vStartPos;
            m_fHealth = 100;
            // Matches the previous-frame position to the spawn point rather than wherever the
            // player stood before.
            Transform.OldPosition = Transform.Position;

            m_fDeathTimer = 0;
            m_bIsDead = false;
            m_bIsActive = true;
            bPlaying = true;
            spawnDeathParticle = true;
            // The static counter increases here and in the constructor.
            s_iPlayerCount += 1;
        }

        /// <summary>
        /// On the first Update after a death, a 7.7 second entity plays the death effect at
        /// m_vDeathPos. A coloured spawn effect is built for this player's index, but it is only
        /// attached to a 5.7 second entity outside sudden death.
        /// </summary>
        private void spawnDeathParticleEffects()
        {
            if (m_bIsDead && spawnDeathParticle)
            {
                Entity xNewEnt = new Entity();        
                xNewEnt.fTimeToLive = 7.7f;                
                xNewEnt.AddComponent(new TransformComponent(xNewEnt, m_vDeathPos));
                xNewEnt.AddComponent(new ParticleComponent(xNewEnt, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.Death));
                spawnDeathParticle = false;

                if (m_ePlayerIndex == PlayerIndex.One)
                    m_xPlayerSpawnParticle = new ParticleComponent(this, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.BluePlayerSpawn);                
                else if (m_ePlayerIndex == PlayerIndex.Two)
                    m_xPlayerSpawnParticle = new ParticleComponent(this, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.RedPlayerSpawn);
                else if (m_ePlayerIndex == PlayerIndex.Three)
                    m_xPlayerSpawnParticle = new ParticleComponent(this, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.GreenPlayerSpawn);
                else if (m_ePlayerIndex == PlayerIndex.Four)
                    m_xPlayerSpawnParticle = new ParticleComponent(this, ParticleComponent.ParticleType.VelocityBillBoardParticles3D, ParticleComponent.ParticleName.YellowPlayerSpawn);                

                if (State.GetGameState() != State.GameState.SuddenDeath)
                {
                    Entity xNewEnt2 = new Entity();
                    xNewEnt2.fTimeToLive = 5.7f;
                    xNewEnt2.AddComponent(m_xPlayerSpawnParticle);
                }
            }
        }

        public void RemoveAllStates()
        {
        }
        /// <summary>
        /// Turns off every ability except the Jetpack and zeroes the Lannefen cast timer; hits and
        /// SILENCED call it to interrupt abilities in use.
        /// </summary>
        public void DeactivateAllAbilities()
        {
            PlayerAbilityComponent.Lannefen.DeActivate();
            PlayerAbilityComponent.Dash.DeActivate();
            PlayerAbilityComponent.Melee.DeActivate();
            PlayerAbilityComponent.Missile.DeActivate();
            PlayerAbilityComponent.RemoteMine.DeActivate();
            PlayerAbilityComponent.Shield.DeActivate();
            PlayerAbilityComponent.Ultimate.DeActivate();
            PlayerAbilityComponent.Lannefen.m_fCastTimeTick = 0f;
        }
        /// <summary>
        /// RemoveAllStates is called after deactivation.
        /// </summary>
        public void DisableAllStatesSlashAbilities()
        {
            DeactivateAllAbilities();
            RemoveAllStates();
        }

        /// <summary>
        /// The flags are static on each ability type, so clearing them re-enables those abilities
        /// for every player, not only this one.
        /// </summary>
        public void ActivateAllAbilities()
        {
            LorroBex.Lannefen.s_bDisable = false;
            LorroBex.Dash.s_bDisable = false;
            LorroBex.Melee.s_bDisable = false;
            LorroBex.Missile.s_bDisable = false;
            LorroBex.RemoteMine.s_bDisable = false;
            LorroBex.Shield.s_bDisable = false;
            LorroBex.Ultimate.s_bDisable = false;
        }
        /// <summary>
        /// KillXYZ runs before the enabled and active checks, so even a disabled player is held
        /// inside the arena. While alive the death position is refreshed each frame; while dead
        /// UpdRespawn counts towards the respawn.
        /// </summary>
        public override void Update(UpdateState p_xState)
        {
            KillXYZ();
            if(!m_bEnabled)
                return;
            if(!m_bIsActive)
                return;                  
            if(!m_bIsDead)
            {
                this.m_vDeathPos = Transform.Position;
                ((BtnLayoutComponent)(GetComponent(ComponentType.BtnLayout))).bEnabled = true;
            }           
            else if(m_bIsDead)
            {
                // Parks the player off the arena and respawns it once 1.5 seconds have passed.
                UpdRespawn(p_xState);
                ((BtnLayoutComponent)(GetComponent(ComponentType.BtnLayout))).bEnabled = false;
            }
            // Being off the ground or dead keeps SILENCED on with no timer, and each such frame
            // addState also deactivates all abilities; the flag is removed on the first grounded
            // frame.
            if(!cLevel.CheckIfGroundBound(m_xTransform.Position) || m_bIsDead)            
                addState(null, PlayerState.SILENCED, -1f);
            else if (cLevel.CheckIfGroundBound(m_xTransform.Position))
                removeState(PlayerState.SILENCED);            
            
            spawnDeathParticleEffects();

            // Plays the run cue when grounded with input movement; with m_fDelay at 0.35 it
            // replays on the first frame after m_fStartTick passes 0.35, then counting starts from
            // zero again.
            if (m_xMove.AddVelocity != Vector3.Zero && cLevel.CheckIfGroundBound(m_xTransform.Position))
            {
                if (m_fDelay < m_fStartTick)
                {
                    m_xAudio.PlayCue("FXSRun", false);
                    m_fStartTick = 0f;
                }
                m_fStartTick += p_xState.DeltaTimeSeconds;
            }
            else
                m_xAudio.ReleaseCue("FXSRun");

            // After 10 seconds without a new hit the attacker credit is dropped; a new hit resets
            // the tick to zero and extends it.
            if (m_fLastHitTimeTick >= fLAST_HIT_TIME)
            {
                m_fLastHitTimeTick = 0f;
                m_xPlayerLastHit = null;
            }
            else if (m_xPlayerLastHit != null)
                m_fLastHitTimeTick += p_xState.DeltaTimeSeconds;

            // Runs after the collision-driven state changes so finished knockbacks and expired
            // timers are handled this frame.
            UpdStateRemoveConditions(p_xState);
            UpdateAbilityEntCollidedList(p_xState);
            HandleAnimation();
			m_xBtnLayout.bEnabled = false;
            base.Update(p_xState);
        }


        /// <summary>
        /// Called every frame while dead: zeroes Lannefen and keeps the player parked at 5000,5000.
        /// After 1.5 seconds it respawns, except in sudden death, where the timer keeps growing and
        /// the player stays dead.
        /// </summary>
        public void UpdRespawn(UpdateState p_xState)
        {
            m_fLannefen = 0f;
            m_xTransform.SetX(5000f);
            m_xTransform.SetZ(5000f);
            if (m_fDeathTimer >= 1.5f && State.GetGameState() != State.GameState.SuddenDeath)
            {
                RespawnPlayer();
                m_fDeathTimer = 0f;   
            }
            m_fDeathTimer += p_xState.DeltaTimeSeconds;
        }

        /// <summary>
        /// Brings a dead player back: resets facing per index as in setStartPos, moves to the
        /// stored m_vStartPos without re-reading the level, restores health and gives three seconds
        /// of INVINCIBLE through a timed state entry.
        /// </summary>
        private void RespawnPlayer()
        {
            //Reset aiming
            if (m_ePlayerIndex == PlayerIndex.One)
            {
                m_xTransform.SetRotationY(45f);
                m_xAim.Transform.ForwardVector = new Vector3(1, 0, 1);
            }
            else if (m_ePlayerIndex == PlayerIndex.Two)
            {
                m_xTransform.SetRotationY(315f);
                m_xAim.Transform.ForwardVector = new Vector3(-1, 0, 1);
            }
            else if (m_ePlayerIndex == PlayerIndex.Three)
            {
                m_xTransform.SetRotationY(135f);
                m_xAim.Transform.ForwardVector = new Vector3(1, 0, -1);
            }
            else if (m_ePlayerIndex == PlayerIndex.Four)
            {
                m_xTransform.SetRotationY(225f);
                m_xAim.Transform.ForwardVector = new Vector3(-1, 0, -1);
            }

            spawnDeathParticle = true;
			
            m_xTransform.SetPosition(m_vStartPos);
        
            // Health is 0 after a death, so adding 100 lands exactly on the cap and returns true.
            AddHealth(100);
            m_fLannefen = 0;
            m_bIsDead = false;
            m_xBonusText.bIsDead = false;
            //give the newly spawned player INVINCIBLE for 3 seconds            
            addState(null,PlayerState.INVINCIBLE, 3f);
        }
        /// <summary>
        /// Changes health and returns false whenever the result had to be clamped to 100 or 0.
        /// Damage is ignored while INVINCIBLE outside sudden death and reports true. Example:
        /// health 30 and AddHealth(-45) gives -15, clamped to 0, and the death branch runs. Any
        /// call that leaves health at 0, even a zero change, reaches the death branch, but the
        /// m_bIsDead guard keeps kills and deaths from being counted twice.
        /// </summary>
        public bool AddHealth(float p_Value)
        {
            bool bValReturn = true;
            if (p_Value < 0 && CheckState(PlayerState.INVINCIBLE) && State.GetGameState() != State.GameState.SuddenDeath)
                return true;
            m_fHealth = m_fHealth + p_Value;
            if (m_fHealth > 100)
            {
                m_fHealth = 100;
                bValReturn = false;
            }
            else if (m_fHealth <= 0)
            {
                m_fHealth = 0;
                bValReturn = false;
                //player has died
                if (!m_bIsDead)
                {
                    m_bIsDead = true;
                    m_xBonusText.iMultiKills = 0;
                    Vibration.SetVibration((int)this.m_ePlayerIndex, 1f, 1f, -0.02f, -0.02f, 1f, true);
                    // Credit goes to the attacker only if one was recorded within the last 10
                    // seconds.
                    if (m_xPlayerLastHit != null)
                    {
                        // The static flag makes first blood fire once for all players until
                        // ResetAllValues clears it.
                        if (!s_xFirstBlood)
                        {
                            if (m_xPlayerLastHit.OnFirstBlood != null)
                                m_xPlayerLastHit.OnFirstBlood();
                            s_xFirstBlood = true;
                        }
                        m_xPlayerLastHit.m_xBonusText.bMultiActive = true;
                        m_xPlayerLastHit.m_xBonusText.bMultiKills = true;
                        m_xPlayerLastHit.xPlayerData.iPlayerKills += 1;
                        m_fLastHitTimeTick = 0f;
                        m_xPlayerLastHit = null;
                    }
                    // Deaths are counted whether or not an attacker is credited.
                    xPlayerData.iPlayerDeaths += 1;
                }
            }
            return bValReturn;
        }

        /// <summary>
        /// Skips entities with this player's base parent, entities owned by a same-team player when
        /// teams are Red or Blue, and entities still in the grace list. It then applies the effect
        /// for the other entity's type.
        /// </summary>
        public override void HandleCollision(Entity p_xEntity)
        {
            if (p_xEntity.BaseParent == this.BaseParent)
                return;
            if (p_xEntity.BaseParent != null && p_xEntity.BaseParent.eType == EntityType.Player && this.m_eTeam != eTeamType.Free4All && this.m_eTeam != eTeamType.None && this.m_eTeam == ((Player)p_xEntity.BaseParent).m_eTeam)
                return;
            for (int i = 0; i < m_xAbilityEntCollided.Count; i++)
            {
                if (m_xAbilityEntCollided[i].xEntity == p_xEntity)
                    return;                    
            }           

            //check if hit by stomper
            if (p_xEntity.eType == EntityType.StomperDeadly)
            {
                removeState(PlayerState.INVINCIBLE);
                AddHealth(-1000000f);
                m_xBonusText.bStompd = true;
                xPlayerData.iStompCount += 1;
            }
            else if (p_xEntity.eType == EntityType.Player)
            {
                AddToCollidedList(p_xEntity, 2f);
                if (((Player)p_xEntity).PlayerAbilityComponent.Dash.IsActive)
                {
                    Knockback(p_xEntity.Transform.Position, ((Player)p_xEntity).PlayerAbilityComponent.Dash.xDashData.fKnockbackDistance);
                    addState(null, PlayerState.DASHED, -1);
                    m_fStunFromDashTime = ((Player)p_xEntity).PlayerAbilityComponent.Dash.xDashData.fStunTime;
                }
            }
            else if (p_xEntity.eType == EntityType.Missile)
            {
                m_xPlayerLastHit = (Player)p_xEntity.BaseParent;
                m_fLastHitTimeTick = 0f;
                if (m_bGainAbzHurting)
                    m_xPlayerLastHit.m_xLannefen.AddLannefen((int)(((MissileEntity)p_xEntity).xMissileData.fDamage) >> 1);
                else
                    m_xLannefen.AddLannefen((int)(((MissileEntity)p_xEntity).xMissileData.fDamage));
                //pure knockback of missle (it's dependent on the distance travelled.
                
                float fClampedDist = (((MissileEntity)p_xEntity).xMissileData.fRange - ((MissileEntity)p_xEntity).Move.m_fMoveToTravelDistanceLeft) / ((MissileEntity)p_xEntity).xMissileData.fRange;
                float KnockBackDistance = 0f;
                if (fClampedDist >= 0.8f)
                    fClampedDist = 0.8f;

                if(fClampedDist <= 0.5f)
                    KnockBackDistance = ((MissileEntity)p_xEntity).xMissileData.fKnockbackDistance;
                else
                    KnockBackDistance = ((MissileEntity)p_xEntity).xMissileData.fKnockbackDistance - ((MissileEntity)p_xEntity).xMissileData.fKnockbackDistance * (1f - fClampedDist) ;

                Knockback(p_xEntity.Transform.Position, KnockBackDistance);
                float fTrueDamage = ((MissileEntity)p_xEntity).xMissileData.fDamage - ((MissileEntity)p_xEntity).xMissileData.fDamage * fClampedDist;
                AddHealth(-fTrueDamage);
                // Convert.ToInt16 rounds to the nearest whole number before the damage is added to
                // the attacker's stats.
                int iDamage = System.Convert.ToInt16(fTrueDamage);
                //never count negative damage
                if(iDamage < 0)
                    iDamage = 1;

                m_xAudio.PlayCue("FXSMeleeHurt", false);            
                ((Player)p_xEntity.BaseParent).xPlayerData.iPlayerDamageDone += iDamage;       
                DeactivateAllAbilities();
                
            }
            else if (p_xEntity.eType == EntityType.RemoteMine)
            {
                if (((RemoteMineEntity)p_xEntity).m_bExploding)
                {
                    m_xPlayerLastHit = (Player)p_xEntity.BaseParent;
                    m_fLastHitTimeTick = 0f;
                    Knockback(p_xEntity.Transform.Position, ((RemoteMineEntity)p_xEntity).xRemoteMineData.fRange);
                    if (m_bGainAbzHurting)
                        m_xPlayerLastHit.m_xLannefen.AddLannefen((int)(((RemoteMineEntity)p_xEntity).xRemoteMineData.fDamage) >> 1);
                    else
                        m_xLannefen.AddLannefen((int)(((RemoteMineEntity)p_xEntity).xRemoteMineData.fDamage));
                    AddHealth(-((RemoteMineEntity)p_xEntity).xRemoteMineData.fDamage);
                    AddToCollidedList(p_xEntity, 5f);

                    m_xAudio.PlayCue("FXSMeleeHurt", false);          
                    ((Player)p_xEntity.BaseParent).xPlayerData.iPlayerDamageDone += (int)((RemoteMineEntity)p_xEntity).xRemoteMineData.fDamage;              
                    DeactivateAllAbilities();
                }
            }
            else if (p_xEntity.eType == EntityType.Melee)
            {
                m_xPlayerLastHit = (Player)p_xEntity.BaseParent;
                m_fLastHitTimeTick = 0f;
                
                if (m_bGainAbzHurting)
                    m_xPlayerLastHit.m_xLannefen.AddLannefen((int)(((MeleeEntity)p_xEntity).MeleeData.fDamage) >> 1);
                else
                    m_xLannefen.AddLannefen((int)(((MeleeEntity)p_xEntity).MeleeData.fDamage));

                AddHealth(-((MeleeEntity)p_xEntity).MeleeData.fDamage);
                AddToCollidedList(p_xEntity, 3f);
                if (((Player)p_xEntity.BaseParent).PlayerAbilityComponent.Melee.HitCount + 1 < ((Player)p_xEntity.BaseParent).PlayerAbilityComponent.Melee.xMeleeData.iHits)
                    addState(null, PlayerState.STUNNED, ((MeleeEntity)p_xEntity).MeleeData.fStunTime);
                else if (((Player)p_xEntity.BaseParent).PlayerAbilityComponent.Melee.xMeleeData.iHits >= 3 && ((Player)p_xEntity.BaseParent).PlayerAbilityComponent.Melee.HitCount == ((Player)p_xEntity.BaseParent).PlayerAbilityComponent.Melee.xMeleeData.iHits)
                    Knockback(p_xEntity.BaseParent.Transform.Position, ((MeleeEntity)p_xEntity).MeleeData.fKnockbackDistance);
                m_xAudio.PlayCue("FXSMeleeHurt", false);               
                ((Player)p_xEntity.BaseParent).xPlayerData.iPlayerDamageDone += (int)((MeleeEntity)p_xEntity).MeleeData.fDamage;              
                DeactivateAllAbilities();

            }
            else if (p_xEntity.eType == EntityType.Ultimate)
            {
                m_fLastHitTimeTick = 0f;
                AddToCollidedList(p_xEntity, 2f);
                m_xAudio.PlayCue("FXSMeleeHurt", false);             
                ((Player)p_xEntity.BaseParent).xPlayerData.iPlayerDamageDone += (int)((UltimateEntity)p_xEntity).UltimateData.fDamage;               
            }
            else if (p_xEntity.eType == EntityType.UltimateCollision)
            {
                m_xPlayerLastHit = (Player)p_xEntity.BaseParent;
                if(!CheckState(PlayerState.KNOCKBACKED))
                    Knockback(p_xEntity.Transform.Position, ((UltimateCollision)p_xEntity).m_xData.fKnockbackDistance);
                AddToCollidedList(p_xEntity, 5f);                
                DeactivateAllAbilities();
            }
            else
                base.HandleCollision(p_xEntity);
            //stop sound
            m_xAudio.ReleaseCue("FXSSMeleeHurt");
        }
        /// <summary>
        /// Chooses a looping animation only when the animation component allows idle or run. No
        /// movement gives idle, or shoot-idle while a missile charges. Otherwise the body's forward
        /// is dotted with Cross(aim, Up): aim (0,0,1) gives (-1,0,0), so a forward of (-1,0,0)
        /// scores 1 and picks backward run, -1 picks forward run, and values between pick a strafe
        /// side from a second dot with the forward turned 90 degrees.
        /// </summary>
        public void HandleAnimation()
        {
            if (m_xAnimation != null && m_xAnimation.ShouldIdleOrRun())
            {
                if (m_xMove.AddVelocity == Vector3.Zero && !float.IsNaN(m_xMove.AddVelocity.X) && m_xMove.Velocity == Vector3.Zero)
                {
                    if (m_xPlayerAbilityComponent.Missile.m_bCharge)
                        this.m_xAnimation.PlayLoopingAnim((int)AnimationComponent.Anim.SHOOT_IDLE, true);
                    else
                        this.m_xAnimation.PlayLoopingAnim((int)AnimationComponent.Anim.IDLE);
                }
                else
                {
                    Vector3 xAdjustedVectorCrossed = Vector3.Cross(m_xAim.Transform.ForwardVector, Vector3.Up);
                    float fCrossValue = Vector3.Dot(xAdjustedVectorCrossed, m_xTransform.ForwardVector);
                    float fLowerRange = .5f;
                    if (fCrossValue >= fLowerRange)
                    {
                        if (m_xPlayerAbilityComponent.Missile.m_bCharge)
                            m_xAnimation.PlayLoopingAnim((int)AnimationComponent.Anim.SHOOT_BACKWARD_RUN, true);
                        else
                            m_xAnimation.PlayLoopingAnim((int)AnimationComponent.Anim.BACKWARD_RUN);
                        
                    }
                    else if (fCrossValue <= -fLowerRange)
                    {
                        if (m_xPlayerAbilityComponent.Missile.m_bCharge)
                            m_xAnimation.PlayLoopingAnim((int)AnimationComponent.Anim.SHOOT_FORWARD_RUN, true);
                        else
                            m_xAnimation.PlayLoopingAnim((int)AnimationComponent.Anim.FORWARD_RUN);
                       
                    }
                    else if (fCrossValue <= fLowerRange && fCrossValue >= -fLowerRange)
                    {
                        Vector3 xRightVector = Vector3.Transform(m_xTransform.ForwardVector, Matrix.CreateRotationY((float)Math.PI / 2));
                        xRightVector.Normalize();
                        float fValue = Vector3.Dot(xAdjustedVectorCrossed, xRightVector);
                        if (fValue > 0f)
                        {
                            if (m_xPlayerAbilityComponent.Missile.m_bCharge)
                                this.m_xAnimation.PlayLoopingAnim((int)AnimationComponent.Anim.SHOOT_RIGHT_RUN, true);
                            else
                                this.m_xAnimation.PlayLoopingAnim((int)AnimationComponent.Anim.STRAFE_RIGHT);
                        }
                        else
                        {
                            if (m_xPlayerAbilityComponent.Missile.m_bCharge)
                                this.m_xAnimation.PlayLoopingAnim((int)AnimationComponent.Anim.SHOOT_LEFT_RUN, true);
                            else
                                this.m_xAnimation.PlayLoopingAnim((int)AnimationComponent.Anim.STRAFE_LEFT);
                        }

                    }

                }
            }
        }
        /// <summary>
        /// Appends without checking for duplicates; HandleCollision returns before reaching here
        /// for an entity already on the list.
        /// </summary>
        public void AddToCollidedList(Entity p_xEntity, float p_fNoCollisionTime)
        {
            AbilityEntCollided xAbilityEnt = new AbilityEntCollided();
            xAbilityEnt.xEntity = p_xEntity;
            xAbilityEnt.fNoCollisionTime = p_fNoCollisionTime;
            xAbilityEnt.fNoCollisionTimeTick = 0f;
            m_xAbilityEntCollided.Add(xAbilityEnt);
        }
        /// <summary>
        /// Walks backwards so RemoveAt does not skip items. Example: an entry with a 2 second grace
        /// is dropped on the first frame its tick is at least 2; entries with -1 stay until cleared
        /// elsewhere.
        /// </summary>
        private void UpdateAbilityEntCollidedList(UpdateState p_xState)
        {
            for (int i = m_xAbilityEntCollided.Count - 1; i >= 0; i--)
            {
                if (m_xAbilityEntCollided[i].fNoCollisionTime != -1f)
                {
                    if (m_xAbilityEntCollided[i].fNoCollisionTimeTick >= m_xAbilityEntCollided[i].fNoCollisionTime)
                    {
                        m_xAbilityEntCollided.RemoveAt(i);
                    }
                    else
                    {
                        AbilityEntCollided xAbilityEnt = m_xAbilityEntCollided[i];
                        xAbilityEnt.fNoCollisionTimeTick += p_xState.DeltaTimeSeconds;
                        m_xAbilityEntCollided[i] = xAbilityEnt;
                    }
                }
            }
        }
        /// <summary>
        /// Every component goes to the base; the ability component is also cached for direct
        /// access.
        /// </summary>
        public override void AddComponent(Component xComponent)
        {
            base.AddComponent(xComponent);
            if(xComponent.Type == ComponentType.PlayerAbility)
                m_xPlayerAbilityComponent = (PlayerAbilityComponent)xComponent;
        }

        /// <summary>
        /// Stick input sets facing; zero input returns early so the last facing is kept. The
        /// stick's Y is negated so pushing up points along -Z. While knocked back only the body
        /// rotation is held; the aim direction still follows the stick.
        /// </summary>
        public void CalcRotation(float p_fValueX, float p_fValueY)
        {
            if (p_fValueX == 0 && p_fValueY == 0)
                return;
            Vector3 vAddVelocity = new Vector3(p_fValueX, 0, p_fValueY * -1);

            m_fAimAngle = cMath.CalcRotationBetweenPointsInRadians(vAddVelocity, Vector3.Zero);

            if(!CheckState(PlayerState.KNOCKBACKED))
                m_xTransform.SetRotationY(MathHelper.ToDegrees(m_fAimAngle));
            m_xTransform.ForwardVector = m_xMove.AddVelocity;
            m_xAim.Transform.ForwardVector = vAddVelocity;
        }

        /// <summary>
        /// An active ultimate absorbs the knockback by clearing its flag, and INVINCIBLE blocks it.
        /// Otherwise the player faces the source and is moved away from it at speed 33, with
        /// distance growing as health drops. Example: health 40 and distance 200 gives 200 + 60 *
        /// 0.01 * 200 * 1.1 = 332; at 0 health the distance is multiplied by 2.1. KNOCKBACKED and
        /// STUNNED have no timer; UpdStateRemoveConditions clears them when the move ends.
        /// </summary>
        public void Knockback(Vector3 p_vPosition, float p_fKnockbackDistance)
        {
            if (PlayerAbilityComponent.Ultimate.m_bIsActive)
            {
                PlayerAbilityComponent.Ultimate.m_bIsActive = false;
                return;
            }
            if (CheckState(PlayerState.INVINCIBLE))
                return;
            Vector3 vDirection = cMath.GetForwardVectorXZ(p_vPosition, Transform.Position) * -1;
            vDirection.Y = 0;
            Transform.SetRotationY(MathHelper.ToDegrees(cMath.CalcRotationBetweenPointsInRadians(vDirection * -1, Vector3.Zero)));
            p_fKnockbackDistance += (100f - m_fHealth) * 0.01f * p_fKnockbackDistance * m_fKnockbackFactor;
            Vector3 vPoint = Transform.Position + vDirection * p_fKnockbackDistance;
            Move.MoveTo(vPoint, true, true);
            Move.Speed = 33f;
            addState(null, PlayerState.KNOCKBACKED, -1f);
            addState(null, PlayerState.STUNNED, -1f);
			m_xAnimation.PlayAnim((int)AnimationComponent.Anim.KNOCKBACK);
        }
        /// <summary>
        /// Move-driven states end first: a finished knockback move clears KNOCKBACKED and STUNNED,
        /// and a finished dash move swaps DASHED for a timed stun. Timed entries then advance, and
        /// each ends once its tick is strictly greater than its timer.
        /// </summary>
        public void UpdStateRemoveConditions(UpdateState p_xState)
        {
            if (m_xMove.bMoveToOnMoveToDone && CheckState(PlayerState.KNOCKBACKED))
                RemoveKnockback();
            if (m_xMove.bMoveToOnMoveToDone && CheckState(PlayerState.DASHED))
            {
                removeState(PlayerState.DASHED);
                addState(null, PlayerState.STUNNED, m_fStunFromDashTime);
                m_fStunFromDashTime = 0f;
            }

            for (int i = m_axStateCallbackList.Count - 1; i >= 0; i--)
            {
                if (m_axStateCallbackList[i].fRemoveTimer != -1f)
                {
                    if (m_axStateCallbackList[i].fRemoveTick > m_axStateCallbackList[i].fRemoveTimer)
                    {
                        m_axStateCallbackList[i].xStateCallback.Invoke(m_axStateCallbackList[i].xStateCallbackArg);
                        if(m_axStateCallbackList[i].xStateSpecificCallback != null)
                            m_axStateCallbackList[i].xStateSpecificCallback.Invoke();
                        m_axStateCallbackList.RemoveAt(i);
                    }
                    else
                    {
                        m_axStateCallbackList[i].AddRemoveTick(p_xState.DeltaTimeSeconds);
                    }
                }
            }

        }
        /// <summary>
        /// Sets the bit and removes any older timer for this state, since the check always passes
        /// right after the OR. Re-adding a state therefore restarts its timer, and adding it with
        /// -1 cancels a pending timed removal, leaving it until removeState. Dropped entries do not
        /// run their specific callbacks.
        /// </summary>
        public void addState(StateSpecificCallback p_xStateCallbackSpecific, PlayerState state, float fRemoveTime)
        {
            m_xState |= state;
            if (CheckState(state))
            {
                for (int i = m_axStateCallbackList.Count - 1; i >= 0; i--)
                {
                    if (m_axStateCallbackList[i].xStateCallbackArg == state)
                        m_axStateCallbackList.RemoveAt(i);
                }
            }
            if (fRemoveTime != -1f)
            {
                StateCallbackData xStateCallbackData = new StateCallbackData();
                xStateCallbackData.xStateCallback = new StateCallback(removeState);
                xStateCallbackData.xStateSpecificCallback = p_xStateCallbackSpecific;
                xStateCallbackData.xStateCallbackArg = state;
                xStateCallbackData.fRemoveTimer = fRemoveTime;
                xStateCallbackData.fRemoveTick = 0;
                m_axStateCallbackList.Add(xStateCallbackData);
            }
            // Silencing also interrupts every ability except the Jetpack.
            if (state == PlayerState.SILENCED)
            {
                this.DeactivateAllAbilities();
            }
        }
        /// <summary>
        /// Clears only the bits; a leftover timer entry for the state will call this again later,
        /// which has no further effect.
        /// </summary>
        public void removeState(PlayerState state)
        {
            m_xState &= ~(state);
        }
        /// <summary>
        /// True only if every bit of the argument is set, so a combined mask needs all its states
        /// and NONE always returns true.
        /// </summary>
        public bool CheckState(PlayerState state)
        {
            if ((m_xState & state) == state)
                return true;
            return false;
        }

        /// <summary>
        /// Keeps the player within X -1000 to 4000 and Z -1000 to 3250. A player already outside is
        /// snapped five units inside and nothing else is done. Otherwise the next step is predicted
        /// and, if it would reach an edge, the horizontal step is subtracted now. Example: X 3990
        /// with a +15 step predicts 4005, so the position is pulled back to 3975.
        /// </summary>
        public void KillXYZ()
        {
            bool bOutOfBounds = false;
            if (this.Transform.Position.X < -1000)
            {
                m_xTransform.SetX(-995);
                bOutOfBounds = true;
            }
            else if (this.Transform.Position.X > 4000)
            {
                m_xTransform.SetX(3995);
                bOutOfBounds = true;
            }
            if (this.Transform.Position.Z < -1000)
            {
                m_xTransform.SetZ(-995);
                bOutOfBounds = true;
            }
            else if (this.Transform.Position.Z > 3250)
            {
                m_xTransform.SetZ(3245f);
                bOutOfBounds = true;
            }
            if (bOutOfBounds)
                return;



            Vector3 xAddPosition = Move.AddVelocity * Move.Speed + Move.Velocity * Move.Speed + Move.Follow;
            Vector3 xAmountCheck = Vector3.Transform(Transform.Position, Matrix.CreateTranslation(xAddPosition));
            if (xAmountCheck.X <= -1000f || xAmountCheck.X >= 4000f || xAmountCheck.Z <= -1000f || xAmountCheck.Z >= 3250)
            {
                xAddPosition.Y = 0;
                m_xTransform.Position -= xAddPosition;
            }

        }
        /// <summary>
        /// Also clears STUNNED whatever set it, and restores the base move speed raised by
        /// Knockback.
        /// </summary>
        public void RemoveKnockback()
        {
            removeState(PlayerState.KNOCKBACKED);
            removeState(PlayerState.STUNNED);
            ResetMoveSpeed();
        }
        public void ResetMoveSpeed()
        {
            m_xMove.Speed = fMOVE_SPEED;
        }
        /// <summary>
        /// Empties and drops the state and grace lists, then releases the aim, ability component,
        /// spawn effect and bonus text before the base entity.
        /// </summary>
        public override void Release()
        {

            m_xAim.Release();

            if (m_axStateCallbackList != null)
            {
                for (int i = m_axStateCallbackList.Count - 1; i >= 0; i--)
                {
                    m_axStateCallbackList[i] = null;
                    m_axStateCallbackList.RemoveAt(i);
                }
                m_axStateCallbackList = null;
            }
            if (m_xAbilityEntCollided != null)
            {
                for (int i = m_xAbilityEntCollided.Count - 1; i >= 0; i--)
                {
                    m_xAbilityEntCollided[i].Release();
                    m_xAbilityEntCollided.RemoveAt(i);
                }
                m_xAbilityEntCollided = null;
            }

            m_xPlayerAbilityComponent.Release();
            if(m_xPlayerSpawnParticle != null)
                m_xPlayerSpawnParticle.Release();
            m_xBonusText.Release();
            m_xPlayerAbilityComponent = null;
            m_xPlayerSpawnParticle = null;

            base.Release();
        }

        public PlayerAbilityComponent PlayerAbilityComponent
        {
            get { return m_xPlayerAbilityComponent; }
            set { m_xPlayerAbilityComponent = value; }
        }
        public Aim Aim
        {
            get { return m_xAim; }
            set { m_xAim = value; }
        }
        public float Lannefen
        {
            get { return m_fLannefen; }
            set { m_fLannefen = value; }
        }
        /// <summary>
        /// The setter writes health directly, skipping AddHealth's clamping, invincibility check
        /// and death handling.
        /// </summary>
        public float Health
        {
            get { return m_fHealth; }
            set { m_fHealth = value; }
        }
        public PlayerIndex PlayerIndex
        {
            get { return m_ePlayerIndex; }
            set { m_ePlayerIndex = value; }
        }
        /// <summary>
        /// Enabling shows the player and its GUI and runs RespawnPlayer, giving full health at the
        /// stored start point with three seconds of invincibility. Disabling hides it, deactivates
        /// abilities, clears DASHED, SILENCED and STUNNED, kills it through Suicide without
        /// counting a death, and empties the grace list.
        /// </summary>
        public bool Enabled
        {
            get { return m_bEnabled; }
            set
            {
                m_bEnabled = value;
                if (m_bEnabled)
                {
                    m_bIsActive = true;
                    m_xMesh.m_bDrawThis = true;
                    ((PlayerGuiComponent)GetComponent(ComponentType.PlayerGui)).Enabled = true;
                    this.RespawnPlayer();
                }
                else
                {
                    m_bIsActive = false;
                    m_xMesh.m_bDrawThis = false;
                    ((PlayerGuiComponent)GetComponent(ComponentType.PlayerGui)).Enabled = false;
                    DisableAllStatesSlashAbilities();
                    this.ResetMoveSpeed();


                    removeState(PlayerState.DASHED);
                    removeState(PlayerState.SILENCED);
                    removeState(PlayerState.STUNNED);
                    this.Suicide();

                    for (int i = m_xAbilityEntCollided.Count - 1; i >= 0; i--)
                        m_xAbilityEntCollided.RemoveAt(i);
                    m_xAbilityEntCollided.Clear();
                    
                }
            }
        }

        public static string s_sPlayerTexturePath = "Models\\Character\\";
        /// <summary>
        /// Indexed by the zero-based player index, so only four players have textures.
        /// </summary>
        public static readonly string[] s_asPlayerTextureFilename = { "character_blue", "character_red", "character_green", "character_yellow" };
        /// <summary>
        /// Shared by all players; incremented in the constructor and in playerStart.
        /// </summary>
        private static int s_iPlayerCount = 0;
    }
}
