///Purpose: On-screen text element

namespace LorroBex
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Xen;
    using Xen.Ex.Graphics2D;

    /// <summary>
    /// A single on-screen text item wrapping a Xen TextElement. Each instance registers itself in
    /// the static s_axTexts list and the content register. The setters forward every change to the
    /// element.
    /// </summary>
    public class cText : IContentOwner
    {
        public bool bDraw;
        public bool bSpecialDraw;
        private TextElement m_xTextElement;
        private SpriteFont m_xFont;
        private string m_sText;
        private Vector2 m_vPosition;
        private Color m_xColor;
        /// <summary>
        /// Shared by all texts and null until Init is called with the graphics device.
        /// </summary>
        public static SpriteBatch m_xSB;
        public Vector2 vScale;

        public static bool bDrawAll = true;
        /// <summary>
        /// Every constructed text is added and stays here until its Release removes it.
        /// </summary>
        public static List<cText> s_axTexts = new List<cText>();

        public static void Init(GraphicsDevice graphicsDevice)
        {
            m_xSB = new SpriteBatch(graphicsDevice);
        }

        public cText()
        {
            init();
        }

        public cText(string p_sText)
        {
            init();
            Text = p_sText;
        }

        private void init()
        {
            s_axTexts.Add(this);
            m_vPosition = Vector2.Zero;
            m_xTextElement = new TextElement();
            cGame.s_xContentRegister.Add(this);

            // Scale relative to the 1280x720 reference resolution
            vScale = new Vector2(cGame.s_WindowWidth / 1280f, cGame.s_WindowHeight / 720f);
            bDraw = true;
            bSpecialDraw = false;
            m_sText = "DefaultText";

            // m_xFont is still null at this point. The element only gets a font when the Font
            // setter is used.
            m_xTextElement.Font = m_xFont;
            m_xTextElement.Text.SetText(m_sText);
            m_xTextElement.Position = m_vPosition;
            m_xTextElement.Colour = m_xColor = Color.BurlyWood;
        }

        public void LoadContent(ContentState state)
        {
            // Stores the font in the field only; it does not reach the TextElement. Size works
            // once this has run.
            m_xFont = cGame.s_xConsolasBold14;
        }

        public void UnloadContent(ContentRegister content, DrawState state)
        {
        }

        /// <summary>
        /// Keeps the element's visibility and bDraw in step. GetVisible reads only the element.
        /// </summary>
        public void SetVisible(bool p_bVisible)
        {
            m_xTextElement.Visible = p_bVisible;
            bDraw = p_bVisible;
        }

        public bool GetVisible()
        {
            return m_xTextElement.Visible;
        }

        /// <summary>
        /// The element is null afterwards, so the Text, Position, Font and Color setters and
        /// SetVisible throw if called later.
        /// </summary>
        public void Release()
        {
            s_axTexts.Remove(this);
            m_xTextElement = null;
            m_xFont = null;
        }

        public string Text
        {
            get { return m_sText; }
            set
            {
                m_sText = value;
                m_xTextElement.Text.SetText(m_sText);
            }
        }

        public SpriteFont Font
        {
            get { return m_xFont; }
            set
            {
                m_xFont = value;
                m_xTextElement.Font = m_xFont;
            }
        }

        public Vector2 Position
        {
            get { return m_vPosition; }
            set
            {
                m_vPosition = value;
                m_xTextElement.Position = m_vPosition;
            }
        }

        /// <summary>
        /// Needs a loaded font. For example, text measuring 100x20 at a 1920x1080 window reports
        /// 150x30.
        /// </summary>
        public Vector2 Size
        {
            get
            {
                Vector2 vSize = m_xFont.MeasureString(m_sText);
                vSize.X = vSize.X * vScale.X;
                vSize.Y = vSize.Y * vScale.Y;
                return vSize;
            }
        }

        public Color Color
        {
            get { return m_xColor; }
            // The colour is stored in both the field and the element, so the getter matches what
            // is drawn.
            set { m_xTextElement.Colour = m_xColor = value; }
        }
    }
}
