/*
 * Draws a horizontal resource bar on the screen GUI: a TexturedElement whose visible width and
 * texture crop follow a fill fraction between 0 and 1. The constructor registers the bar with the
 * global content register, the update manager and the GUI draw target, and Init sets defaults
 * before calling FitTexture, SetPosition and SetPercent(1). Each update adds regeneration when it
 * is enabled and cycles through the texture list as an animation. Release unregisters from the
 * update manager and GUI target and clears the texture list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xen;
using Xen.Graphics;
using Xen.Ex.Graphics2D;
using Microsoft.Xna.Framework.Content;

namespace LorroBex
{
    public class cResourceBar : IDraw, ICullable, IUpdate, IContentOwner 
    {
        /// <summary>
        /// Tag stored in xAbilityType; the constructor sets None, and nothing else in the class
        /// reads it.
        /// </summary>
        public enum AbilityType
        {
            None,
            Missile,
            RemoteMine,
            Melee,
            Shield,
            Dash
        }

        public string sDebug = "";
        TexturedElement m_TexturedElement;
        /// <summary>
        /// Full bar size; m_vStreamSize is the filled part, with the same height and a width of the
        /// fraction times m_vSize.X, truncated.
        /// </summary>
        public Vector2 m_vSize;
        Vector2 m_vStreamSize;
        public Vector2 m_vPosition;
        public Vector2 m_vStreamPosition;
        float m_fPercent;
        public bool m_bLeftToRight;
        public bool m_bLeftSideAlign;
        /// <summary>
        /// The collision rectangle follows the background box's position and size, and
        /// m_RectDrawSrc is the texture crop.
        /// </summary>
        Rectangle m_RectCollision;
        Rectangle m_RectDrawSrc;

        public List<Texture2D> m_TextureList;
        /// <summary>
        /// Animation state: the index of the next texture to show, and a counter compared with
        /// m_iTextureStayFrames.
        /// </summary>
        int m_iTextureCurrent;
        int m_iTextureStayFrames;
        int m_iTextureStayFramesTick;

        float m_fRegenPercent;
        bool m_bRegenEnabled;
        bool m_bAnimationEnabled;

        SolidColourElement backgroundContainer;

        /// <summary>
        /// Editor mode draws the translucent background box and a small red marker; Init turns it
        /// off.
        /// </summary>
        bool m_bEditorEnabled;
        static SolidColourElement s_MousePic;

        public bool bDraw;

        public AbilityType xAbilityType;

        public cResourceBar()
        {
            xAbilityType = AbilityType.None;
            m_TextureList = new List<Texture2D>();
            cGame.s_xGlobalContentRegister.Add(this);
            cGame.s_xUpdateMgr.Add(this);
            cGame.s_xDrawTargetScreenGui.Add(this);
            Init();
        }
        public void Init()
        {

            // Black 40x40 box at alpha 100 of 255, drawn only in editor mode.
            backgroundContainer = new SolidColourElement(new Color(0,0,0,100), new Vector2(40,40));
            backgroundContainer.AlphaBlendState = AlphaBlendState.Alpha;
            backgroundContainer.Position = new Vector2(100, 100);
            m_bEditorEnabled = false;
            s_MousePic = new SolidColourElement(new Color(1, 0, 0, 100), new Vector2(10,10));
            s_MousePic.AlphaBlendState = AlphaBlendState.Alpha;
            s_MousePic.Position = new Vector2(100, 100);

            m_iTextureCurrent = 0;
            // When enabled, regeneration refills 5% of the bar per second, and the animation holds
            // each texture for about 11 updates.
            m_fRegenPercent = 0.05f;
            m_fPercent = 0;
            m_bRegenEnabled = false;
            m_bLeftSideAlign = true;
            m_iTextureStayFrames = 10;
            m_iTextureStayFramesTick = 0;
            m_bAnimationEnabled = true;

            m_vPosition = new Vector2(0,0);
            m_vStreamPosition = new Vector2(0, 0);
            m_vSize = new Vector2(96, 32);
            m_vStreamSize = new Vector2(0, 32);

            m_TexturedElement = new TexturedElement(m_vStreamSize);
            m_TexturedElement.Texture = m_TextureList[m_iTextureCurrent];

            m_TexturedElement.Size = m_vStreamSize;
            m_TexturedElement.AlphaBlendState = AlphaBlendState.Alpha;

            // m_bLeftToRight is set true just before the check, so the right-to-left setup below
            // does not run in Init.
            m_bLeftToRight = true;
            if (m_bLeftToRight == false)
            {
                if (m_vPosition.X <= 0)
                {
                    m_vPosition.X = m_vSize.X;
                    m_vStreamPosition.X = m_vSize.X;
                }
            }
            FitTexture();
            SetPosition(m_vPosition);
            // The bar starts full.
            SetPercent(1);
        }
        public void LoadContent(ContentState state)
        {
            m_TextureList.Add(state.Load<Texture2D>("Texture2D/texture1"));
            m_TextureList.Add(state.Load<Texture2D>("Texture2D/texture2"));
            m_TextureList.Add(state.Load<Texture2D>("Texture2D/texture3"));
        }
        public void UnloadContent(ContentRegister content, DrawState state) { }

        public void SetPosition(Vector2 p_Position)
        {
            m_vPosition = p_Position;
            SetStreamPosition(p_Position);


        }
        public void SetPosition(float x, float y)
        {
            m_vPosition.X = x;
            m_vPosition.Y = y;
            SetStreamPosition(m_vPosition);

        }
        /// <summary>
        /// Moves the stream element to the given point, but places the background box and collision
        /// rectangle 20 pixels up and left of m_vPosition rather than of the argument.
        /// </summary>
        public void SetStreamPosition(Vector2 p_Position)
        {
            m_TexturedElement.Position = p_Position;
            backgroundContainer.Position = new Vector2((int)(m_vPosition.X - 20), (int)(m_vPosition.Y - 20));
            m_RectCollision.X = (int)backgroundContainer.Position.X;
            m_RectCollision.Y = (int)backgroundContainer.Position.Y;
            m_RectCollision.Width = (int)backgroundContainer.Size.X;
            m_RectCollision.Height = (int)backgroundContainer.Size.Y;

            
        }
        /// <summary>
        /// The size terms cancel, so each update adds m_fRegenPercent times the elapsed seconds. At
        /// 0.05 and 60 updates per second that is about 0.00083 per tick, or 20 seconds from empty
        /// to full, and SetPercent clamps the result at 1.
        /// </summary>
        public void Regen(UpdateState p_State)
        {
            if (m_bRegenEnabled == false)
                return;

            m_fPercent += (m_vSize.X * m_fRegenPercent * p_State.DeltaTimeSeconds) / m_vSize.X;
            SetPercent(m_fPercent);
        }
        /// <summary>
        /// Clamps to the range 0 to 1, stores the value, then sizes the stream; for example, a
        /// 96x32 bar at 0.5 gives a 48x32 stream. The left-aligned crop takes the same fraction of
        /// the texture, so 0.5 of a 64-wide texture is 32 pixels.
        /// </summary>
        public void SetPercent(float p_fPercent)
        {
            if(p_fPercent > 1){
                p_fPercent = 1;
            }
            else if(p_fPercent < 0){
                p_fPercent = 0;
            }


            m_fPercent = p_fPercent;
            m_vStreamSize.Y = m_vSize.Y;
            float fStreamSizeRatio = p_fPercent;
            p_fPercent *= m_vSize.X;
            int iStreamSizeNew = (int)p_fPercent;
            m_vStreamSize.X = iStreamSizeNew;

            // Both directions cap the stream at the full width; right-to-left also moves the
            // element so the fill ends at the right edge.
            if (m_bLeftToRight == true)
            {
                if(m_vStreamSize.X > m_vSize.X)
                    m_vStreamSize.X = m_vSize.X;
            }
            else
            {
                if (m_vStreamSize.X > m_vSize.X)
                    m_vStreamSize.X = m_vSize.X;
                else
                {
                    // For example, with the bar at X 100, width 96 and a 48-wide stream, the
                    // element goes to X 148. m_vStreamPosition is then reset to m_vPosition, so it
                    // holds the shifted value only during this call.
                    m_vStreamPosition.X = m_vPosition.X + m_vSize.X - iStreamSizeNew;
                    SetStreamPosition(m_vStreamPosition);
                    m_vStreamPosition = m_vPosition;
                }
            }

            if (m_bLeftSideAlign == true)
            {
                m_RectDrawSrc = new Rectangle(0, 0, (int)(m_TexturedElement.Texture.Width * fStreamSizeRatio), m_TexturedElement.Texture.Height);
            }
            else if (m_bLeftSideAlign == false)
            {
                // The right-aligned crop starts at the unfilled width, m_vSize.X minus the stream
                // width, and keeps the full texture width.
                m_RectDrawSrc = new Rectangle((int)(m_vSize.X - iStreamSizeNew), 0, m_TexturedElement.Texture.Width, m_TexturedElement.Texture.Height);
            }
                m_TexturedElement.Size = m_vStreamSize;
                m_TexturedElement.TextureCrop = m_RectDrawSrc;
        }
        /// <summary>
        /// Clamps the index into the list range before switching texture, so NextFrame on the last
        /// frame and PreviousFrame on the first leave the frame unchanged.
        /// </summary>
        public void SetFrame(int p_iIdx)
        {
            if (p_iIdx > m_TextureList.Count - 1)
                p_iIdx = m_TextureList.Count - 1;
            else if (p_iIdx < 0)
                p_iIdx = 0;
            m_TexturedElement.Texture = m_TextureList[p_iIdx];
            m_iTextureCurrent = p_iIdx;
        }
        public void NextFrame()
        {
            SetFrame(m_iTextureCurrent + 1);
        }
        public void PreviousFrame()
        {
            SetFrame(m_iTextureCurrent - 1);
        }
        public int GetFrame()
        {
            return m_iTextureCurrent;
        }
        /// <summary>
        /// Swaps texture once the counter passes 10: first on the 12th call, then every 11 calls.
        /// It shows m_iTextureCurrent, advances it, and wraps it to 0 once it passes the last
        /// index, so three textures cycle 0, 1, 2, 0.
        /// </summary>
        public void Animate()
        {
            if (m_TextureList.Count == 0) return;
            if (m_bAnimationEnabled == false)
                return;
            if (m_iTextureStayFramesTick > m_iTextureStayFrames)
            {
                if (m_iTextureCurrent > m_TextureList.Count - 1)
                    m_iTextureCurrent = 0;
                m_TexturedElement.Texture = m_TextureList[m_iTextureCurrent];
                m_iTextureCurrent++;
                m_iTextureStayFramesTick = 0;
            }
            m_iTextureStayFramesTick++;
        }

        /// <summary>
        /// The bar is never culled.
        /// </summary>
        public bool CullTest(ICuller culler)
        {
            return true;
        }
        /// <summary>
        /// bDraw starts false, so nothing is drawn until a caller sets it.
        /// </summary>
        public void Draw(DrawState state)
        {
            if (bDraw == false)
                return;

            if (m_TexturedElement != null)
            {
                m_TexturedElement.Draw(state);
            }

            if (m_bEditorEnabled)
            {
                backgroundContainer.Draw(state);
                s_MousePic.Draw(state);
            }
           
           
        }
        /// <summary>
        /// Always requests 60 Hz updates; regeneration and animation are skipped once Release has
        /// cleared the element.
        /// </summary>
        public UpdateFrequency Update(UpdateState state)
        {
            if (m_TexturedElement == null)
            {
                return UpdateFrequency.FullUpdate60hz;
            }

            Regen(state);
            Animate();
            return UpdateFrequency.FullUpdate60hz;
        }
     
        /// <summary>
        /// Sizes the bar to the current texture's pixel size.
        /// </summary>
        public void Normalize()
        {
            SetSize(new Vector2(m_TexturedElement.Texture.Width, m_TexturedElement.Texture.Height));
        }
        public void SetSize(Vector2 p_vSize)
        {
            m_vSize = p_vSize;
            m_TexturedElement.Size = m_vSize;
            FitTexture();
        }
        /// <summary>
        /// The crop covers the whole texture, with scaling turned off in both directions.
        /// </summary>
        public void FitTexture()
        {
            m_RectDrawSrc = new Rectangle(0, 0, m_TexturedElement.Texture.Width, m_TexturedElement.Texture.Height);
            m_TexturedElement.TextureCrop = m_RectDrawSrc;


            m_TexturedElement.HorizontalScaling = ElementScaling.None;
            m_TexturedElement.VerticalScaling = ElementScaling.None;


        }
        /// <summary>
        /// Crops from the texture's top-left corner to the given width and height.
        /// </summary>
        public void SetDrawSource(Vector2 p_vDrawSource)
        {
            m_RectDrawSrc = new Rectangle(0, 0, (int)p_vDrawSource.X, (int)p_vDrawSource.Y);
            m_TexturedElement.TextureCrop = m_RectDrawSrc;
        }
        /// <summary>
        /// Empties the list but leaves the element's current texture and m_iTextureCurrent as they
        /// are.
        /// </summary>
        public void RemoveAllTextures()
        {
            for (int i = m_TextureList.Count - 1; i >= 0; --i)
                m_TextureList.RemoveAt(i);
        }
        /// <summary>
        /// Adding a texture also selects it and shows it immediately.
        /// </summary>
        public void AddTexture(Texture2D p_Texture)
        {
            m_TextureList.Add(p_Texture);
            m_iTextureCurrent = m_TextureList.Count - 1;
            m_TexturedElement.Texture = m_TextureList[m_iTextureCurrent];
        }
        void WriteInfo(UpdateState p_xState)
        {
       
        }
      
        /// <summary>
        /// After this, the element, background box and texture list are null.
        /// </summary>
        public void Release()
        {
            cGame.s_xUpdateMgr.Remove(this);
            cGame.s_xDrawTargetScreenGui.Remove(this);
            m_TexturedElement = null;
            backgroundContainer = null;
            for (int i = m_TextureList.Count - 1; i >= 0; --i)
            {
                m_TextureList[i] = null;
                m_TextureList.RemoveAt(i);
            }
            m_TextureList = null;

            
        }
        public Vector2 Size
        {
            get
            {
                return m_vSize;
            }
        }
        public Vector2 StreamSize
        {
            get
            {
                return m_vStreamSize;
            }
        }
        public Vector2 TextureSize
        {
            get
            {
                return m_TexturedElement.Size;
            }
        }
        /// <summary>
        /// Unlike SetPosition, this moves only the element and leaves m_vPosition, the background
        /// box and the collision rectangle unchanged.
        /// </summary>
        public Vector2 Position
        {
            get { return m_TexturedElement.Position; }
            set { m_TexturedElement.Position = value; }
        }
        public bool bAnimationEnabled
        {
            get
            {
                return m_bAnimationEnabled;
            }
            set
            {
                m_bAnimationEnabled = value;
            }
        }
        /// <summary>
        /// The setter stores the value as given, without clamping or resizing the stream;
        /// SetPercent does both.
        /// </summary>
        public float Percent
        {
            get
            {
                return m_fPercent;
            }
            set
            {
                m_fPercent = value;
            }
        }
        public float RegenPercent
        {
            get
            {
                return m_fRegenPercent;
            }
            set
            {
                m_fRegenPercent = value;
            }
        }
        public bool RegenEnabled
        {
            get
            {
                return m_bRegenEnabled;
            }
            set
            {
                m_bRegenEnabled = value;
            }
        }
    }
}
