// Stand-in for the Xen framework's 2D elements (not served by any registry), written from this
// game's calls: the elements keep every property the game sets and reads; nothing is put on screen.
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xen.Ex.Graphics2D
{
	public enum ElementScaling
	{
		None,
		Normal,
		Fixed,
	}

	public abstract class ElementRect : IDraw
	{
		protected ElementRect(Vector2 p_vSize)
		{
			Size = p_vSize;
			AlphaBlendState = Xen.Graphics.AlphaBlendState.Alpha;
		}

		public Vector2 Position { get; set; }
		public Vector2 Size { get; set; }
		public Xen.Graphics.AlphaBlendState AlphaBlendState { get; set; }
		public bool Visible { get; set; } = true;
		public ElementScaling HorizontalScaling { get; set; }
		public ElementScaling VerticalScaling { get; set; }

		public bool CullTest(ICuller culler)
		{
			return true;
		}

		public void Draw(DrawState state)
		{
		}
	}

	public class TexturedElement : ElementRect
	{
		public TexturedElement(Vector2 p_vSize) : base(p_vSize)
		{
		}

		public TexturedElement(Texture2D p_xTexture, Vector2 p_vSize) : base(p_vSize)
		{
			Texture = p_xTexture;
		}

		public Texture2D Texture { get; set; }
		public Rectangle? TextureCrop { get; set; }
	}

	public class SolidColourElement : ElementRect
	{
		public SolidColourElement(Color p_xColour, Vector2 p_vSize) : base(p_vSize)
		{
			Colour = p_xColour;
		}

		public Color Colour { get; set; }
	}

	/// <summary>The text of a TextElement.</summary>
	public class TextValue
	{
		private readonly StringBuilder m_xText = new StringBuilder();

		public void SetText(string p_sText)
		{
			m_xText.Clear().Append(p_sText);
		}

		public void SetText(int p_iValue)
		{
			SetText(p_iValue.ToString());
		}

		public int Length { get { return m_xText.Length; } }

		public void Append(string p_sText)
		{
			m_xText.Append(p_sText);
		}

		public void AppendLine(string p_sText)
		{
			m_xText.Append(p_sText).Append('\n');
		}

		public void Clear()
		{
			m_xText.Clear();
		}

		public override string ToString()
		{
			return m_xText.ToString();
		}
	}

	public class TextElement : ElementRect
	{
		public TextElement() : base(Vector2.Zero)
		{
			Text = new TextValue();
			Colour = Color.White;
		}

		public TextElement(string p_sText) : this()
		{
			Text.SetText(p_sText);
		}

		public SpriteFont Font { get; set; }
		public TextValue Text { get; private set; }
		public Color Colour { get; set; }
	}
}

namespace Xen.Ex.Graphics2D.Statistics
{
	/// <summary>Debug statistics overlay; the game only creates it when its debug flag is set.</summary>
	public class DrawStatisticsDisplay : ElementRect
	{
		public DrawStatisticsDisplay(UpdateManager p_xUpdateManager) : base(Vector2.Zero)
		{
		}

		public SpriteFont Font { get; set; }
	}
}
