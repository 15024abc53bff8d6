// Stand-in for the Xen framework's Application (not served by any registry), written from this game's
// calls on top of MonoGame: the game loop runs SetupGraphicsDeviceManager, Initialise,
// InitialisePlayerInput, the loads of registered content owners, then each tick input ->
// UpdateManager items -> Update(UpdateState), and each draw Frame(FrameState).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xen
{
	public abstract class Application : Game, IContentOwner
	{
		private readonly GraphicsDeviceManager m_xGraphics;
		private readonly UpdateManager m_xUpdateManager = new UpdateManager();
		private Input.PlayerInputCollection m_xPlayerInput;
		private Microsoft.Xna.Framework.GamerServices.GamerServicesComponent m_xGamerServices;
		private UpdateState m_xUpdateState;
		private FrameState m_xFrameState;
		internal static Application s_xInstance;

		protected Application()
		{
			s_xInstance = this;
			m_xGraphics = new GraphicsDeviceManager(this);
			RenderTargetUsage eUsage = RenderTargetUsage.DiscardContents;
			SetupGraphicsDeviceManager(m_xGraphics, ref eUsage);
			// the stand-in draws no 3D scene, and a virtual display (Xvfb) offers no multisampled GL visual
			m_xGraphics.PreferMultiSampling = false;
		}

		public UpdateManager UpdateManager { get { return m_xUpdateManager; } }
		public Microsoft.Xna.Framework.GamerServices.GamerServicesComponent GamerServices { get { return m_xGamerServices; } }
		public Input.PlayerInputCollection PlayerInput { get { return m_xPlayerInput; } }

		protected virtual bool ApplicationRequiresGamerServices { get { return false; } }

		protected virtual void SetupGraphicsDeviceManager(GraphicsDeviceManager graphics, ref RenderTargetUsage presentation)
		{
		}

		protected abstract void Initialise();
		protected virtual void InitialisePlayerInput(Input.PlayerInputCollection playerInput) { }
		protected virtual void LoadContent(ContentState state) { }
		protected abstract void Update(UpdateState state);
		protected abstract void Frame(FrameState state);

		void IContentOwner.LoadContent(ContentState state)
		{
			LoadContent(state);
		}

		protected override void Initialize()
		{
			m_xGamerServices = new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this);
			m_xPlayerInput = new Input.PlayerInputCollection();
			m_xUpdateState = new UpdateState(this, m_xPlayerInput);
			m_xFrameState = new FrameState(this);
			base.Initialize();
			Initialise();
			InitialisePlayerInput(m_xPlayerInput);
			ContentRegister.DeviceReady(GraphicsDevice);
		}

		protected override void Update(GameTime gameTime)
		{
			m_xUpdateState.Set(gameTime);
			m_xPlayerInput.Update(m_xUpdateState);
			m_xUpdateManager.Update(m_xUpdateState);
			m_xUpdateState.Set(gameTime);
			Update(m_xUpdateState);
			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			m_xFrameState.Set(gameTime);
			Frame(m_xFrameState);
			base.Draw(gameTime);
		}

		public void Shutdown()
		{
			Exit();
		}
	}

	/// <summary>Game time and player input of one update.</summary>
	public class UpdateState
	{
		private readonly Application m_xApplication;
		private readonly Input.PlayerInputCollection m_xPlayerInput;

		internal UpdateState(Application p_xApplication, Input.PlayerInputCollection p_xPlayerInput)
		{
			m_xApplication = p_xApplication;
			m_xPlayerInput = p_xPlayerInput;
		}

		public float DeltaTimeSeconds { get; internal set; }
		public float TotalTimeSeconds { get; internal set; }
		public Input.PlayerInputCollection PlayerInput { get { return m_xPlayerInput; } }
		public Application Application { get { return m_xApplication; } }

		internal void Set(GameTime p_xTime)
		{
			DeltaTimeSeconds = (float)p_xTime.ElapsedGameTime.TotalSeconds;
			TotalTimeSeconds = (float)p_xTime.TotalGameTime.TotalSeconds;
		}

		public void GetGamePadState(int p_iIndex, out Microsoft.Xna.Framework.Input.GamePadState p_xState)
		{
			p_xState = Microsoft.Xna.Framework.Input.GamePad.GetState((PlayerIndex)p_iIndex);
		}
	}

	/// <summary>Time of one drawn frame.</summary>
	public class FrameState
	{
		private readonly Application m_xApplication;

		internal FrameState(Application p_xApplication)
		{
			m_xApplication = p_xApplication;
		}

		public float DeltaTimeSeconds { get; private set; }
		public float TotalTimeSeconds { get; private set; }
		public Application Application { get { return m_xApplication; } }

		internal void Set(GameTime p_xTime)
		{
			DeltaTimeSeconds = (float)p_xTime.ElapsedGameTime.TotalSeconds;
			TotalTimeSeconds = (float)p_xTime.TotalGameTime.TotalSeconds;
		}
	}
}
