// Stand-in for the Xen framework's models, animation and particles (not served by any registry),
// written from this game's calls: ModelData carries the bounds and animation clips of the
// placeholder model files; an AnimationInstance's Time advances by PlaybackSpeed x elapsed game
// time, so the game's waits on clip times hold. Nothing is put on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Xen.Ex.Graphics.Content
{
	public struct GeometryBounds
	{
		public GeometryBounds(Vector3 p_vMinimum, Vector3 p_vMaximum)
		{
			Minimum = p_vMinimum;
			Maximum = p_vMaximum;
		}

		public Vector3 Minimum { get; private set; }
		public Vector3 Maximum { get; private set; }
	}

	public class MeshData
	{
		public GeometryBounds StaticBounds { get; internal set; }
	}

	public class AnimationData
	{
		public string Name { get; internal set; }
		public float Duration { get; internal set; }
	}

	/// <summary>Read from a placeholder model: lines "bounds", "mesh" (six numbers each) and "clip seconds name".</summary>
	public class ModelData
	{
		public GeometryBounds StaticBounds { get; private set; }
		public List<MeshData> Meshes { get; private set; }
		public List<AnimationData> Animations { get; private set; }

		internal static ModelData Read(string[] p_asLines)
		{
			ModelData xData = new ModelData { Meshes = new List<MeshData>(), Animations = new List<AnimationData>() };
			foreach (string sLine in p_asLines)
			{
				string[] asParts = sLine.Trim().Split(' ', 3);
				if (asParts[0] == "clip")
				{
					xData.Animations.Add(new AnimationData { Duration = float.Parse(asParts[1], CultureInfo.InvariantCulture), Name = asParts[2] });
					continue;
				}
				if (asParts[0] != "bounds" && asParts[0] != "mesh")
					continue;
				float[] afValues = Array.ConvertAll(sLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)[1..], s => float.Parse(s, CultureInfo.InvariantCulture));
				GeometryBounds xBounds = new GeometryBounds(new Vector3(afValues[0], afValues[1], afValues[2]), new Vector3(afValues[3], afValues[4], afValues[5]));
				if (asParts[0] == "bounds")
					xData.StaticBounds = xBounds;
				else
					xData.Meshes.Add(new MeshData { StaticBounds = xBounds });
			}
			return xData;
		}
	}

	/// <summary>An empty particle system read from its placeholder file.</summary>
	public class ParticleSystemData
	{
		internal ParticleSystemData(string p_sName)
		{
			Name = p_sName;
		}

		public string Name { get; private set; }
	}
}

namespace Xen.Ex.Graphics
{
	using Xen.Ex.Graphics.Content;

	public class ModelInstance
	{
		private AnimationController m_xController;

		public ModelInstance()
		{
			ModelData = new ModelData();
		}

		public ModelData ModelData { get; set; }
		public Material.MaterialLightCollection LightCollection { get; set; }

		public AnimationController GetAnimationController()
		{
			if (m_xController == null)
				m_xController = new AnimationController(this);
			return m_xController;
		}

		public bool CullTest(ICuller p_xCuller, ref Matrix p_mWorld)
		{
			return p_xCuller.TestBox(Vector3.Transform(ModelData.StaticBounds.Minimum, p_mWorld), Vector3.Transform(ModelData.StaticBounds.Maximum, p_mWorld));
		}

		public void Draw(DrawState p_xState)
		{
		}
	}

	/// <summary>The playing state of one clip, shared by the copies of its AnimationInstance.</summary>
	internal class AnimationPlayback
	{
		public float fTime;
		public float fDuration;
		public float fPlaybackSpeed = 1f;
		public float fWeighting = 1f;
		public bool bLooping;
		public bool bEnabled = true;
		public bool bStopped;
	}

	public struct AnimationInstance
	{
		private readonly AnimationPlayback m_xPlayback;

		internal AnimationInstance(AnimationPlayback p_xPlayback)
		{
			m_xPlayback = p_xPlayback;
		}

		public float Time { get { return m_xPlayback == null ? 0f : m_xPlayback.fTime; } }
		public float AnimationDuration { get { return m_xPlayback == null ? 0f : m_xPlayback.fDuration; } }
		public bool Looping { get { return m_xPlayback != null && m_xPlayback.bLooping; } }
		public bool AnimationFinished
		{
			get { return m_xPlayback != null && (m_xPlayback.bStopped || (!m_xPlayback.bLooping && m_xPlayback.fTime >= m_xPlayback.fDuration)); }
		}

		public float PlaybackSpeed
		{
			get { return m_xPlayback == null ? 0f : m_xPlayback.fPlaybackSpeed; }
			set { if (m_xPlayback != null) m_xPlayback.fPlaybackSpeed = value; }
		}

		public float Weighting
		{
			get { return m_xPlayback == null ? 0f : m_xPlayback.fWeighting; }
			set { if (m_xPlayback != null) m_xPlayback.fWeighting = value; }
		}

		public bool Enabled
		{
			get { return m_xPlayback != null && m_xPlayback.bEnabled; }
			set { if (m_xPlayback != null) m_xPlayback.bEnabled = value; }
		}

		public void StopAnimation()
		{
			if (m_xPlayback != null)
				m_xPlayback.bStopped = true;
		}
	}

	/// <summary>Plays a model's clips; advances them on the application's update manager while any plays.</summary>
	public class AnimationController : IUpdate
	{
		private readonly ModelInstance m_xModel;
		private readonly List<AnimationPlayback> m_axPlaying = new List<AnimationPlayback>();

		internal AnimationController(ModelInstance p_xModel)
		{
			m_xModel = p_xModel;
		}

		public int AnimationIndex(string p_sName)
		{
			return m_xModel.ModelData.Animations.FindIndex(x => x.Name == p_sName);
		}

		public AnimationInstance PlayAnimation(int p_iIndex)
		{
			return Play(p_iIndex, false);
		}

		public AnimationInstance PlayLoopingAnimation(int p_iIndex)
		{
			return Play(p_iIndex, true);
		}

		private AnimationInstance Play(int p_iIndex, bool p_bLooping)
		{
			AnimationPlayback xPlayback = new AnimationPlayback { fDuration = m_xModel.ModelData.Animations[p_iIndex].Duration, bLooping = p_bLooping };
			if (m_axPlaying.Count == 0)
				Application.s_xInstance.UpdateManager.Add(this);
			m_axPlaying.Add(xPlayback);
			return new AnimationInstance(xPlayback);
		}

		public UpdateFrequency Update(UpdateState p_xState)
		{
			foreach (AnimationPlayback xPlayback in m_axPlaying.ToArray())
			{
				xPlayback.fTime += xPlayback.fPlaybackSpeed * p_xState.DeltaTimeSeconds;
				if (xPlayback.bLooping && xPlayback.fDuration > 0f)
					xPlayback.fTime %= xPlayback.fDuration;
				else if (xPlayback.fTime >= xPlayback.fDuration)
					xPlayback.fTime = xPlayback.fDuration;
				if (xPlayback.bStopped || (!xPlayback.bLooping && xPlayback.fTime >= xPlayback.fDuration))
					m_axPlaying.Remove(xPlayback);
			}
			return m_axPlaying.Count == 0 ? UpdateFrequency.Terminate : UpdateFrequency.FullUpdate60hz;
		}
	}

	/// <summary>Keeps the emit settings the game gives it; an empty system emits nothing.</summary>
	public class ParticleSystem : IDisposable
	{
		public ParticleSystem(UpdateManager p_xUpdateManager)
		{
			DefaultParticleEmitColour = Vector4.One;
			DefaultParticleEmitSize = 1f;
		}

		public bool PauseUpdatingWhileCulled { get; set; }
		public ParticleSystemData ParticleSystemData { get; set; }
		public Vector3 DefaultParticleEmitPosition { get; set; }
		public Vector3 DefaultParticleEmitVelocity { get; set; }
		public Vector4 DefaultParticleEmitColour { get; set; }
		public float DefaultParticleEmitSize { get; set; }
		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			IsDisposed = true;
		}
	}
}

namespace Xen.Ex.Graphics.Display
{
	public abstract class ParticleDrawer3D : IDraw
	{
		protected ParticleDrawer3D(ParticleSystem p_xSystem)
		{
			ParticleSystem = p_xSystem;
		}

		public ParticleSystem ParticleSystem { get; private set; }

		public bool CullTest(ICuller culler)
		{
			return !ParticleSystem.IsDisposed;
		}

		public void Draw(DrawState state)
		{
		}
	}

	public class BillboardParticles3D : ParticleDrawer3D
	{
		public BillboardParticles3D(ParticleSystem p_xSystem) : base(p_xSystem)
		{
		}
	}

	public class VelocityBillboardParticles3D : ParticleDrawer3D
	{
		public VelocityBillboardParticles3D(ParticleSystem p_xSystem, bool p_bUseRotationToScaleVelocityEffect) : base(p_xSystem)
		{
		}
	}
}

namespace Xen.Ex.Material
{
	public interface IMaterialPointLight
	{
		Vector3 Position { get; set; }
		float SourceRadius { get; set; }
		float LightIntensity { get; set; }
		Vector3 Colour { get; set; }
	}

	public class MaterialLightCollection
	{
		private class PointLight : IMaterialPointLight
		{
			public Vector3 Position { get; set; }
			public float SourceRadius { get; set; }
			public float LightIntensity { get; set; }
			public Vector3 Colour { get; set; }
		}

		private readonly List<IMaterialPointLight> m_axLights = new List<IMaterialPointLight>();

		public MaterialLightCollection(bool p_bLightingEnabled)
		{
			LightingEnabled = p_bLightingEnabled;
		}

		public bool LightingEnabled { get; set; }
		public Vector3 AmbientLightColour { get; set; }
		public IList<IMaterialPointLight> Lights { get { return m_axLights; } }

		public IMaterialPointLight CreatePointLight(Vector3 p_vPosition, float p_fIntensity, Color p_xColour)
		{
			PointLight xLight = new PointLight { Position = p_vPosition, LightIntensity = p_fIntensity, Colour = p_xColour.ToVector3() };
			m_axLights.Add(xLight);
			return xLight;
		}

		public void RemoveLight(IMaterialPointLight p_xLight)
		{
			m_axLights.Remove(p_xLight);
		}

		public void RemoveAllLights()
		{
			m_axLights.Clear();
		}
	}

	public class MaterialTextures
	{
		public Microsoft.Xna.Framework.Graphics.Texture2D TextureMap { get; set; }
	}

	public class MaterialShader : Xen.Graphics.IShader
	{
		public MaterialShader(MaterialLightCollection p_xLights)
		{
			Lights = p_xLights;
		}

		public MaterialLightCollection Lights { get; private set; }
		public Vector3 SpecularColour { get; set; }
		public Vector3 DiffuseColour { get; set; }
		public float SpecularPower { get; set; }
		public MaterialTextures Textures { get; set; }
	}
}

namespace Xen.Ex.Geometry
{
	/// <summary>A box shape between two corners (the game keeps one per collider for debug drawing).</summary>
	public class Cube
	{
		public Cube(Vector3 p_vMin, Vector3 p_vMax)
		{
			Minimum = p_vMin;
			Maximum = p_vMax;
		}

		public Vector3 Minimum { get; private set; }
		public Vector3 Maximum { get; private set; }
	}
}
