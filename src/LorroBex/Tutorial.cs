/*
 * Full-screen tutorial slideshow drawn on the GUI target, made of a background, a page image and a
 * controls overlay. Any of the four players can page forward (D-pad right, A, or stick right) or
 * back (D-pad left or stick left), and paging wraps around. The controls overlay is shown only on
 * page 0. B or Back destroys the tutorial, and Release unregisters everything, clears
 * MainMenuState.s_xTutorial and restores cText.bDrawAll.
 */
using System.Collections.Generic;
using Xen.Input.State;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MCoreInput = Microsoft.Xna.Framework.Input;

using Texture = Microsoft.Xna.Framework.Graphics.Texture2D;
using Xen.Ex.Graphics2D;

namespace LorroBex
{
    public class Tutorial: Entity, Xen.IContentOwner
    {
        #region Variables
        private List<Texture> m_axTextures;
        private TexturedElement m_xTexture;
        private TexturedElement m_xBg;
        private TexturedElement m_xControls;
        private int m_iCurIdx;

        /// <summary>
        /// Minimum seconds between stick-driven page turns. D-pad and button presses are not
        /// limited by it.
        /// </summary>
        private float m_fInputInterval;
        private float m_fLastInput;
        #endregion

        #region Constructors
        public Tutorial()
        {
            m_fInputInterval = 0.8f;
            m_fLastInput = 0.0f;
            m_axTextures = new List<Texture>();
            m_xBg = new TexturedElement(new Vector2(cGame.s_WindowWidth, cGame.s_WindowHeight));
            m_xBg.AlphaBlendState = Xen.Graphics.AlphaBlendState.Alpha;

            // Sized from an 860 px square at a 1280x720 reference. At 1920x1080 it becomes
            // 1290x1290, and at 1280x720 the position works out to (217.6, -115.2).
            m_xTexture = new TexturedElement(new Vector2(860f * (cGame.s_WindowWidth / 1280f), 860f * cGame.s_WindowHeight / 720f));
            m_xTexture.Position = new Vector2(cGame.s_WindowWidth * 0.17f, cGame.s_WindowHeight * -0.16f);
            m_xTexture.AlphaBlendState = Xen.Graphics.AlphaBlendState.Alpha;

            m_xControls = new TexturedElement(new Vector2(cGame.s_WindowWidth, cGame.s_WindowHeight));
            m_xControls.AlphaBlendState = Xen.Graphics.AlphaBlendState.Alpha;

           cGame.s_xContentRegister.Add(this);
            cGame.s_xDrawTargetScreenGui.Add(m_xBg);
            cGame.s_xDrawTargetScreenGui.Add(m_xTexture);
            cGame.s_xDrawTargetScreenGui.Add(m_xControls);

            m_iCurIdx = 0;
            m_xTexture.Texture = m_axTextures[m_iCurIdx];
            // Turns off drawing of all cText text while the tutorial is shown. Release turns it
            // back on.
            cText.bDrawAll = false;

        }
        #endregion

        #region Interfaces
        public void LoadContent(Xen.ContentState state)
        {
            m_xBg.Texture = state.Load<Texture>("Texture2D/Loading screen/Background");
            m_xControls.Texture = state.Load<Texture>("Texture2D/Loading screen/Controls");
            // Nine pages are added. The first two use the same image, and page 0 also carries the
            // controls overlay.
            m_axTextures.Add(state.Load<Texture>("Texture2D/Loading screen/Grenade"));
            m_axTextures.Add(state.Load<Texture>("Texture2D/Loading screen/Grenade"));
            m_axTextures.Add(state.Load<Texture>("Texture2D/Loading screen/Shield"));
            m_axTextures.Add(state.Load<Texture>("Texture2D/Loading screen/Melee"));
            m_axTextures.Add(state.Load<Texture>("Texture2D/Loading screen/Dash"));
            m_axTextures.Add(state.Load<Texture>("Texture2D/Loading screen/Jetpack"));
            m_axTextures.Add(state.Load<Texture>("Texture2D/Loading screen/Blaster"));
            m_axTextures.Add(state.Load<Texture>("Texture2D/Loading screen/Steam"));
            m_axTextures.Add(state.Load<Texture>("Texture2D/Loading screen/Lannefen"));
        }

        public void UnloadContent(Xen.ContentRegister content, Xen.DrawState state)
        {
        }

        #endregion

        #region Updates

        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);

            // Each player is checked in turn, so two players pressing in the same frame can each
            // turn a page.
            for( int i = 0; i < 4; i++ )
            {

                // Releases of D-pad right or A always turn the page. The stick turns it only if
                // 0.8 s of total time have passed since the last turn. Every turn resets that
                // timer.
                if (p_xState.PlayerInput[i].InputState.Buttons.DpadRight.OnReleased || p_xState.PlayerInput[i].InputState.Buttons.A.OnReleased ||
                    ((p_xState.PlayerInput[i].InputState.ThumbSticks.LeftStick.X > 0.5f) && (m_fInputInterval + m_fLastInput) < p_xState.TotalTimeSeconds))
                {
                    m_fLastInput = p_xState.TotalTimeSeconds;

                    if (m_iCurIdx < m_axTextures.Count - 1)
                    {
                        m_iCurIdx++;
                        cGame.s_xDrawTargetScreenGui.Remove(m_xControls);
                    }

                    else
                    {
                        // Wrapping from the last page back to 0 brings the controls overlay back.
                        m_iCurIdx = 0;
                        cGame.s_xDrawTargetScreenGui.Add(m_xControls);
                    }

                    m_xTexture.Texture = m_axTextures[m_iCurIdx];

                }

                else if (p_xState.PlayerInput[i].InputState.Buttons.DpadLeft.OnReleased || 
                    ((p_xState.PlayerInput[i].InputState.ThumbSticks.LeftStick.X < -0.5f) && (m_fInputInterval + m_fLastInput) < p_xState.TotalTimeSeconds))
                {
                    m_fLastInput = p_xState.TotalTimeSeconds;

                    if (m_iCurIdx > 0)
                    {
                        m_iCurIdx--;

                        // Stepping back onto page 0 shows the controls overlay again.
                        if (m_iCurIdx == 0)
                        {
                            cGame.s_xDrawTargetScreenGui.Add(m_xControls);
                        }
                    }
                    else
                    {
                        // Wrapping from page 0 to the last page hides the overlay.
                        m_iCurIdx = m_axTextures.Count - 1;
                        cGame.s_xDrawTargetScreenGui.Remove(m_xControls);
                    }

                    m_xTexture.Texture = m_axTextures[m_iCurIdx];

                }

                else if (p_xState.PlayerInput[i].InputState.Buttons.B.OnReleased || p_xState.PlayerInput[i].InputState.Buttons.Back.OnReleased)
                {
                    this.Destroy();
                }
            }

        }
        #endregion

        #region Destructors
        public override void Release()
        {
            base.Release();
            // Clears the menu's reference so the main menu no longer points at this released
            // tutorial.
            MainMenuState.s_xTutorial = null;
            cGame.s_xContentRegister.Remove(this);
            cGame.s_xDrawTargetScreenGui.Remove(m_xBg);
            cGame.s_xDrawTargetScreenGui.Remove(m_xTexture);
            cGame.s_xDrawTargetScreenGui.Remove(m_xControls);
            if (m_axTextures != null)
            {
                m_axTextures.Clear();
                m_axTextures = null;
            }
            if (m_xTexture != null)
            {
                m_xTexture = null;
            }
            if (m_xControls != null)
            {
                m_xControls = null;
            }
            cText.bDrawAll = true;
        }
        #endregion

    }
}
