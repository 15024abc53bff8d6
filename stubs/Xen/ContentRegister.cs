// Stand-in for the Xen framework's content register (not served by any registry), written from this
// game's calls: Add(owner) calls owner.LoadContent at once when the device exists (owners added
// earlier are loaded as soon as it does). ContentState.Load<T>(name) reads the placeholder file of
// that name under RootDirectory and fails for a name that has none, as a content pipeline would.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xen
{
	public interface IContentOwner
	{
		void LoadContent(ContentState state);
	}

	public class ContentRegister : IDisposable
	{
		private static GraphicsDevice s_xDevice;
		private static readonly List<ContentRegister> s_axWaiting = new List<ContentRegister>();
		private static readonly Dictionary<string, object> s_xLoaded = new Dictionary<string, object>();
		private readonly List<IContentOwner> m_axOwners = new List<IContentOwner>();

		public ContentRegister(Application p_xApplication)
		{
			RootDirectory = "Content";
		}

		public string RootDirectory { get; set; }

		internal static void DeviceReady(GraphicsDevice p_xDevice)
		{
			s_xDevice = p_xDevice;
			foreach (ContentRegister xRegister in s_axWaiting.ToArray())
			{
				foreach (IContentOwner xOwner in xRegister.m_axOwners.ToArray())
					xOwner.LoadContent(new ContentState(xRegister));
			}
			s_axWaiting.Clear();
		}

		public void Add(IContentOwner p_xOwner)
		{
			m_axOwners.Add(p_xOwner);
			if (s_xDevice != null)
				p_xOwner.LoadContent(new ContentState(this));
			else if (!s_axWaiting.Contains(this))
				s_axWaiting.Add(this);
		}

		public void Remove(IContentOwner p_xOwner)
		{
			m_axOwners.Remove(p_xOwner);
		}

		public void Dispose()
		{
			m_axOwners.Clear();
			s_axWaiting.Remove(this);
		}

		internal T Load<T>(string p_sName)
		{
			string sPath = Path.Combine(RootDirectory, p_sName.Replace('\\', '/').Replace("//", "/"));
			object xAsset;
			if (!s_xLoaded.TryGetValue(sPath + typeof(T).Name, out xAsset))
			{
				xAsset = Read(typeof(T), sPath);
				s_xLoaded[sPath + typeof(T).Name] = xAsset;
			}
			return (T)xAsset;
		}

		private static string Existing(string p_sFile)
		{
			if (!File.Exists(p_sFile))
				throw new Microsoft.Xna.Framework.Content.ContentLoadException("Content not found: " + p_sFile);
			return p_sFile;
		}

		private static object Read(Type p_xType, string p_sPath)
		{
			if (p_xType == typeof(Texture2D) || p_xType == typeof(Texture))
				return Texture2D.FromFile(s_xDevice, Existing(p_sPath + ".png"));
			if (p_xType == typeof(SpriteFont))
				return BlankFont(int.Parse(File.ReadAllText(Existing(p_sPath + ".spritefont")).Trim()));
			if (p_xType == typeof(Ex.Graphics.Content.ModelData))
				return Ex.Graphics.Content.ModelData.Read(File.ReadAllLines(Existing(p_sPath + ".model")));
			if (p_xType == typeof(Ex.Graphics.Content.ParticleSystemData))
				return new Ex.Graphics.Content.ParticleSystemData(Path.GetFileName(Existing(p_sPath + ".particles")));
			// Any other asset type fails here, whereas a content pipeline loads every type it has
			// a reader for, so a new Load<T> type in the game needs a branch above.
			throw new Microsoft.Xna.Framework.Content.ContentLoadException("No placeholder loader for " + p_xType.Name + ": " + p_sPath);
		}

		/// <summary>A font of blank glyphs, each half as wide as the line is high.</summary>
		private static SpriteFont BlankFont(int p_iLineSpacing)
		{
			Texture2D xTexture = new Texture2D(s_xDevice, 1, 1);
			xTexture.SetData(new[] { Color.Transparent });
			List<Rectangle> axBounds = new List<Rectangle>();
			List<Rectangle> axCropping = new List<Rectangle>();
			List<char> acChars = new List<char>();
			List<Vector3> avKerning = new List<Vector3>();
			for (char c = ' '; c <= '~'; c++)
			{
				acChars.Add(c);
				axBounds.Add(new Rectangle(0, 0, 1, 1));
				axCropping.Add(new Rectangle(0, 0, 1, 1));
				avKerning.Add(new Vector3(0, p_iLineSpacing / 2, 0));
			}
			// Text drawn with this font shows nothing because its one texel is transparent, unlike
			// a font built from a real sprite font. MeasureString still returns a size, half the
			// line spacing per glyph wide, so code that places text by its size keeps working.
			return new SpriteFont(xTexture, axBounds, axCropping, acChars, p_iLineSpacing, 0f, avKerning, '?');
		}
	}

	public class ContentState
	{
		private readonly ContentRegister m_xRegister;

		internal ContentState(ContentRegister p_xRegister)
		{
			m_xRegister = p_xRegister;
		}

		public T Load<T>(string p_sName)
		{
			return m_xRegister.Load<T>(p_sName);
		}
	}
}
