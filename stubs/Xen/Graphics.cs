// Stand-in for the Xen framework's drawing core (not served by any registry), written from this
// game's calls: a draw target calls CullTest then Draw(DrawState) of each added item, so the game's
// draw code runs; DrawState keeps the stacks the game pushes and pops. Nothing is put on screen:
// the renderer is not rebuilt.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xen
{
	public interface ICuller
	{
		bool TestBox(Vector3 min, Vector3 max);
	}

	public interface ICullable
	{
		bool CullTest(ICuller culler);
	}

	public interface IDraw : ICullable
	{
		void Draw(DrawState state);
	}

	/// <summary>A stack of values the game pushes and pops while it draws.</summary>
	public class StateStack<T>
	{
		private readonly Stack<T> m_axStack = new Stack<T>();

		public T Value { get; set; }

		public void Push(T p_xValue)
		{
			m_axStack.Push(Value);
			Value = p_xValue;
		}

		public void Push()
		{
			m_axStack.Push(Value);
		}

		public void Pop()
		{
			Value = m_axStack.Pop();
		}
	}

	public class WorldMatrixStack : StateStack<Matrix>
	{
		public void PushMultiply(ref Matrix p_mMatrix)
		{
			Push(p_mMatrix * Value);
		}
	}

	public class RenderStateStack : StateStack<Graphics.AlphaBlendState>
	{
		public Graphics.AlphaBlendState CurrentBlendState { get { return Value; } }
	}

	public class DrawState : ICuller
	{
		private readonly Camera.Camera3D m_xCamera;

		internal DrawState(Camera.Camera3D p_xCamera)
		{
			m_xCamera = p_xCamera;
			WorldMatrix = new WorldMatrixStack { Value = Matrix.Identity };
			Shader = new StateStack<Graphics.IShader>();
			RenderState = new RenderStateStack { Value = new Graphics.AlphaBlendState() };
		}

		public WorldMatrixStack WorldMatrix { get; private set; }
		public StateStack<Graphics.IShader> Shader { get; private set; }
		public RenderStateStack RenderState { get; private set; }
		public ICuller Culler { get { return this; } }
		public Camera.Camera3D Camera { get { return m_xCamera; } }

		/// <summary>True where the box is in front of the camera's near plane and inside its view.</summary>
		public bool TestBox(Vector3 p_vMin, Vector3 p_vMax)
		{
			BoundingFrustum xFrustum = new BoundingFrustum(m_xCamera.View * m_xCamera.Projection.ProjectionMatrix);
			return xFrustum.Intersects(new BoundingBox(Vector3.Transform(p_vMin, WorldMatrix.Value), Vector3.Transform(p_vMax, WorldMatrix.Value)));
		}
	}
}

namespace Xen.Graphics
{
	public interface IShader
	{
	}

	public class AlphaBlendState
	{
		public static readonly AlphaBlendState Alpha = new AlphaBlendState { Enabled = true };
		public static readonly AlphaBlendState Additive = new AlphaBlendState { Enabled = true, IsAdditive = true };

		public bool Enabled { get; set; }
		public bool IsAdditive { get; private set; }

		public void SetToAlphaAdditiveBlending()
		{
			IsAdditive = true;
		}
	}

	public class ClearBuffer
	{
		public Color ClearColour { get; set; }
		public bool ClearColourEnabled { get; set; }
	}

	public class DrawTargetScreen
	{
		private readonly List<IDraw> m_axItems = new List<IDraw>();
		private readonly Camera.Camera3D m_xCamera;

		public DrawTargetScreen(Camera.Camera3D p_xCamera)
		{
			m_xCamera = p_xCamera;
			ClearBuffer = new ClearBuffer { ClearColourEnabled = true };
		}

		public ClearBuffer ClearBuffer { get; private set; }
		public Camera.Camera3D Camera { get { return m_xCamera; } }

		public void Add(IDraw p_xItem)
		{
			m_axItems.Add(p_xItem);
		}

		public void Remove(IDraw p_xItem)
		{
			m_axItems.Remove(p_xItem);
		}

		public void Draw(FrameState p_xState)
		{
			if (ClearBuffer.ClearColourEnabled)
				p_xState.Application.GraphicsDevice.Clear(ClearBuffer.ClearColour);
			DrawState xState = new DrawState(m_xCamera);
			foreach (IDraw xItem in m_axItems.ToArray())
			{
				if (xItem.CullTest(xState))
					xItem.Draw(xState);
			}
		}
	}
}

namespace Xen.Camera
{
	public class Projection
	{
		public Projection(float p_fFieldOfView, float p_fNearClip, float p_fFarClip, float p_fAspect)
		{
			FieldOfView = p_fFieldOfView;
			NearClip = p_fNearClip;
			FarClip = p_fFarClip;
			Aspect = p_fAspect;
		}

		public float FieldOfView { get; set; }
		public float NearClip { get; set; }
		public float FarClip { get; set; }
		public float Aspect { get; set; }

		public Matrix ProjectionMatrix
		{
			get { return Matrix.CreatePerspectiveFieldOfView(FieldOfView, Aspect, NearClip, FarClip); }
		}
	}

	public class Camera3D
	{
		public Camera3D(Projection p_xProjection)
		{
			Projection = p_xProjection;
			View = Matrix.Identity;
		}

		public Projection Projection { get; private set; }
		public Matrix View { get; private set; }
		public Vector3 Position { get; private set; }

		public void LookAt(Vector3 p_vLookAt, Vector3 p_vPosition, Vector3 p_vUp)
		{
			Position = p_vPosition;
			View = Matrix.CreateLookAt(p_vPosition, p_vLookAt, p_vUp);
		}

		/// <summary>World position to a position on the target, in pixels from its bottom left corner.</summary>
		public bool ProjectToTarget(ref Vector3 p_vPosition, out Vector2 p_vScreen, Graphics.DrawTargetScreen p_xTarget)
		{
			Vector4 vClip = Vector4.Transform(new Vector4(p_vPosition, 1f), View * Projection.ProjectionMatrix);
			Viewport xViewport = Application.s_xInstance.GraphicsDevice.Viewport;
			p_vScreen = new Vector2((vClip.X / vClip.W * 0.5f + 0.5f) * xViewport.Width, (vClip.Y / vClip.W * 0.5f + 0.5f) * xViewport.Height);
			return vClip.W > 0f;
		}
	}
}
