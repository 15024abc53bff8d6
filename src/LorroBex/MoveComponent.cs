/*
 * Moves an entity each frame through three separate inputs. Velocity is persistent and scaled by
 * Speed and a frame-rate factor. AddVelocity is a one-shot push scaled by Speed and cleared after
 * use. Follow is a raw offset, also cleared after use. MoveTo sets Velocity toward a target and
 * counts down the remaining distance, snapping to the target when the distance is used up.
 * RotateToAdd turns the entity by a fixed step each frame until a per-axis budget runs out. The
 * two *Done flags are true only during the frame their motion finished, because Move clears them
 * at its start.
 */
using System;
using Xen;
using Xen.Ex.Graphics;
using Xen.Graphics;
using Xen.Camera;
using Xen.Ex.Graphics.Content;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MCoreInput = Microsoft.Xna.Framework.Input;

namespace LorroBex
{
    #region MOVECOMPONENT
    public class MoveComponent : Component
    {
        #region Variables

        private Vector3 m_vAddVelocity;
        private Vector3 m_vVelocity;
        /// <summary>
        /// 1 outside gameplay; during gameplay it is DeltaTimeSeconds * 60, so 60 fps gives 1 and
        /// 30 fps gives 2.
        /// </summary>
        private float m_fFrameScale = 1.0f;
        private Vector3 m_vFollow;
        private float m_fSpeed;

        public bool m_bMoveToActive;
        private bool m_bStopWhenReached;
        /// <summary>
        /// Remaining MoveTo distance. It drops by Speed once per Move call.
        /// </summary>
        public float m_fMoveToTravelDistanceLeft;
        private Vector3 m_vMoveToPosition;
        private Vector3 m_vLastVelocityNotZero;

        public bool bRotateToActive;
        public bool bMoveToOnMoveToDone;
        private Vector3 m_vRotateToAdd;
        private Vector3 m_vRotateToRotationLeft;
        public bool bRotateToOnRotationDone;

        public bool bEnabled;

        #endregion

        #region Constructors

        public MoveComponent(Entity p_xParent, float fSpeed)
        {
            bEnabled = true;
            m_xParent = p_xParent;
            m_fSpeed = fSpeed;
            m_xType = ComponentType.Move;

            m_vVelocity = new Vector3();

            m_vVelocity = Vector3.Zero;
            m_vAddVelocity = Vector3.Zero;
            m_vFollow = Vector3.Zero;
            m_fMoveToTravelDistanceLeft = 0.0f;
            m_vMoveToPosition = Vector3.Zero;
            m_bMoveToActive = false;
            m_bStopWhenReached = true;

            bRotateToActive = false;
            m_vRotateToAdd = Vector3.Zero;
            m_vRotateToRotationLeft = Vector3.Zero;
            bRotateToOnRotationDone = false;

            bMoveToOnMoveToDone = false;

        }

        /// <summary>
        /// Returns the component to its just-built state and also clears LastVelocityNotZero. Speed
        /// and bEnabled are kept.
        /// </summary>
        public void ResetAllValues()
        {
            m_vVelocity = Vector3.Zero;
            m_vAddVelocity = Vector3.Zero;
            m_vFollow = Vector3.Zero;
            m_fMoveToTravelDistanceLeft = 0.0f;
            m_vMoveToPosition = Vector3.Zero;
            m_bMoveToActive = false;
            m_bStopWhenReached = true;

            bRotateToActive = false;
            m_vRotateToAdd = Vector3.Zero;
            m_vRotateToRotationLeft = Vector3.Zero;
            bRotateToOnRotationDone = false;

            bMoveToOnMoveToDone = false;
            m_vLastVelocityNotZero = Vector3.Zero;
        }
        #endregion

        #region UpdateMethods

        public override void Update(Entity p_xEntity, UpdateState p_xState)
        {
            if (!bEnabled)
            {
                return;
            }

            m_fFrameScale = 1.0f;
            if (State.GetGameState() == State.GameState.GamePlay)
            {
                // Scales velocity movement so the distance covered per second is the same at any
                // frame rate. For example, DeltaTimeSeconds 0.0333 gives about 2.
                m_fFrameScale = p_xState.DeltaTimeSeconds * 60;
            }

            Move();
        }

        public void Move()
        {
            bRotateToOnRotationDone = false;
            #region UpdateRotationto
            // The remaining budget is reduced after the step is applied, and completion is tested
            // before that reduction. With 1.0 remaining and a step of 0.4, the rotation is applied
            // on frames 1 to 3 (1.0, 0.6, 0.2, then -0.2 left), and the done flag rises on frame
            // 4. The total turn is 1.2.
            if (bRotateToActive)
            {
                if (m_vRotateToRotationLeft.X > 0)
                {
                    m_xParent.Transform.SetRotationX(m_xParent.Transform.Rotation.X + m_vRotateToAdd.X);
                }
                if (m_vRotateToRotationLeft.Y > 0)
                {
                    m_xParent.Transform.SetRotationY(m_xParent.Transform.Rotation.Y + m_vRotateToAdd.Y);
                }
                if (m_vRotateToRotationLeft.Z > 0)
                {
                    m_xParent.Transform.SetRotationZ(m_xParent.Transform.Rotation.Z + m_vRotateToAdd.Z);
                }
                    

                // Every axis must be used up, including axes that started at or below zero, before
                // the rotation counts as done.
                if (m_vRotateToRotationLeft.X <= 0 && m_vRotateToRotationLeft.Y <= 0 && m_vRotateToRotationLeft.Z <= 0)
                {
                    bRotateToActive = false;
                    bRotateToOnRotationDone = true;
                }

                m_vRotateToRotationLeft.X -= Math.Abs(m_vRotateToAdd.X);
                m_vRotateToRotationLeft.Y -= Math.Abs(m_vRotateToAdd.Y);
                m_vRotateToRotationLeft.Z -= Math.Abs(m_vRotateToAdd.Z);
 
            }
            #endregion

            bMoveToOnMoveToDone = false;
            #region MoveToUpdate
            // The distance drops by Speed without the frame scale. For example, 100 units at Speed
            // 8 reaches 4 after 12 frames and snaps on frame 13.
            if (m_bMoveToActive && m_fMoveToTravelDistanceLeft >= 0)
            {
                m_fMoveToTravelDistanceLeft -= m_fSpeed;
                if (m_fMoveToTravelDistanceLeft <= 0)
                {
                    // Both paths snap to the target. Only the stopping path zeroes Velocity;
                    // otherwise the entity keeps moving the same way after arriving, starting
                    // later in this same call.
                    if (m_bStopWhenReached)
                    {
                        m_xParent.Transform.Position = m_vMoveToPosition;
                        m_vVelocity = Vector3.Zero;
                        m_bMoveToActive = false;
                        bMoveToOnMoveToDone = true;
                    }
                    else
                    {
                        m_xParent.Transform.Position = m_vMoveToPosition;
                        m_bMoveToActive = false;
                        bMoveToOnMoveToDone = true;
                    }
                }
            }
            #endregion
            #region MovementSpeed
            // AddVelocity is consumed once, scaled by Speed but not by the frame factor. Only its
            // X component is tested for NaN before it is used.
            if (m_vAddVelocity != Vector3.Zero && !float.IsNaN(m_vAddVelocity.X))
            {
                // OldPosition is saved before each position change, which keeps the previous
                // position available to other code.
                this.m_xParent.Transform.OldPosition = this.m_xParent.Transform.Position;

                m_xParent.Transform.SetPosition(m_xParent.Transform.Position + (m_vAddVelocity * m_fSpeed));
                m_vLastVelocityNotZero = m_vAddVelocity;
                m_vAddVelocity = Vector3.Zero;
            }

            if (m_vVelocity != Vector3.Zero)
            {
                this.m_xParent.Transform.OldPosition = this.m_xParent.Transform.Position;
                m_xParent.Transform.SetPosition(m_xParent.Transform.Position + (m_vVelocity * m_fSpeed * m_fFrameScale));
                m_vLastVelocityNotZero = m_vVelocity;
            }

            // Follow is added unscaled and then cleared, so it must be set again every frame to
            // keep tracking.
            if (m_vFollow != Vector3.Zero)
            {
                m_xParent.Transform.Position += m_vFollow;
                m_vFollow = Vector3.Zero;
            }
            #endregion
        }

        #endregion

        #region Properties

        public Vector3 Velocity
        {
            get { return m_vVelocity; }
            set { m_vVelocity = value; }
        }

        public Vector3 AddVelocity
        {
            get { return m_vAddVelocity; }
            set { m_vAddVelocity = value; }
        }

        public Vector3 Follow
        {
            get { return m_vFollow; }
            set { m_vFollow = value; }
        }

        public float Speed
        {
            get { return m_fSpeed; }
            set { m_fSpeed = value; }
        }

        public Vector3 LastVelocityNotZero
        {
            get { return m_vLastVelocityNotZero; }
            set { m_vLastVelocityNotZero = value; }
        }
        #endregion

        #region Methods


        public void SetVelocityX(float fValue)
        {
            m_vVelocity.X = fValue;
        }

        public void SetVelocityY(float fValue)
        {
            m_vVelocity.Y = fValue;
        }

        public void SetVelocityZ(float fValue)
        {
            m_vVelocity.Z = fValue;
        }


        public void AddVelocityX(float fValue)
        {
            m_vAddVelocity.X += fValue;
        }
        public void AddVelocityY(float fValue)
        {
            m_vAddVelocity.Y += fValue;
        }
        public void AddVelocityZ(float fValue)
        {
            m_vAddVelocity.Z += fValue;
        }

        /// <summary>
        /// Ignored while a MoveTo is already running, unless p_bIgnoreActive is set. It is also
        /// ignored when the entity already sits on the target.
        /// </summary>
        public void MoveTo(Vector3 p_vToPosition, bool p_bStopWhenReached, bool p_bIgnoreActive = false)
        {
            if (m_bMoveToActive && !p_bIgnoreActive)
            {
                return;
            }

            if(m_xParent.Transform.Position == p_vToPosition)
            {
                return;
            }

            m_bMoveToActive = true;
            m_vMoveToPosition = p_vToPosition;
            // The new Velocity is the negated result of cMath.GetForwardVector(current, target).
            // The countdown uses the full distance between the two points.
            Velocity = -cMath.GetForwardVector(m_xParent.Transform.Position, p_vToPosition);
            m_fMoveToTravelDistanceLeft = cMath.GetDistanceBetweenPoints(m_xParent.Transform.Position, p_vToPosition);
            m_bStopWhenReached = p_bStopWhenReached;
        }

        /// <summary>
        /// p_vRotation is the per-axis budget still to turn. p_vRotateToAdd is the step added each
        /// frame, and its sign sets the direction. An axis whose budget is 0 or less is not
        /// rotated.
        /// </summary>
        public void RotateToAdd(Vector3 p_vRotation, Vector3 p_vRotateToAdd, bool p_bIgnoreActive)
        {
            if (bRotateToActive && !p_bIgnoreActive)
            {
                return;
            }

            bRotateToActive = true;
            m_vRotateToRotationLeft = p_vRotation;

            m_vRotateToAdd = p_vRotateToAdd;
        }

        /// <summary>
        /// Copies the other mover's combined velocity times its Speed as this frame's offset. For
        /// example, Velocity (1,0,0), AddVelocity (0.5,0,0) and Speed 4 give (6,0,0). The other
        /// mover's frame scale is not included.
        /// </summary>
        public void FollowEntity(MoveComponent p_xMove)
        {
            if (p_xMove != null)
            {
                m_vFollow = new Vector3((p_xMove.Velocity.X + p_xMove.AddVelocity.X) * p_xMove.Speed,
                                        (p_xMove.Velocity.Y + p_xMove.AddVelocity.Y) * p_xMove.Speed,
                                        (p_xMove.Velocity.Z + p_xMove.AddVelocity.Z) * p_xMove.Speed);
            }
        }

        /// <summary>
        /// Reverses both the persistent and the pending one-shot velocity. Follow and any MoveTo
        /// countdown are left as they are.
        /// </summary>
        public void InvertVelocity()
        {
            Velocity = -Velocity;
            AddVelocity = -AddVelocity;
        }
        #endregion

        #region DESTRUCTORS

        public override void Release()
        {
            base.Release();
        }

        #endregion
    }

    #endregion
}
