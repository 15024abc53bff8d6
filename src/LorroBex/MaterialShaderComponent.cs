/*
 * Wraps a MaterialShader built on the game's shared light collection. The shader gets white
 * diffuse and specular colours, specular power 32 and an empty texture set. The component then
 * registers itself for content loading in one of two registers, chosen by whether it belongs to a
 * Globe. Both content callbacks are empty, so registration adds no loading work.
 */
using Xen.Ex.Material;
using Xen;
using Xen.Graphics;

namespace LorroBex
{
    public class MaterialShaderComponent : Component, IContentOwner
    {

        public MaterialShaderComponent(Entity p_xParent)
        {
            m_xParent = p_xParent;
            m_xType = ComponentType.MaterialShader;
            m_xShader = new MaterialShader(cGame.s_xLightCollection);

            SetupShader();

            // The entity itself is checked first, then its BaseParent, with a null check so
            // parentless entities fall through to the regular register.
            if (m_xParent.eType == EntityType.Globe || (m_xParent.BaseParent != null && m_xParent.BaseParent.eType == EntityType.Globe))
                cGame.s_xGlobalContentRegister.Add(this);
            else
                cGame.s_xContentRegister.Add(this);
        }


        #region IContentOwner Members

        public void LoadContent(Xen.ContentState state)
        {
        }

        public void UnloadContent(Xen.ContentRegister content, Xen.DrawState state)
        {
        }

        #endregion


        public void SetupShader()
        {
            m_xShader.SpecularColour = new Microsoft.Xna.Framework.Vector3(1.0f, 1.0f, 1.0f);
            m_xShader.DiffuseColour = new Microsoft.Xna.Framework.Vector3(1.0f, 1.0f, 1.0f);
            m_xShader.SpecularPower = 32;
            // A fresh MaterialTextures replaces any textures set earlier, so calling SetupShader
            // again resets the material as well as the colours.
            m_xShader.Textures = new MaterialTextures();

        }



        public override void Release()
        {
            m_xShader = null;

            base.Release();
        }



        public MaterialShader Shader
        {
            get { return m_xShader; }
            set { m_xShader = value; }
        }

        private MaterialShader m_xShader;
    }
}
