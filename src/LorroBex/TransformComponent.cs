/*
 * Holds an entity's position, previous position, scale and rotation, and keeps a world matrix in
 * step with them. A change to rotation or scale rebuilds the whole matrix from yaw, pitch and roll
 * times scale, then writes the translation back. A change to position only overwrites the
 * translation row. Every position setter first copies the current position into OldPosition, so it
 * holds the value from before the latest single change. The forward vector is stored apart from
 * rotation and kept at unit length.
 */
using System;
using Microsoft.Xna.Framework;

namespace LorroBex
{
    public class TransformComponent : Component
    {
        /// <summary>
        /// Rotation is held in degrees: X is pitch, Y is yaw and Z is roll.
        /// </summary>
        private Vector3 m_vPosition,
                        m_vOldPosition,
                        m_vScale,
                        m_vRotation;
        private Matrix m_mWorldMatrix;
        private Vector3 m_vForwardVector;

        public TransformComponent( Entity xEntity, Vector3 p_vPosition )
        {
            m_xParent = xEntity;
            m_xType = ComponentType.Transform;

            m_mWorldMatrix = new Matrix( );

            m_vPosition = new Vector3( p_vPosition.X, p_vPosition.Y, p_vPosition.Z );
            m_vOldPosition = new Vector3( p_vPosition.X, p_vPosition.Y, p_vPosition.Z );
            m_vScale = Vector3.One;
            m_vRotation = Vector3.Zero;

            // new Matrix() is all zeros and UpdateTranslation writes only the translation row, so
            // the rotation and scale part has to be built here first.
            UpdateRotationScale( );
        }

        #region properties
        public Matrix WorldMatrix
        {
            get { return m_mWorldMatrix; }
        }
        #endregion

        #region methods

        public void Update( Entity xEntity, float fDeltaTime )
        { }

        public void UpdateTranslation( )
        {
            // Only the fourth row, which holds translation in XNA's row-vector layout, is written,
            // so the rotation and scale already in the matrix are kept.
            m_mWorldMatrix.M41 = m_vPosition.X;
            m_mWorldMatrix.M42 = m_vPosition.Y;
            m_mWorldMatrix.M43 = m_vPosition.Z;
        }

        public void UpdateRotationScale( )
        {
            // Angles are converted from degrees, so a yaw of 90 becomes π/2. Rebuilding the matrix
            // discards the translation, which is why UpdateTranslation runs next.
            m_mWorldMatrix = Matrix.CreateFromYawPitchRoll( MathHelper.ToRadians( m_vRotation.Y ), MathHelper.ToRadians( m_vRotation.X ), MathHelper.ToRadians( m_vRotation.Z ) ) * Matrix.CreateScale( m_vScale );

            UpdateTranslation( );
        }
        #endregion

        #region encapsulation
        public Vector3 Position
        {
            // Vector3 is a struct, so this returns a copy; assigning one component through it does
            // not compile, so use SetX, SetY or SetZ.
            get { return m_vPosition; }
            set { SetPosition( value.X, value.Y, value.Z ); }
        }

        public Vector3 OldPosition
        {
            get { return m_vOldPosition; }
            set { m_vOldPosition = value; }
        }

        public void SetPosition( float fX, float fY, float fZ )
        {
            // Each call overwrites OldPosition. SetX followed by SetY leaves OldPosition holding
            // the new X, while the Position setter comes through here and counts as one change.
            m_vOldPosition = m_vPosition;

            m_vPosition.X = fX;
            m_vPosition.Y = fY;
            m_vPosition.Z = fZ;

            UpdateTranslation( );
        }

        public void SetPosition( Vector3 vPosition )
        {
            SetPosition( vPosition.X, vPosition.Y, vPosition.Z );
        }

        public void SetX( float fValue )
        {
            m_vOldPosition = m_vPosition;

            m_vPosition.X = fValue;
            UpdateTranslation( );
        }

        public void SetY( float fValue )
        {
            m_vOldPosition = m_vPosition;

            m_vPosition.Y = fValue;
            UpdateTranslation( );
        }

        public void SetZ( float fValue )
        {
            m_vOldPosition = m_vPosition;

            m_vPosition.Z = fValue;
            UpdateTranslation( );
        }

        /// <summary>
        /// Scale changes leave OldPosition untouched and rebuild the whole matrix.
        /// </summary>
        public Vector3 Scale
        {
            get { return m_vScale; }
            set { SetScale( value ); }
        }

        public void SetScale( float fX, float fY, float fZ )
        {
            m_vScale.X = fX;
            m_vScale.Y = fY;
            m_vScale.Z = fZ;

            UpdateRotationScale( );
        }

        public void SetScale( Vector3 vScale )
        {
            SetScale( vScale.X, vScale.Y, vScale.Z );
        }

        public void SetScaleX( float fValue )
        {
            m_vScale.X = fValue;
            UpdateRotationScale( );
        }

        public void SetScaleY( float fValue )
        {
            m_vScale.Y = fValue;
            UpdateRotationScale( );
        }

        public void SetScaleZ( float fValue )
        {
            m_vScale.Z = fValue;
            UpdateRotationScale( );
        }

        public Vector3 Rotation
        {
            get { return m_vRotation; }
            set { SetRotation( value ); }
        }

        public void SetRotation( float fX, float fY, float fZ )
        {
            m_vRotation.X = fX;
            m_vRotation.Y = fY;
            m_vRotation.Z = fZ;

            UpdateRotationScale( );
        }

        public void SetRotation( Vector3 vRotation )
        {
            SetRotation( vRotation.X, vRotation.Y, vRotation.Z );
        }

        public void SetRotationX( float fValue )
        {
            m_vRotation.X = fValue;
            UpdateRotationScale( );
        }

        public void SetRotationY( float fValue )
        {
            m_vRotation.Y = fValue;
            UpdateRotationScale( );
        }

        public void SetRotationZ( float fValue )
        {
            m_vRotation.Z = fValue;
            UpdateRotationScale( );
        }

        #endregion

        public override void Release( )
        {
            base.Release( );
        }


        /// <summary>
        /// Set on its own and not derived from Rotation; the setter normalizes, so (3, 0, 4) is
        /// stored as (0.6, 0, 0.8).
        /// </summary>
        public Vector3 ForwardVector
        {
            get { return m_vForwardVector; }
            set 
            { 
                m_vForwardVector = value;
                m_vForwardVector.Normalize( );
            }
        }
    }
}
