/*
 * Gives an entity an axis-aligned collision box that follows its position, and tests every
 * registered collider against the others. The box's local extents come from the first mesh's
 * bounds or from constructor offsets, scaled by the entity's scale before Init builds the world
 * box. Each collider is kept in a shared static list, is drawn to the screen target and uses its
 * box for culling; Release undoes both. Update recomputes the world box every tick, and
 * CheckCollisionAll notifies both entities of each overlapping active pair.
 */
using System;
using Microsoft.Xna.Framework;
using Xen;
using Xen.Ex.Geometry;

namespace LorroBex
{
	public class ColliderComponent : Component, IDraw, ICullable
	{
		private const Boolean bDraw = true;
		
		private BoundingBox m_xCollBox;
		private Vector3 m_vTempPositionOffset, m_vMinPositionOffset, m_vMaxPositionOffset;
		private Vector3 m_vMinCollboxOriginal, m_vMaxCollboxOriginal;
		
		public Boolean bTrigger;
		public int iCollisionWeight;
		public float fStepUpOnMargin;

		private Cube m_xCollBoxRender;

		public string sID;

		public static System.Collections.Generic.List<ColliderComponent> m_axColliderComponents;

		#region Constructors
		/// <summary>
		/// Local bounds come from the first mesh's static bounds; without a mesh they stay zero, so
		/// the box collapses to the entity's position.
		/// </summary>
		public ColliderComponent(Entity p_xParent)
		{
			m_xParent = p_xParent;
			if (m_xParent.Mesh != null)
			{
				m_vMinCollboxOriginal = m_xParent.Mesh.Model.ModelData.Meshes[0].StaticBounds.Minimum;
				m_vMaxCollboxOriginal = m_xParent.Mesh.Model.ModelData.Meshes[0].StaticBounds.Maximum;
			}

			SetCollboxScale(m_xParent.Transform.Scale);

			this.Init();
		}

		/// <summary>
		/// Symmetric box: an offset of (10,20,10) gives local bounds from (-10,-20,-10) to
		/// (10,20,10) before scaling.
		/// </summary>
		public ColliderComponent(Entity p_xParent, Vector3 p_vOffset)
		{
			m_xParent = p_xParent;
			m_vMinCollboxOriginal = -p_vOffset;
			m_vMaxCollboxOriginal = p_vOffset;

			SetCollboxScale(m_xParent.Transform.Scale);

			this.Init();
		}

		public ColliderComponent(Entity p_xParent, Vector3 p_vMinOffset, Vector3 p_vMaxOffset)
		{
			m_xParent = p_xParent;
			m_vMinCollboxOriginal = p_vMinOffset;
			m_vMaxCollboxOriginal = p_vMaxOffset;

			// Geometry entities get a wider box, 60 more on each Z side and 30 on each X side, so
			// a minimum Z of -5 becomes -65.
			if (m_xParent.eType == EntityType.Geometry)
			{
				m_vMinCollboxOriginal.Z -= 60.0f;
				m_vMaxCollboxOriginal.Z += 60.0f;

				m_vMinCollboxOriginal.X -= 30.0f;
				m_vMaxCollboxOriginal.X += 30.0f;
			}
			

			SetCollboxScale(m_xParent.Transform.Scale);

			this.Init();
		}
		#endregion

		/// <summary>
		/// Must run after SetCollboxScale, because UpdateBoundingBox reads the scaled offsets; the
		/// static list must already exist when it is called.
		/// </summary>
		public void Init()
		{
			m_xType = ComponentType.Collider;

			m_vTempPositionOffset = Vector3.Zero;

			this.bTrigger = false;
			this.iCollisionWeight = 50;
			fStepUpOnMargin = 20.0f;

			m_xCollBox = new BoundingBox();
			this.UpdateBoundingBox();

			m_xCollBoxRender = new Cube(m_vMinPositionOffset, m_vMaxPositionOffset);
			cGame.s_xDrawTargetScreen.Add(this);

			m_axColliderComponents.Add(this);
		}

		/// <summary>
		/// Scaling is per component: an original maximum of (2,4,2) with scale (3,1,1) gives
		/// (6,4,2). The world box only changes on the next UpdateBoundingBox.
		/// </summary>
		public void SetCollboxScale(Vector3 vScale)
		{
			m_vMinPositionOffset = m_vMinCollboxOriginal * vScale;
			m_vMaxPositionOffset = m_vMaxCollboxOriginal * vScale;

			m_xCollBoxRender = new Cube(m_vMinPositionOffset, m_vMaxPositionOffset);
		}

		public override void Release()
		{
			cGame.s_xDrawTargetScreen.Remove(this);
			m_axColliderComponents.Remove(this);
			m_xCollBoxRender = null;

			base.Release();
		}

		#region Static Functions

		/// <summary>
		/// Starting j at i + 1 tests each pair once, so 4 colliders give 6 tests; CheckCollision
		/// then notifies both sides.
		/// </summary>
		public static void CheckCollisionAll()
		{
			for (int i = 0; i < m_axColliderComponents.Count; i++)
			{
				for (int j = i + 1; j < m_axColliderComponents.Count; j++)
				{
					if (m_axColliderComponents[i].m_xParent.m_bIsActive && m_axColliderComponents[j].m_xParent.m_bIsActive)
						m_axColliderComponents[i].CheckCollision(m_axColliderComponents[j]);
				}
			}
		}

		public void CheckCollision(ColliderComponent p_xCollider)
		{
			// Reads the other collider's current box, so both should have been refreshed by Update
			// this tick.
			if (m_xCollBox.Intersects(p_xCollider.CollBox))
			{
				m_xParent.HandleCollision(p_xCollider.m_xParent);
				p_xCollider.m_xParent.HandleCollision(m_xParent);
			}
		}
		#endregion

		public override void Update(Entity xEntity, UpdateState p_xState)
		{
			this.UpdateBoundingBox();
			
			base.Update(xEntity, p_xState);
		}

		/// <summary>
		/// The offset persists until set again and takes effect on the next UpdateBoundingBox.
		/// </summary>
		public void SetTempOffset(Vector3 p_vOffset)
		{
			m_vTempPositionOffset = p_vOffset;
		}

		#region Draw Functions

		public void Draw(DrawState state)
		{

		}

		public Boolean CullTest(Xen.ICuller culler)
		{
			return culler.TestBox(m_xCollBox.Min, m_xCollBox.Max);
		}

		#endregion

		public void UpdateBoundingBox()
		{
			// For a child entity, a missing transform on it or its base parent skips the update
			// and the box keeps its last values.
			if (m_xParent.BaseParent != null)
			{
				if (m_xParent.Transform == null || m_xParent.BaseParent.Transform == null)
					return;
			}
		  // Position (100,0,0), minimum offset (-10,0,-10) and temporary offset (0,5,0) give a
		  // minimum of (90,5,-10).
		  m_xCollBox.Min = m_xParent.Transform.Position + m_vMinPositionOffset + m_vTempPositionOffset;
			m_xCollBox.Max = m_xParent.Transform.Position + m_vMaxPositionOffset + m_vTempPositionOffset;
		}

		public void UpdateRotation()
		{
			float fAngle = m_xParent.Transform.Rotation.Y;
		}

		public BoundingBox CollBox { get { return m_xCollBox; } set { m_xCollBox = value; } }
		/// <summary>
		/// Setting either offset replaces the scaled value directly, and the next SetCollboxScale
		/// overwrites it.
		/// </summary>
		public Vector3 MaxOffset { get { return m_vMaxPositionOffset; } set { m_vMaxPositionOffset = value; } }
		public Vector3 MinOffset { get { return m_vMinPositionOffset; } set { m_vMinPositionOffset = value; } }
	}
}
