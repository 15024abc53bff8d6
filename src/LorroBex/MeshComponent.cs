/*
 * Wraps a Xen model instance as an entity component. It registers for content loading, using the
 * global register for HUD and player-ring entities (or children of a HUD) and the per-game
 * register otherwise, and it adds itself to the screen draw target. Draw pushes the parent's world
 * matrix and optional material shader, draws the model, then pops both. Ring, shield and ultimate
 * entities are drawn with additive alpha blending, and only when the parent's bDrawAdditive is
 * set. AddTempTexture swaps the shader's texture map for a set time, and Update restores it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Xen;
using Xen.Camera;
using Xen.Ex.Graphics;
using Xen.Graphics;

namespace LorroBex
{
    public class MeshComponent : Component, Xen.IDraw, Xen.ICullable, Xen.IContentOwner
    {
        #region Members

        private Xen.Ex.Graphics.ModelInstance m_xModel;
        private string m_sResourceName;

        /// <summary>
        /// Public switch that a caller can clear to skip drawing this mesh entirely.
        /// </summary>
        public bool m_bDrawThis;
        private bool m_bDraw;

        /// <summary>
        /// Distance from the model origin down to its lowest point. For example, a static bounds
        /// minimum Y of -12 gives 12.
        /// </summary>
        private float m_fGroundOffset;

        /// <summary>
        /// Texture map that was in the shader before a temporary texture replaced it. It is
        /// restored by Update.
        /// </summary>
        private Texture2D m_xSavedTexture;
        private bool m_bTempTextureAdded;
        private float m_fAddTick;
        private float m_fAddTime;

        #endregion

        #region Properties

        public ModelInstance Model
        {
            get { return m_xModel; }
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

        public MeshComponent(Entity xEntity, string sResName)
        {
            m_xType = ComponentType.Mesh;
            m_sResourceName = sResName;

            m_xParent = xEntity;

            m_xModel = new Xen.Ex.Graphics.ModelInstance();
            m_xModel.LightCollection = cGame.s_xLightCollection;
            
            if (m_xParent.eType == EntityType.Hud || m_xParent.eType == EntityType.PlayerRing || (m_xParent.BaseParent != null && m_xParent.BaseParent.eType == EntityType.Hud))
            {
                cGame.s_xGlobalContentRegister.Add(this);
            }
            else
            {
                cGame.s_xContentRegister.Add(this);
            }

            cGame.s_xDrawTargetScreen.Add(this);
            m_fGroundOffset = Math.Abs(m_xModel.ModelData.StaticBounds.Minimum.Y);
            m_bDraw = true;
            m_bDrawThis = true;

            m_bTempTextureAdded = false;
        }

        #endregion

        #region Update

        public override void Update(Entity xEntity, UpdateState p_xState)
        {
            // Once the timer passes the requested time, the saved texture is put back. If the
            // parent has no material shader at that moment, the flag stays set and the check
            // repeats every frame.
            if (m_bTempTextureAdded)
            {
                if (m_fAddTick > m_fAddTime)
                {
                    if (m_xParent.MaterialShader != null)
                    {
                        m_xParent.MaterialShader.Shader.Textures.TextureMap = m_xSavedTexture;
                        m_bTempTextureAdded = false;
                    }
                }
                else
                {
                    m_fAddTick += p_xState.DeltaTimeSeconds;
                }
            }
            base.Update(xEntity, p_xState);
        }
        #endregion

        #region Draw

        /// <summary>
        /// Shows p_xTexture for p_fAddTime seconds. Each call restarts the timer.
        /// </summary>
        public void AddTempTexture(Texture2D p_xTexture, float p_fAddTime)
        {
            m_fAddTime = p_fAddTime;
            m_fAddTick = 0f;
            if (m_xParent.MaterialShader != null)
            {
                // The original is saved only when no temporary texture is active. A second call
                // during an active swap therefore still restores the real original, not the first
                // temporary one.
                if (!m_bTempTextureAdded)
                    m_xSavedTexture = m_xParent.MaterialShader.Shader.Textures.TextureMap;
                m_xParent.MaterialShader.Shader.Textures.TextureMap = p_xTexture;
            }
            m_bTempTextureAdded = true;
        }

        public void Draw(DrawState state)
        {
            if (m_bDrawThis)
            {
                Microsoft.Xna.Framework.Matrix mxWorldMatrix = m_xParent.Transform.WorldMatrix;
                state.WorldMatrix.PushMultiply(ref mxWorldMatrix);
                
                if(m_xParent.MaterialShader != null)
                    state.Shader.Push(m_xParent.MaterialShader.Shader);

                // For these three types, the mesh is skipped entirely unless bDrawAdditive is set.
                if (m_xParent.eType == EntityType.PlayerRing || m_xParent.eType == EntityType.Shield || m_xParent.eType == EntityType.Ultimate)
                {
                    if (m_xModel != null && m_bDraw && m_xParent.bDrawAdditive)
                    {
                        // Render state is pushed and popped around the additive draw so the blend
                        // change does not affect later draws.
                        state.RenderState.Push();
                        state.RenderState.CurrentBlendState.SetToAlphaAdditiveBlending();
                        state.RenderState.CurrentBlendState.Enabled = true;
                        m_xModel.Draw(state);
                        state.RenderState.Pop();
                    }
                }
                else
                {
                    if (m_xModel != null && m_bDraw)
                    {
                        m_xModel.Draw(state);
                    }
                }

                // The pops mirror the pushes above, with the same MaterialShader null check, so
                // the matrix and shader stacks stay balanced.
                state.WorldMatrix.Pop();
                if (m_xParent.MaterialShader != null)
                    state.Shader.Pop();

            }

        }

        #endregion

        #region Content


        public void LoadContent(Xen.ContentState state)
        {
            // Fills the model instance created in the constructor with data loaded by resource
            // name once the content register calls this.
            m_xModel.ModelData = state.Load<Xen.Ex.Graphics.Content.ModelData>(m_sResourceName);
        }

        public void UnloadContent(Xen.ContentRegister content, Xen.DrawState state)
        {
        }
        #endregion

        #region Methods

        public void OverrideCustomShader(Xen.Graphics.IShader p_xShader)
        {

        }

        public bool CullTest(ICuller culler)
        {

            // Matrix is a struct, so this copy is taken before UpdateTranslation runs. The cull
            // test uses the world matrix as it stood before that call.
            Microsoft.Xna.Framework.Matrix mxWorldMatrix = m_xParent.Transform.WorldMatrix;

            m_xParent.Transform.UpdateTranslation();
            return m_xModel.CullTest(culler, ref mxWorldMatrix);
            
        }

        #endregion

        #region DESTRUCTOR

        public override void Release()
        {
            // Only the screen draw target registration is undone here.
            cGame.s_xDrawTargetScreen.Remove(this);

            if (m_xSavedTexture != null)
            {
                m_xSavedTexture = null;
            }

            m_xModel = null;

            base.Release();
        }

        #endregion
    }
}
