/*
 * Base game object that holds a list of components with typed shortcuts to them, a list of child
 * entities and an optional lifetime. Every constructed Entity registers in a static list that
 * UpdateAll walks each frame, calling Update and then flushing that entity's queued component
 * releases. Destroy only deactivates an entity and queues it along with its children; UpdateAll
 * releases the queue after the whole pass, so nothing is released while the list is being walked.
 * Release unregisters the entity and releases its children and components. HandleCollision uses
 * the Set helpers to push the lighter of two colliding entities flush against the heavier one's
 * collision box. Static counters feed an optional on-screen entity count.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace LorroBex
{
    public class Entity
    {

        public string m_xStringID;

        /// <summary>
        /// Typed shortcuts filled by AddComponent from each component's Type; if two components of
        /// one type are added, the later one wins here while both stay in m_axComponentList.
        /// </summary>
        protected MeshComponent m_xMesh;
        protected MoveComponent m_xMove;
        protected AudioComponent m_xAudio;
        protected TextureComponent m_xTexture;
        protected ColliderComponent m_xCollider;
        protected TransformComponent m_xTransform;
        protected AnimationComponent m_xAnimation;
        protected ParticleComponent m_xParticleEmitter;
        protected MaterialShaderComponent m_xMaterialShader;
        protected PhysicsComponent m_xPhysics;
        protected BtnLayoutComponent m_xBtnLayout;
        protected AIComponent m_xAI;

        /// <summary>
        /// Set from m_iNrOfEntities at construction; Release decrements that count, so two entities
        /// can receive the same value.
        /// </summary>
        protected int m_iIdx;
        public bool m_bIsActive;

        //Entity lifetime in seconds. If <= -1 then is infinite
        public float fTimeToLive;
        /// <summary>
        /// Seconds lived. It advances only while the entity is active and fTimeToLive is not
        /// exactly -1, since the test is an inequality, and reaching fTimeToLive triggers Destroy.
        /// </summary>
        public float fTimeToLiveTick;

        public EntityType eType;

        public bool bDrawAdditive = true;

        /// <summary>
        /// Incremented in the constructor and decremented in Release.
        /// </summary>
        protected static int m_iNrOfEntities = 0;
        /// <summary>
        /// Entities queued by Destroy; UpdateAll releases them after all updates of the frame.
        /// </summary>
        protected static List<Entity> m_axReleaseEntities = new List<Entity>();
        /// <summary>
        /// Per-entity queue filled by RemoveComponent and DestroyComponent and emptied by
        /// RemoveComponents, which UpdateAll calls right after this entity's Update.
        /// </summary>
        protected List<Component> m_axReleaseComponents = new List<Component>();
        /// <summary>
        /// Every constructed entity in creation order, until Release removes it through
        /// RemoveEntity.
        /// </summary>
        protected static List<Entity> m_axEntityList = new List<Entity>();
        private static cText s_xText = new cText();
        /// <summary>
        /// Incremented in the constructor and decremented in the finalizer, with Interlocked
        /// because finalizers run on their own thread; it therefore counts objects not yet
        /// collected, not objects not yet released.
        /// </summary>
        private static int s_iCounter = 0;
        /// <summary>
        /// High-water mark and last shown value of s_iCounter, used so the debug text is rewritten
        /// only when the count changes.
        /// </summary>
        private static int s_iMaxEnt = 0;
        private static int s_iLastCount = 0;
        /// <summary>
        /// A static initializer, evaluated once from the window size when Entity is first used.
        /// </summary>
        private static Vector2 s_vPos = new Vector2(cGame.s_WindowWidth * 0.5f, cGame.s_WindowHeight * -0.5f);

        protected List<Component> m_axComponentList;
        /// <summary>
        /// Deferred additions and removals applied at the end of Update, so the component list is
        /// never changed while the component loop enumerates it.
        /// </summary>
        protected List<Component> m_axComponentsToBeAdded;
        protected List<Component> m_axComponentsToBeRemoved;

        //All children that are related to this entity ie; robot arm is child of the robot
        protected List<Entity> m_axChildren;

        //The entity that is the base of the entity
        public Entity BaseParent;

        public List<Component> ComponentList { get { return m_axComponentList; } }

        public List<Entity> EntityList { get { return m_axChildren; } }

        public bool IsActive
        {
            get { return m_bIsActive; }
            set { m_bIsActive = value; }
        }
        public TransformComponent Transform { get { return m_xTransform; } }
        public AnimationComponent Animation { get { return m_xAnimation; } }
        public ColliderComponent Collider { get { return m_xCollider; } }
        public MaterialShaderComponent MaterialShader { get { return m_xMaterialShader; } }
        public AudioComponent Audio { get { return m_xAudio; } }
        public MeshComponent Mesh { get { return m_xMesh; } set { m_xMesh = value; } }
        public MoveComponent Move { get { return m_xMove; } }
        public ParticleComponent ParticleEmitter { get { return m_xParticleEmitter; } }
        public PhysicsComponent Physics { get { return m_xPhysics; } }
        public BtnLayoutComponent BtnLayout { get { return m_xBtnLayout; } }
        public AIComponent AI { get { return m_xAI; } }
        public TextureComponent Texture { get { return m_xTexture; } }

        /// <summary>
        /// Starts active with an infinite lifetime of -1 and itself as BaseParent, and registers in
        /// the global list, so UpdateAll updates it with no further call. Each construction also
        /// blanks the shared debug text, which UpdateAll rewrites only when the count changes.
        /// </summary>
        public Entity()
        {
            m_bIsActive = true;
            fTimeToLive = -1;
            fTimeToLiveTick = 0.0f;
            eType = EntityType.Default;
            BaseParent = this;

            m_iIdx = m_iNrOfEntities;
            m_iNrOfEntities++;

            m_axComponentList = new List<Component>();
            m_axComponentsToBeAdded = new List<Component>();
            m_axComponentsToBeRemoved = new List<Component>();
            m_axChildren = new List<Entity>();
            m_axEntityList.Add(this);

            m_bIsActive = true;

            s_xText.Text = "";
            s_xText.Position = s_vPos;
            System.Threading.Interlocked.Increment(ref s_iCounter);
        }

        ~Entity()
        {
            System.Threading.Interlocked.Decrement(ref s_iCounter);
        }

        public static void UpdateAll(Xen.UpdateState p_xState)
        {
            if (cGame.s_bShowEntitiesCount)
            {
                // A new maximum updates both numbers; otherwise the text is rebuilt only if the
                // count moved since the last frame.
                if (s_iMaxEnt < s_iCounter) { s_iMaxEnt = s_iCounter; s_xText.Text = "Entities: " + s_iCounter.ToString() + " Max: " + s_iMaxEnt.ToString(); }
                else if (s_iLastCount != s_iCounter) s_xText.Text = "Entities: " + s_iCounter.ToString() + " Max: " + s_iMaxEnt.ToString();

                s_iLastCount = s_iCounter;
            }

            // Indexed loop because an Update can construct entities, which appends to this list;
            // foreach would throw on that change, while new entries are updated in the same pass.
            // Each entity's queued component releases are flushed right after its own Update.
            for(int i = 0; i < m_axEntityList.Count; ++i)
            {
                m_axEntityList[i].Update(p_xState);
                m_axEntityList[i].RemoveComponents();
            }

            if(m_axReleaseEntities.Count != 0)
            {
                // Released back to front after the whole pass, each one unregistered before its
                // Release; the Count check skips the removal if the Release calls emptied the
                // queue.
                for (int i = m_axReleaseEntities.Count - 1; i >= 0; --i)
                {
                    m_axEntityList.Remove(m_axReleaseEntities[i]);
                    m_axReleaseEntities[i].Release();
  
                    if (m_axReleaseEntities.Count != 0)
                    {
                        m_axReleaseEntities[i] = null;
                        m_axReleaseEntities.RemoveAt(i);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Releases every registered entity whose fTimeToLive is not -1 at once, bypassing the
        /// Destroy queue. Release also unregisters children, so the list can shrink by several
        /// entries, and the index is clamped back inside it on each step.
        /// </summary>
        public static void ReleaseTimedEntities()
        {
            for (int i = m_axEntityList.Count - 1; i >= 0; --i)
            {
                if (i > m_axEntityList.Count - 1)
                    i = m_axEntityList.Count - 1;

                if (m_axEntityList[i].fTimeToLive != -1)
                    m_axEntityList[i].Release();
            }
        }

        public static void RemoveEntity(Entity p_xEntity)
        {
            m_axEntityList.Remove(p_xEntity);

        }

        public virtual void Update(Xen.UpdateState p_xState)
        {
            if(m_bIsActive)
            {
                foreach (Component xComponent in m_axComponentList)
                    xComponent.Update(this, p_xState);

                //If entity has a lifetime
                if (fTimeToLive != -1)
                {
                    // With fTimeToLive 2 and 0.5-second frames, the tick reaches 2 and Destroy
                    // runs on the fourth active update.
                    fTimeToLiveTick += p_xState.DeltaTimeSeconds;
                    if (fTimeToLiveTick >= fTimeToLive)
                        Destroy();
                }
            }

            //Add components at the end of the update loop to avoid threading errors
            if (m_axComponentsToBeAdded.Count != 0)
            {
                // Queued components are added back to front, so queuing A then B leaves B before A
                // in the list and B updates first; this and the removal step run even when the
                // entity is inactive.
                for (int i = m_axComponentsToBeAdded.Count - 1; i >= 0; --i)
                    AddComponent(m_axComponentsToBeAdded[i]);

                m_axComponentsToBeAdded.Clear();
            }

            //Remove components at the end of the update loop to avoid threading errors
            if (m_axComponentsToBeRemoved.Count != 0)
            {
                // Each queued component is released and dropped from the list; null entries are
                // skipped.
                for (int i = m_axComponentsToBeRemoved.Count - 1; i >= 0; --i)
                    if (m_axComponentsToBeRemoved[i] != null) { m_axComponentsToBeRemoved[i].Release(); m_axComponentList.Remove(m_axComponentsToBeRemoved[i]); }

                m_axComponentsToBeRemoved.Clear();
            }
        }

        public static void SaveAnimationPlaybackSpeed()
        {
            foreach (Entity entity in m_axEntityList)
            {
                if (entity.Animation != null)
                {
                    entity.Animation.m_fSavedPlaybackValue = entity.Animation.PlaybackSpeed;
                }
            }
        }

        /// <summary>
        /// true sets every animation's speed to 0; false restores m_fSavedPlaybackValue, so
        /// SaveAnimationPlaybackSpeed must run before pausing or the restored speed is whatever
        /// that field already held.
        /// </summary>
        public static void PauseAnimations(bool p_bPause)
        {
            float fSpeed;
            foreach (Entity entity in m_axEntityList)
            {
                if (entity.Animation != null)
                {
                    if (p_bPause)
                        fSpeed = 0.0f;
                    else
                        fSpeed = entity.Animation.m_fSavedPlaybackValue;

                    entity.Animation.PlaybackSpeed = fSpeed;
                }
            }
        }

        /// <summary>
        /// Use this instead of AddComponent from inside a component update; the component joins at
        /// the end of this entity's Update, not during the enumeration.
        /// </summary>
        public void AddComponentAfterUpdate(Component xComponent)
        {
            m_axComponentsToBeAdded.Add(xComponent);
        }

        /// <summary>
        /// Pending removal, applied with Release at the end of Update; there is no duplicate check.
        /// </summary>
        public void RemoveComponentAfterUpdate(Component xComponent)
        {
            m_axComponentsToBeRemoved.Add(xComponent);
        }

        /// <summary>
        /// Unregisters first, then releases children and components back to front and nulls both
        /// lists, so later AddComponent calls are ignored and Destroy skips children. Components
        /// added through AddComponent sit both in the list and in a typed field, so the typed-field
        /// calls below run Release on them a second time.
        /// </summary>
        public virtual void Release()
        {
            RemoveEntity(this);

            if (m_axChildren != null)
            {
                for (int i = m_axChildren.Count - 1; i >= 0; --i)
                {
                    m_axChildren[i].Release();
                    m_axChildren[i] = null;
                    m_axChildren.RemoveAt(i);
                }

                m_axChildren = null;
            }

            if (m_axComponentList != null)
            {
                for (int i = m_axComponentList.Count - 1; i >= 0; --i)
                {
                    m_axComponentList[i].Release();
                    m_axComponentList[i] = null;
                    m_axComponentList.RemoveAt(i);
                }

                m_axComponentList = null;
            }

            if (m_xMesh != null)
                m_xMesh.Release();

            if (m_xMove != null)
                m_xMove.Release();

            if (m_xAudio != null)
                m_xAudio.Release();

            if (m_xCollider != null)
                m_xCollider.Release();

            if (m_xTransform != null)
                m_xTransform.Release();

            if (m_xAnimation != null)
                m_xAnimation.Release();

            if (m_xParticleEmitter != null)
                m_xParticleEmitter.Release();

            if (m_xMaterialShader != null)
                m_xMaterialShader.Release();

            if (m_xPhysics != null)
                m_xPhysics.Release();

            if (m_xBtnLayout != null)
                m_xBtnLayout.Release();

            if (m_xAI != null)
                m_xAI.Release();

            m_xMesh = null;
            m_xMove = null;
            m_xAudio = null;
            m_xCollider = null;
            m_xTransform = null;
            m_xAnimation = null;
            m_xParticleEmitter = null;
            m_xMaterialShader = null;
            m_xPhysics = null;
            m_xBtnLayout = null;
            m_xAI = null;
            BaseParent = null;

            m_iNrOfEntities--;
        }

        /// <summary>
        /// Queues this entity only once, found by a linear scan of the queue, and deactivates it so
        /// Update skips its components and lifetime until UpdateAll releases it. Children are
        /// destroyed recursively on every call, whether or not this entity was already queued.
        /// </summary>
        public void Destroy()
        {
            //Only queue this object for release once
            bool bAlreadyQueued = false;
            foreach(Entity xEntity in m_axReleaseEntities)
            {
                if (xEntity == this)
                {
                    bAlreadyQueued = true;
                }
            }

            if(!bAlreadyQueued)
            {
                m_axReleaseEntities.Add(this);
                m_bIsActive = false;
            }

            if (m_axChildren != null)
                foreach(Entity xEntity in m_axChildren)
                    xEntity.Destroy();
        }

        //Sets this entity on top of specified entity: ex. A monkey on top of a box
        public void SetFeetOn(Entity p_xFeet, Entity p_xGround)
        {
            // offsetY keeps the gap between the transform and the box bottom: a position Y of 50
            // with a box min Y of 40 gives 10, and a ground box top of 100 moves the position to
            // 110. If the feet entity has a Move, it then follows the ground's Move.
            float offsetY = p_xFeet.Transform.Position.Y - p_xFeet.Collider.CollBox.Min.Y;
            p_xFeet.Transform.SetPosition(p_xFeet.Transform.Position.X, p_xGround.Collider.CollBox.Max.Y + offsetY, p_xFeet.Transform.Position.Z);


            if (p_xFeet.Move != null)
                p_xFeet.Move.FollowEntity(p_xGround.Move);

        }

        public void SetBelow(Entity p_xThis, Entity p_xOther)
        {
            // Puts this box's top at the other box's bottom, keeping the gap between the transform
            // and the top.
            float offsetY = p_xThis.Collider.CollBox.Max.Y - p_xThis.Transform.Position.Y;
            p_xThis.Transform.SetPosition(p_xThis.Transform.Position.X, p_xOther.Collider.CollBox.Min.Y - offsetY, p_xThis.Transform.Position.Z);
        }

        public void SetLeft(Entity p_xThis, Entity p_xOther)
        {
            // Places this box's max X at the other's min X, keeping the transform-to-edge offset;
            // Y and Z are unchanged.
            float offsetX = p_xThis.Collider.CollBox.Max.X - p_xThis.Transform.Position.X;
            p_xThis.Transform.SetPosition(p_xOther.Collider.CollBox.Min.X - offsetX, p_xThis.m_xTransform.Position.Y, p_xThis.Transform.Position.Z);
        }

        public void SetRight(Entity p_xThis, Entity p_xOther)
        {
            // Places this box's min X at the other's max X, keeping the transform-to-edge offset.
            float offsetX = p_xThis.Transform.Position.X - p_xThis.Collider.CollBox.Min.X;
            p_xThis.Transform.SetPosition(p_xOther.Collider.CollBox.Max.X + offsetX, p_xThis.m_xTransform.Position.Y, p_xThis.Transform.Position.Z);
        }

        public void SetFront(Entity p_xThis, Entity p_xOther)
        {
            // Places this box's max Z at the other's min Z; SetBack below does the mirror case
            // with min Z against max Z.
            float offsetZ = p_xThis.Collider.CollBox.Max.Z - p_xThis.Transform.Position.Z;
            p_xThis.Transform.SetPosition(p_xThis.Transform.Position.X, p_xThis.m_xTransform.Position.Y, p_xOther.Collider.CollBox.Min.Z - offsetZ);
        }

        public void SetBack(Entity p_xThis, Entity p_xOther)
        {
            float offsetZ = p_xThis.Transform.Position.Z - p_xThis.Collider.CollBox.Min.Z;
            p_xThis.Transform.SetPosition(p_xThis.Transform.Position.X, p_xThis.m_xTransform.Position.Y, p_xOther.Collider.CollBox.Max.Z + offsetZ);
        }

        /// <summary>
        /// Moves only the entity with the strictly lower iCollisionWeight, so equal weights or any
        /// trigger collider leave both in place. All side tests are evaluated first and then
        /// applied in a fixed priority: feet, below, left, right, front, back, with standing on top
        /// as the fallback.
        /// </summary>
        public virtual void HandleCollision(Entity p_xEntity)
        {
            //Do not handle collision if object is triggerable
            if (m_xCollider.bTrigger || p_xEntity.Collider.bTrigger) return;

            if (m_xCollider.iCollisionWeight < p_xEntity.Collider.iCollisionWeight)
            {
                bool feet = false;

                float margin = m_xCollider.fStepUpOnMargin;
                // Step-up test: with an fStepUpOnMargin of 15 and the other box's top at 100, it
                // passes when this box's bottom is above 75.
                if (m_xCollider.CollBox.Min.Y + 10 > p_xEntity.Collider.CollBox.Max.Y - margin) feet = true;

                bool below = false;
                margin = 10f;
                if (m_xCollider.CollBox.Max.Y < p_xEntity.Collider.CollBox.Min.Y + margin) below = true;

                bool left = false;
                margin = 5f;
                // The left and right margins shift inward from the other box's edges, while the
                // front and back margins shift outward.
                if (m_xCollider.CollBox.Min.X < p_xEntity.Collider.CollBox.Min.X + margin) left = true;

                bool right = false;
                margin = 5f;
                if (m_xCollider.CollBox.Max.X > p_xEntity.Collider.CollBox.Max.X - margin) right = true;

                bool back = false;
                margin = 5f;
                if (m_xCollider.CollBox.Max.Z > p_xEntity.Collider.CollBox.Max.Z + margin) back = true;

                bool front = false;
                margin = 5f;
                if (m_xCollider.CollBox.Min.Z < p_xEntity.Collider.CollBox.Min.Z - margin) front = true;

                
                if (feet) { SetFeetOn(this, p_xEntity); return; }

                if (below) { SetBelow(this, p_xEntity); return; }

                if (left) { SetLeft(this, p_xEntity); return; }
                if (right) { SetRight(this, p_xEntity); return; }

                if (front) { SetFront(this, p_xEntity); return; }
                if (back) { SetBack(this, p_xEntity); return; }

                SetFeetOn(this, p_xEntity);
            }
        }

        public virtual void AddComponent(Component xComponent)
        {
            // Appends and caches the component by its Type; once Release has nulled the list, the
            // call does nothing.
            if (m_axComponentList != null)
            {
                m_axComponentList.Add(xComponent);

                if (xComponent.Type == ComponentType.Transform)
                    m_xTransform = (TransformComponent)xComponent;

                if (xComponent.Type == ComponentType.Animation)
                    m_xAnimation = (AnimationComponent)xComponent;

                if (xComponent.Type == ComponentType.Collider)
                    m_xCollider = (ColliderComponent)xComponent;

                if (xComponent.Type == ComponentType.MaterialShader)
                    m_xMaterialShader = (MaterialShaderComponent)xComponent;

                if (xComponent.Type == ComponentType.Audio)
                    m_xAudio = (AudioComponent)xComponent;

                if (xComponent.Type == ComponentType.Mesh)
                    m_xMesh = (MeshComponent)xComponent;

                if (xComponent.Type == ComponentType.Move)
                    m_xMove = (MoveComponent)xComponent;

                if (xComponent.Type == ComponentType.ParticleEmitter)
                    m_xParticleEmitter = (ParticleComponent)xComponent;

                if (xComponent.Type == ComponentType.Physics)
                    m_xPhysics = (PhysicsComponent)xComponent;

                if (xComponent.Type == ComponentType.BtnLayout)
                    m_xBtnLayout = (BtnLayoutComponent)xComponent;

                if (xComponent.Type == ComponentType.AIComponent)
                    m_xAI = (AIComponent)xComponent;

                if (xComponent.Type == ComponentType.Texture)
                    m_xTexture = (TextureComponent)xComponent;
            }
        }

        public void RemoveComponent(Component xComponent)
        {
            // Queues without a duplicate check, so queuing the same component twice makes
            // RemoveComponents release it twice; DestroyComponent checks first.
            m_axReleaseComponents.Add(xComponent);
        }

        public void RemoveComponents()
        {
            // Called by UpdateAll after this entity's Update; releases back to front and drops
            // each component from the list.
            if(m_axReleaseComponents.Count != 0)
            {
                for (int i = m_axReleaseComponents.Count - 1; i >= 0; --i)
                {
                    m_axReleaseComponents[i].Release();
                    m_axComponentList.Remove(m_axReleaseComponents[i]);
                }

                m_axReleaseComponents.Clear();
            }
        }

        public void DestroyComponent(Component p_xComponent)
        {
            //Only queue this component for release once
            bool bAlreadyQueued = false;
            foreach (Component xComponent in m_axReleaseComponents)
            {
                if (xComponent == p_xComponent)
                {
                    bAlreadyQueued = true;
                }
            }

            if (!bAlreadyQueued)
            {
                m_axReleaseComponents.Add(p_xComponent);
            }
        }

        public Component GetComponent(ComponentType xType)
        {
            // Returns the first match in insertion order, or null.
            foreach (Component xComponent in m_axComponentList)
                if (xComponent.Type == xType) return xComponent;

            return null;
        }

        public List<Component> GetComponents(ComponentType xType)
        {
            // Always a new list, empty when nothing matches.
            List<Component> axList = new List<Component>();

            foreach (Component xComponent in m_axComponentList)
                if (xComponent.Type == xType) axList.Add(xComponent);

            return axList;
        }


        public Component GetComponentInChildren(ComponentType xType)
        {
            // Searches direct children only, not grandchildren, returning the first match in child
            // order and then component order.
            foreach(Entity xEntity in m_axChildren)
                foreach (Component xComponent in xEntity.ComponentList)
                    if (xComponent.Type == xType) return xComponent;

            return null;
        }

        public List<Component> GetComponentsInChildren(ComponentType xType)
        {
            List<Component> axList = new List<Component>();

            foreach(Entity xEntity in m_axChildren)
                foreach (Component xComponent in xEntity.ComponentList)
                    if (xComponent.Type == xType) axList.Add(xComponent);

            return axList;
        }

        /// <summary>
        /// Returns true if position is outside of world bounds
        /// </summary>
        public virtual bool CheckWorldBounds()
        {
            // Only X and Z are tested: more than 5200 from the world centre in X or 3000 in Z
            // deactivates the entity without queuing a release and returns true; with no transform
            // it returns false.
            if (m_xTransform != null)
            {
                //Check if outside of world bounds (levels)
                if (System.Math.Abs(m_xTransform.Position.X - cLevel.s_xWorldBounds.vCenter.X) > 5200 ||
                   System.Math.Abs(m_xTransform.Position.Z - cLevel.s_xWorldBounds.vCenter.Z) > 3000)
                {
                    m_bIsActive = false;
                    return true;
                }
            }

            return false;
        }

        public virtual void KillXYZ()
        {
            
        }
    }
}
