/*
 * Implements one on-screen GUI button: a textured rectangle with centered text and optional
 * background frames, which swaps between idle, hover and used textures. The constructor registers
 * the button for drawing and content loading, then Init builds its elements and places it. Callers
 * give positions in top-down window coordinates, and SetPosition flips them to the bottom-up Y
 * that the textured element stores. Size and position changes refresh the collision rectangle, the
 * text placement and the 3-pixel frames together. BtnMgr drives the state through SetIdle,
 * SetHover and SetUsed, and SetUsed passes the player index to the callback.
 */
using System;
using System.Collections.Generic;
using Xen;
using Xen.Graphics;
using Xen.Ex.Graphics2D;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Xen.Input.State;
using Xen.Input;

namespace LorroBex
{
    public class cButton2D : IDraw, ICullable, IContentOwner
    {
        public Boolean bVisible = true;

        public bool m_bActive;
        public bool m_bUsed;
        public Rectangle m_RectCollision;
        public Rectangle m_RectSrc;
        //----------------------------------------------
        public Callback m_xCallback;
        /// <summary>
        /// Invoked by SetUsed with the index of the player slot that activated the button.
        /// </summary>
        public delegate void Callback(int p_iPlayer);
        //----------------------------------------------

        public cText m_xText;

        public Texture2D m_TextureIdle;
        public Texture2D m_TextureHover;
        public Texture2D m_TextureUsed;

        SolidColourElement m_bgActive;
        SolidColourElement m_bgOverlayInactive;
        public bool m_bOverlayInactive;

        public bool m_bActiveBgShow;

        TexturedElement m_TexturedElement;

        /// <summary>
        /// Registers with the GUI draw target and the content register before Init. Init
        /// dereferences the idle texture, so m_TextureIdle must be set by the time Init runs.
        /// </summary>
        public cButton2D(string p_sName, Callback p_xCallback)
        {
            cGame.s_xDrawTargetScreenGui.Add(this);
            m_xText = new cText();
            m_xText.Text = p_sName;
            m_xCallback = p_xCallback;
            cGame.s_xContentRegister.Add(this);
            Init();
        }

        public void Init()
        {
            // Two translucent fills of the same size: the dark one marks the active button behind
            // the texture, and the reddish one covers the texture when m_bOverlayInactive is set.
            m_bgActive = new SolidColourElement(new Color(0, 0, 0, 126), new Vector2(134, 70));
            m_bgActive.AlphaBlendState = AlphaBlendState.Alpha;
            m_bgOverlayInactive = new SolidColourElement(new Color(80, 0, 0, 126), new Vector2(134, 70));
            m_bgOverlayInactive.AlphaBlendState = AlphaBlendState.Alpha;
            m_bOverlayInactive = false;
            m_bActiveBgShow = true;

            m_bActive = false;
            m_bUsed = false;

            // Sizes are given against a 1280 by 720 layout and scaled to the window: in a 1920 by
            // 1080 window, 128 by 64 becomes 192 by 96.
            m_TexturedElement = new TexturedElement(new Vector2(128 * (cGame.s_WindowWidth / 1280f), 64 * (cGame.s_WindowHeight / 720f)));
            m_TexturedElement.Texture = m_TextureIdle;
            SetPosition(new Vector2(0, 0));
            m_RectSrc = new Rectangle(0, 0, m_TexturedElement.Texture.Width, m_TexturedElement.Texture.Height);
            m_TexturedElement.TextureCrop = m_RectSrc;
            m_TexturedElement.AlphaBlendState = AlphaBlendState.Alpha;

            
            // This text placement is replaced right away, because SetSize below calls CenterText.
            SetTextPosition(Convert.ToInt32(m_TexturedElement.Position.X + m_TexturedElement.Size.X * 0.5f - m_xText.Size.X*0.5f), 
                Convert.ToInt32(m_TexturedElement.Position.Y - m_TexturedElement.Size.Y*0.5f - m_xText.Size.Y*0.5f));
            SetSize(new Vector2(128, 64));
        }

        public void LoadContent(ContentState state)
        {
            m_TextureIdle = state.Load<Texture2D>("Texture2D//texture1");
            m_TextureHover = state.Load<Texture2D>("Texture2D//texture2");
            m_TextureUsed = state.Load<Texture2D>("Texture2D//texture3");
        }

        public void UnloadContent(ContentRegister content, DrawState state)
        {
        }

        public void SetTextVisibility(bool p_bVisible)
        {
            m_xText.SetVisible(p_bVisible);
        }

        /// <summary>
        /// Centers the text horizontally on the texture and vertically around its middle, with Y
        /// negated from the window height. For a 720-high window, a texture stored at Y 556 with
        /// height 64 and text height 20 gives -(720 - 556 - 32 - 10) = -122.
        /// </summary>
        public void CenterText()
        {
            Vector2 xPosition;
            xPosition = new Vector2(
                m_TexturedElement.Position.X + m_TexturedElement.Size.X * 0.5f - m_xText.Size.X * 0.5f,
                -(cGame.s_WindowHeight - m_TexturedElement.Position.Y - m_TexturedElement.Size.Y * 0.5f - m_xText.Size.Y * 0.5f));

            m_xText.Position = xPosition;
        }

        /// <summary>
        /// Text Y is negated, matching the sign CenterText uses.
        /// </summary>
        public void SetTextPosition(int p_iX, int p_iY)
        {
            m_xText.Position = new Vector2(p_iX, -p_iY);
        }

        /// <summary>
        /// Converts the stored bottom-up Y back to top-down, so only X changes.
        /// </summary>
        public void SetPosX(int p_iX)
        {
            SetPosition(new Vector2(p_iX, cGame.s_WindowHeight - m_TexturedElement.Position.Y - m_TexturedElement.Size.Y));
        }
        /// <summary>
        /// The stored X needs no flip; SetPosition converts only the Y passed in.
        /// </summary>
        public void SetPosY(int p_iY)
        {
            SetPosition(new Vector2(m_TexturedElement.Position.X, p_iY));
        }

        public void SetPosition(int p_iX, int p_iY)
        {
            SetPosition(new Vector2(p_iX, p_iY));
        }

        /// <summary>
        /// Flips Y from top-down to bottom-up using the current height: in a 720-high window, Y 100
        /// with height 64 is stored as 556. The frames sit 3 pixels up and left and are 6 larger,
        /// so they border the texture evenly.
        /// </summary>
        public void SetPosition(Vector2 p_vPosition)
        {
            p_vPosition.Y = cGame.s_WindowHeight - p_vPosition.Y - m_TexturedElement.Size.Y;
            m_TexturedElement.Position = p_vPosition;
            SetCollision(Convert.ToInt32(m_TexturedElement.Position.X),
                Convert.ToInt32(m_TexturedElement.Position.Y),
                Convert.ToInt32(m_TexturedElement.Size.X),
                Convert.ToInt32(m_TexturedElement.Size.Y));
            CenterText();

            m_bgActive.Position = new Vector2(p_vPosition.X - 3, p_vPosition.Y - 3);
            m_bgOverlayInactive.Position = new Vector2(p_vPosition.X - 3, p_vPosition.Y - 3);
        }
        

        public void SetSize(int p_iX, int p_iY)
        {
            SetSize(new Vector2(p_iX, p_iY));
        }
        public Vector2 GetSize()
        {
            return m_TexturedElement.Size;
        }

        public void GetSize(out int po_X, out int po_Y)
        {
            po_X = (int)m_TexturedElement.Size.X;
            po_Y = (int)m_TexturedElement.Size.Y;
        }

        public int GetPosY()
        {
            return (int)m_TexturedElement.Position.Y - (int)m_TexturedElement.Size.Y;
        }

        /// <summary>
        /// Scales from the 1280 by 720 layout before storing. The stored bottom-up Y is not
        /// recomputed, so the top edge moves when the height changes; calling SetPosition
        /// afterwards places it again.
        /// </summary>
        public void SetSize(Vector2 p_vSize)
        {
            p_vSize = new Vector2(p_vSize.X * (cGame.s_WindowWidth / 1280f), p_vSize.Y * (cGame.s_WindowHeight / 720f));
            m_TexturedElement.Size = p_vSize;
            SetCollision(Convert.ToInt32(m_TexturedElement.Position.X),
                Convert.ToInt32(m_TexturedElement.Position.Y),
                Convert.ToInt32(m_TexturedElement.Size.X),
                Convert.ToInt32(m_TexturedElement.Size.Y));
            CenterText();

            m_bgActive.Size = new Vector2(p_vSize.X + 6, p_vSize.Y + 6);
            m_bgOverlayInactive.Size = new Vector2(p_vSize.X + 6, p_vSize.Y + 6);
        }

        public void SetCollision(int p_iX, int p_iY, int p_iWidth, int p_iHeight)
        {
            m_RectCollision.X = p_iX;
            m_RectCollision.Y = p_iY;
            m_RectCollision.Width = p_iWidth;
            m_RectCollision.Height = p_iHeight;    
        }

        public void SetSrc(int p_iX, int p_iY, int p_iWidth, int p_iHeight)
        {
            m_RectSrc.X = p_iX;
            m_RectSrc.Y = p_iY;
            m_RectSrc.Width = p_iWidth;
            m_RectSrc.Height = p_iHeight;
            m_TexturedElement.TextureCrop = m_RectSrc;
        }

        /// <summary>
        /// Visibility depends only on bVisible; the culler is not consulted.
        /// </summary>
        public bool CullTest(ICuller culler)
        {
            return bVisible;
        }

        /// <summary>
        /// The active frame is drawn behind the texture and the inactive overlay on top of it.
        /// </summary>
        public void Draw(DrawState state)
        {
            if (m_bActive && m_bActiveBgShow)
            {
                m_bgActive.Draw(state);
            }
            m_TexturedElement.Draw(state);
            if (m_bOverlayInactive)
            {
                m_bgOverlayInactive.Draw(state);
            }
        }

        /// <summary>
        /// Each state setter swaps the displayed texture and resets the crop to that texture's full
        /// size; only hover sets m_bActive, which shows the frame.
        /// </summary>
        public void SetIdle()
        {
            m_bActive = false;
            m_TexturedElement.Texture = m_TextureIdle;
            FitTexture();
        }

        public void SetHover()
        {
            m_bActive = true;
            m_TexturedElement.Texture = m_TextureHover;
           
            FitTexture();
            
        }
        /// <summary>
        /// The callback runs after the texture swap and receives the player slot index.
        /// </summary>
        public void SetUsed(int p_iPlayer)
        {
            m_bActive = false;
            m_TexturedElement.Texture = m_TextureUsed;

            FitTexture();
            
            if (m_xCallback != null) { m_xCallback(p_iPlayer); }
        }

        public void Update(Xen.UpdateState p_xState)
        {
        }

        /// <summary>
        /// Removes the button from the GUI draw target and drops its elements; only the text is
        /// released explicitly.
        /// </summary>
        public void Release()
        {
            cGame.s_xDrawTargetScreenGui.Remove(this);
            if (null != m_bgActive)
            {
                m_bgActive = null;
            }
            if (null != m_bgOverlayInactive)
            {
                m_bgOverlayInactive = null;
            }
            if (null != m_xText)
            {
                m_xText.Release();
                m_xText = null;
            }

            m_xCallback = null;

            m_TextureIdle = null;
            m_TextureHover = null;
            m_TextureUsed = null;

            m_TexturedElement = null;
        }

        public Vector2 Position
        {
            get
            {
                return m_TexturedElement.Position;
            }
        }

        /// <summary>
        /// Setting the idle texture does not change what is displayed; the new texture shows at the
        /// next SetIdle.
        /// </summary>
        public Texture2D IdleTex
        {
            set
            {
                m_TextureIdle = value;
                m_TexturedElement.HorizontalScaling = ElementScaling.Fixed;
                m_TexturedElement.VerticalScaling = ElementScaling.Fixed;
            }
            get
            {
                return m_TextureIdle;
            }
        }

        /// <summary>
        /// Crops to the full size of the texture currently displayed, so a displayed texture must
        /// be set.
        /// </summary>
        public void FitTexture()
        {
            Rectangle rec = new Rectangle(0, 0, m_TexturedElement.Texture.Width, m_TexturedElement.Texture.Height);
            m_TexturedElement.TextureCrop = rec;
            m_TexturedElement.HorizontalScaling = ElementScaling.Fixed;
            m_TexturedElement.VerticalScaling = ElementScaling.Fixed;
        }

        /// <summary>
        /// FitTexture fits the displayed texture, not the one just assigned unless that one is
        /// already shown.
        /// </summary>
        public Texture2D HoverTex
        {
            set
            {
                m_TextureHover = value;
                FitTexture();
            }
            get
            {
                return m_TextureHover;
            }
        }
        public Texture2D UsedTex
        {
            set
            {
                m_TextureUsed = value;
                FitTexture();
            }
            get
            {
                return m_TextureUsed;
            }
        }

        /// <summary>
        /// Re-centers after the text changes, because CenterText uses m_xText.Size.
        /// </summary>
        public string Text
        {
            get
            {
                return m_xText.Text;
            }
            set
            {
                m_xText.Text = value;
                CenterText();
            }
        }
    }
}
