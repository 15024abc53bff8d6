/*
 * Loads a 2D texture by resource name through Xen content registration and writes it into the
 * parent's material shader texture map when loading finishes. ApplyTexture(string) changes the
 * name and registers again so a new load can follow.
 */
using Microsoft.Xna.Framework.Graphics;

using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
using Xen;
using Xen.Camera;
using Xen.Ex.Graphics;
using Xen.Graphics;
using MCoreInput = Microsoft.Xna.Framework.Input;

namespace LorroBex
{
    #region TEXTURECOMPONENT
    public class TextureComponent : Component, Xen.IContentOwner
    {
        #region Members

        // The texture itself
        private Texture2D m_xTexture;

        // Path and name of texture
        private string m_sResourceName;

        #endregion

        #region Properties

        public Texture2D Texture
        {
            get { return m_xTexture; }
            set { m_xTexture = value; }
        }

        public string ResourceName
        {
            get
            {
                return m_sResourceName;
            }
        }

        #endregion

        #region Constructor

        public TextureComponent(Entity p_xOwner, string p_sResourceName)
        {
            m_xParent = p_xOwner;
            m_xType = ComponentType.Texture;


            m_sResourceName = p_sResourceName;

            // In both branches the constructor adds the component to the global content register.
            if (m_xParent.eType == EntityType.Hud || m_xParent.eType == EntityType.PlayerRing || (m_xParent.BaseParent != null && m_xParent.BaseParent.eType == EntityType.Hud))
            {
                cGame.s_xGlobalContentRegister.Add(this);
            }
            else
            {
                cGame.s_xGlobalContentRegister.Add(this);
            }

        }
        #endregion

        #region Content
        public void LoadContent(Xen.ContentState state)
        {
            m_xTexture = state.Load<Texture2D>(m_sResourceName);
            // Tags the loaded texture with its resource name, which lets other code identify which
            // texture a shader currently holds.
            m_xTexture.Name = m_sResourceName;
            ApplyTexture();
        }

        /// <summary>
        /// The swap takes effect only when the register calls LoadContent. HUD and player-ring
        /// parents use the global register and others use the per-game register. Unlike the
        /// constructor, this does not check BaseParent.
        /// </summary>
        public void ApplyTexture(string p_sTexture)
        {
            m_sResourceName = p_sTexture;
            if (m_xParent.eType == EntityType.Hud || m_xParent.eType == EntityType.PlayerRing )
            {
                cGame.s_xGlobalContentRegister.Add(this);
            }
            else
            {
                cGame.s_xContentRegister.Add(this);
            }

        }

        public void ApplyTexture()
        {
            // Without a material shader the texture is loaded but not shown.
            if (m_xParent.MaterialShader != null)
                m_xParent.MaterialShader.Shader.Textures.TextureMap = m_xTexture;

        }

        public void UnloadContent(Xen.ContentRegister content, Xen.DrawState state)
        {

        }
        #endregion

        #region DESTRUCTOR
        public override void Release()
        {
            m_xTexture = null;
            base.Release();
        }
        #endregion
    }

    #endregion
}
