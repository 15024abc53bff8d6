/*
 * A shield that follows its Player owner, sits in front of the owner's aim, and acts as a trigger
 * collider. m_fMaxScale serves as its health. It drains by a fixed rate on every active update and
 * is multiplied down by hits from other players' missiles, exploding remote mines and ultimates,
 * while melee empties it at once. At zero from drain it switches off and deactivates the owner's
 * shield ability. Missile hits go into a timed list so one missile counts once, and entries only
 * expire through UpdateEntCollided.
 */
using System.Collections.Generic;
namespace LorroBex
{
    public class ShieldEntity : Entity
    {
        /// <summary>
        /// Missiles that already hit this shield, each with a timeout; an fNoCollisionTime of -1
        /// keeps an entry forever.
        /// </summary>
        public List<Player.AbilityEntCollided> m_xCollidedList;
        public Entity m_xOwner;
        public bool m_bSActive;
        public ShieldData xShieldData;
        public float m_fMinScale;
        public float m_fMaxScale;
        /// <summary>
        /// Update switches this into alternating timed on and off phases while the shield is
        /// active.
        /// </summary>
        public bool m_bActiveShield;
        /// <summary>
        /// Length of the on phase; each active update overwrites it from current health, so this
        /// starting value lasts only until then.
        /// </summary>
        private float m_fTextureSwapTime = 0.9f;
        /// <summary>
        /// Length of the off phase, in seconds summed from DeltaTimeSeconds.
        /// </summary>
        private float m_fNoTexTime = 0.1f;
        private bool m_bAbsorbActive;
        /// <summary>
        /// Absorb window length in seconds from activation; m_fAbsorbActiveTick counts up toward
        /// it.
        /// </summary>
        private float m_fAbsorbActive;
        private float m_fAbsorbActiveTick;
        private float m_fTextureSwapCnt;
        private float m_fNoTexDuration;
        public ShieldEntity( Entity p_xEntity, ShieldData p_xShieldData )
        {
            eType = EntityType.Shield;
            m_xOwner = p_xEntity;
            BaseParent = m_xOwner;
            m_bIsActive = true;
            m_bSActive = false;

            xShieldData = p_xShieldData;
            m_fMinScale = p_xShieldData.fStartScale / 4 * 1.5f;

            m_bAbsorbActive = false;
            m_fAbsorbActive = 0.85f;
            m_fAbsorbActiveTick = 0;

            AddComponent( new TransformComponent( this, new Microsoft.Xna.Framework.Vector3( ) ) );
            AddComponent( new MeshComponent( this, @"Models\Shield\Shield1" ) );
            AddComponent( new MaterialShaderComponent( this ) );
            m_xMesh.Model.LightCollection = null;
            // The collider box is the first mesh's static bounds widened by 6, 50 and 7 units on
            // each side along X, Y and Z, then scaled below to the transform scale of 5.
            AddComponent( new ColliderComponent( this, m_xMesh.Model.ModelData.Meshes [0].StaticBounds.Minimum - new Microsoft.Xna.Framework.Vector3( 6, 50, 7 )
                , m_xMesh.Model.ModelData.Meshes [0].StaticBounds.Maximum + new Microsoft.Xna.Framework.Vector3( 6, 50, 7 ) ) );
            AddComponent( new AudioComponent( this, true ) );
            if ( m_xTransform != null )
            {
                m_xTransform.Scale = Microsoft.Xna.Framework.Vector3.One * 5.0f;
            }
            // Shield health: it starts at the level's start scale and afterwards only decreases,
            // through drain and hits.
            m_fMaxScale = xShieldData.fStartScale;

            if ( m_xCollider != null )
            {
                m_xCollider.iCollisionWeight = 10;
                m_xCollider.bTrigger = true;
                m_xCollider.SetCollboxScale( m_xTransform.Scale );
            }
            m_bActiveShield = false;
            m_xCollidedList = new List<Player.AbilityEntCollided>();
        }

        /// <summary>
        /// Starts the entry's timer at zero; pass -1 for an entry that never expires. This method
        /// does not check for duplicates, so HandleCollision checks first.
        /// </summary>
        public void AddToCollidedList( Entity p_xEntity, float p_fNoCollisionTime )
        {
            Player.AbilityEntCollided entColl;
            entColl.xEntity = p_xEntity;
            entColl.fNoCollisionTime = p_fNoCollisionTime;
            entColl.fNoCollisionTimeTick = 0.0f;
            m_xCollidedList.Add( entColl );
        }

        public void UpdateEntCollided( Xen.UpdateState p_xState )
        {
            // Runs backward so that RemoveAt does not shift an unvisited entry into the current
            // index and skip it.
            for ( int i = m_xCollidedList.Count - 1 ; i >= 0 ; i-- )
            {
                if ( m_xCollidedList [i].fNoCollisionTime != -1.0f ) // Non permenant
                {
                    if ( m_xCollidedList [i].fNoCollisionTimeTick >= m_xCollidedList [i].fNoCollisionTime )
                    {
                        m_xCollidedList.RemoveAt( i );
                    }
                    else
                    {
                        // AbilityEntCollided is a struct, so the indexer returns a copy; the copy
                        // is advanced and written back, otherwise the tick would never grow.
                        Player.AbilityEntCollided temp = m_xCollidedList [i];
                        temp.fNoCollisionTimeTick += p_xState.DeltaTimeSeconds;
                        m_xCollidedList [i] = temp;
                    }
                }
            }
        }

        public override void HandleCollision( Entity p_xEntity )
        {
            // Anything sharing this shield's BaseParent is ignored, including the owner's own
            // missiles and missiles this shield has reflected.
            if ( p_xEntity.BaseParent == BaseParent )
            {
                return;
            }
            if ( m_bSActive == false )
            {
                return;
            }
            if ( p_xEntity.eType == EntityType.Missile )
            {

                // A missile still listed inside its one-second window has already been counted, so
                // overlaps in later frames do no further damage.
                foreach ( Player.AbilityEntCollided col in m_xCollidedList )
                {
                    if ( col.xEntity == p_xEntity )
                    {
                        return;
                    }
                }
                // Health is multiplied by fScaleReductionPercent minus one hundredth per damage
                // point: 0.9 with damage 20 gives 0.7, so health 10 becomes 7. The missile's
                // BaseParent must be a Player, or the cast throws.
                m_fMaxScale *= xShieldData.fScaleReductionPercent - ( ( Player )p_xEntity.BaseParent ).PlayerAbilityComponent.Missile.xMissileData.fDamage * 0.01f;
                // Inside the absorb window the owner also gains half the missile's damage as
                // Lannefen.
                if ( m_bAbsorbActive )
                {
                    ( ( Player )m_xOwner ).PlayerAbilityComponent.Lannefen.AddLannefen( ( ( Player )p_xEntity.BaseParent ).PlayerAbilityComponent.Missile.xMissileData.fDamage * 0.5f );
                }
                AddToCollidedList( p_xEntity, 1.0f );
                // Reflecting moves the missile to this shield's side, so the BaseParent check at
                // the top ignores it from then on.
                if ( xShieldData.bReflect )
                {
                    (( MissileEntity )p_xEntity).m_xOwner = BaseParent;
                    (( MissileEntity )p_xEntity).BaseParent = BaseParent;
                    Reflect( p_xEntity );
                }
            }

            if ( p_xEntity.eType == EntityType.RemoteMine )
            {
                // A mine hurts the shield only while exploding; returning early also skips the
                // camera hand-off below.
                if ( ((Player)p_xEntity.BaseParent).PlayerAbilityComponent.RemoteMine.m_xRemoteMineEntity.m_bExploding == false )
                {
                    return;
                }
                // Each damage point takes a tenth off the factor here: 0.9 with damage 3 gives
                // 0.6.
                m_fMaxScale *= xShieldData.fScaleReductionPercent - ( ( Player )p_xEntity.BaseParent ).PlayerAbilityComponent.RemoteMine.xRemoteMineData.fDamage * 0.1f;
            }

            if ( p_xEntity.eType == EntityType.Ultimate )
            {
                m_fMaxScale *= xShieldData.fScaleReductionPercent - 0.2f;
            }
            if ( p_xEntity.eType == EntityType.Melee )
            {
                // Melee empties health and stops the shield at once, without the call to the
                // owner's Shield.DeActivate that the drain path makes.
                m_fMaxScale = 0;
                m_bSActive = false;
            }
            // Runs for any entity that passes the two checks at the top, whatever its type, and
            // points the camera handler at the owner.
            Shield.s_bShieldCam = true;
            CameraHandler.xPlayer = ( Player )m_xOwner;
        }

        public void Absorb( Xen.UpdateState p_xState )
        {
            if ( xShieldData.bAbsorb == false )
            {
                return;
            }

            // The window covers the first 0.85 seconds of an activation; the tick resets only
            // while the shield is inactive, so the window opens once per activation.
            if ( m_bSActive )
            {
                if ( m_fAbsorbActiveTick <= m_fAbsorbActive )
                {
                    m_bAbsorbActive = true;
                }
                else
                {
                    m_bAbsorbActive = false;
                }
                m_fAbsorbActiveTick += p_xState.DeltaTimeSeconds;
            }
            else
            {
                m_bAbsorbActive = false;
                m_fAbsorbActiveTick = 0;
            }
        }

        public void Reflect( Entity p_xEntity )
        {
            if ( xShieldData.bReflect == false )
            {
                return;
            }
            (( MissileEntity )p_xEntity).m_bReflected = true;
            ( ( MissileEntity )p_xEntity ).Move.Velocity = ( ( Player )m_xOwner ).Aim.Transform.ForwardVector;
        }

        public override void Update( Xen.UpdateState p_xState )
        {
            if ( m_bSActive )
            {
                // Shield parameters are reloaded every active update for the owner's current
                // shield level, replacing the data given to the constructor.
                xShieldData = Globals.s_ShieldData.aShieldData[( ( Player )BaseParent ).PlayerAbilityComponent.Shield.iLevel];
                // The on phase lasts a tenth of health, with a floor of 0.1 s. Health 5 gives 0.5
                // s on, then 0.1 s off; at health 1 or less both phases last 0.1 s.
                m_fTextureSwapTime = m_fMaxScale * 0.1f;
                if ( m_fTextureSwapTime < 0.1f )
                {
                    m_fTextureSwapTime = 0.1f;
                }
                if ( m_bActiveShield )
                {
                    if ( m_fTextureSwapCnt > m_fTextureSwapTime )
                    {
                        m_fTextureSwapCnt = 0;
                        m_bActiveShield = false;
                    }
                    else
                    {
                        m_fTextureSwapCnt += p_xState.DeltaTimeSeconds;
                    }
                }
                else
                {
                    if ( m_fNoTexDuration > m_fNoTexTime )
                    {
                        // The off phase ends only when the owner has a material shader; until then
                        // m_bActiveShield stays false.
                        if ( ( ( Player )m_xOwner ).MaterialShader != null )
                        {
                            this.m_fTextureSwapCnt = 0;
                            this.m_fNoTexDuration = 0;
                            m_bActiveShield = true;
                        }
                    }
                    else
                    {
                        m_fNoTexDuration += p_xState.DeltaTimeSeconds;
                    }
                }
                m_xTransform.Position = m_xOwner.Transform.Position + ( ( Player )m_xOwner ).Aim.Transform.ForwardVector * 100.0f;
            }
            // Set every update, active or not, to 40 units along the aim direction and 160 up,
            // turned to the owner's yaw, so the collider keeps following while hidden.
            m_xTransform.Position = m_xOwner.Transform.Position + ( ( Player )m_xOwner ).Aim.Transform.ForwardVector * 40.0f;
            m_xTransform.SetY( m_xTransform.Position.Y + 160.0f );
            m_xTransform.SetRotationY( m_xOwner.Transform.Rotation.Y );
            m_xCollider.UpdateRotation();

            if(m_bSActive == false)
            {
                Mesh.m_bDrawThis = false;
            }
            else
            {
                Mesh.m_bDrawThis = true;
            }
            if ( m_bSActive )
            {
                // Drain is per call, not time-scaled, and uses the decrease rate from the reloaded
                // level data.
                ShieldHealthDecr();
                ShieldStates();
            }
            if ( m_bSActive )
            {
                m_xOwner.Audio.PlayCue( "FXSShield", true );
            }
            else
            {
                m_xOwner.Audio.ReleaseCue( "FXSShield" );
            }
            // Called on every update so that the absorb window resets while the shield is
            // inactive.
            Absorb( p_xState );
            base.Update( p_xState );
        }
        public void ShieldHealthDecr()
        {
            if ( m_bIsActive )
            {
                m_fMaxScale -= xShieldData.fDecreaseRate;
                if ( m_fMaxScale <= 0 )
                {
                    m_bSActive = false;
                    ( ( Player )m_xOwner ).PlayerAbilityComponent.Shield.DeActivate();
                }
            }
        }
        public void ShieldStates()
        {
        }
        public override void Release( )
        {
            // Update and HandleCollision cast m_xOwner, so they must not run after this reference
            // is cleared.
            m_xOwner = null;
            base.Release( );
        }
    }
}
