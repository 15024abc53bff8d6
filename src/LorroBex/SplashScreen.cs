/*
 * Shows a centred splash texture under a full-screen black overlay. The overlay fades from opaque
 * to clear and back to opaque, then the splash destroys itself. A release of Start, Back, A, B, X
 * or Y on any of four pads ends it at once. Release removes both elements, clears
 * s_IsSplashShowing, switches to the main menu and creates it, then refreshes the trial flag. The
 * fade alpha is kept on a 0–255 scale and divided by 255 when Update builds the overlay colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xen;
using Xen.Ex.Graphics2D;
using Xen.Graphics;

namespace LorroBex
{
    public class SplashScreen : Entity, IContentOwner
    {
        #region Configuration

        /// <summary>
        /// Each fade step waits for more than 0.05 s to build up and moves the alpha by 6, so each
        /// half needs about 43 steps, more than 2.1 seconds.
        /// </summary>
        private const float fINCREASE_INTERVAL = 0.05f;
        private const float fINCREASE_VALUE = 6.0f;
        private const float m_fDuration = 3.0f;
        
        #endregion

        private TexturedElement m_xSplash;
        private SolidColourElement m_xFade;

        private string m_sSplashTexture;

        private float m_fAlpha;

        private float m_fFadeTick;

        private bool m_bFadeIn;

        /// <summary>
        /// True from construction until Release.
        /// </summary>
        public static bool s_IsSplashShowing = false;

        #region Initialization

        public SplashScreen(string p_sSplashTexture)
        {
            s_IsSplashShowing = true;
            m_bFadeIn= true;
            m_sSplashTexture = p_sSplashTexture;

            m_fAlpha = 0;
            m_fFadeTick = 0;
            
            // Create
            m_xSplash = new TexturedElement(new Vector2((float)1024 * cGame.s_WindowWidth / 1280, (float)104 * cGame.s_WindowHeight / 720));
            // Size is 1024x104 scaled by the window against 1280x720, for example 1536x156 at
            // 1920x1080. The position centres it using that size.
            m_xSplash.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xSplash.Size.X * 0.5f, cGame.s_WindowHeight * 0.5f - m_xSplash.Size.Y * 0.5f);
            m_xSplash.AlphaBlendState = AlphaBlendState.Alpha;

            cGame.s_xContentRegister.Add(this);
            cGame.s_xDrawTargetScreenGui.Add(m_xSplash);

            // m_bFadeIn was set just above, so the overlay always starts fully black.
            if (m_bFadeIn)
            {
                m_fAlpha = 255;
            }

            m_xFade = new SolidColourElement(new Color(0, 0, 0, m_fAlpha), new Vector2(cGame.s_WindowWidth, cGame.s_WindowHeight));
            m_xFade.AlphaBlendState = AlphaBlendState.Alpha;
            m_xFade.Position = new Vector2(0, 0);
            cGame.s_xDrawTargetScreenGui.Add(m_xFade);
        }

        #endregion

        #region LoadContent

        public void LoadContent(ContentState state)
        {
            m_xSplash.Texture = state.Load<Texture2D>(m_sSplashTexture);
        }

        public void UnloadContent(ContentRegister content, DrawState state) { }

        #endregion

        public override void Update(UpdateState p_xState)
        {
            //Fading
            if (m_bFadeIn)
            {
                // Alpha goes down while fading in and up while fading out, one step per interval.
                if (m_fFadeTick > fINCREASE_INTERVAL)
                {
                    m_fFadeTick = 0f;
                    m_fAlpha -= fINCREASE_VALUE;

                    m_xFade.Colour = new Color(0, 0, 0, m_fAlpha / 255);

                    // Example: from 255, 43 steps of 6 reach -3, which switches to fading out. The
                    // climb then starts at -3.
                    if (m_fAlpha <= 0)
                    {
                        m_bFadeIn = false;
                    }
                }

                m_fFadeTick += p_xState.DeltaTimeSeconds;
            }
            else
            {
                if (m_fFadeTick > fINCREASE_INTERVAL)
                {
                    m_fFadeTick = 0f;
                    m_fAlpha += fINCREASE_VALUE;

                    m_xFade.Colour = new Color(0, 0, 0, m_fAlpha / 255);

                    // From -3, 43 steps reach 255, which passes 254 and ends the splash.
                    if (m_fAlpha >= 254)
                    {
                        Destroy();
                    }
                }

                m_fFadeTick += p_xState.DeltaTimeSeconds;
            }

            // Any of these button releases on any pad skips the rest of the fade.
            for (int i = 0; i < 4; ++i)
            {
                if (
                        p_xState.PlayerInput[i].InputState.Buttons.Start.OnReleased ||
                        p_xState.PlayerInput[i].InputState.Buttons.Back.OnReleased ||
                        p_xState.PlayerInput[i].InputState.Buttons.A.OnReleased ||
                        p_xState.PlayerInput[i].InputState.Buttons.B.OnReleased ||
                        p_xState.PlayerInput[i].InputState.Buttons.X.OnReleased ||
                        p_xState.PlayerInput[i].InputState.Buttons.Y.OnReleased
                    )
                {
                    Destroy();
                    return;
                }
            }
        }

        public override void Release()
        {
            base.Release();
            s_IsSplashShowing = false;
            cGame.s_xDrawTargetScreenGui.Remove(m_xSplash);
            cGame.s_xDrawTargetScreenGui.Remove(m_xFade);
            m_xSplash = null;
            m_xFade = null;
            // The main menu is entered and created here, so it follows however the splash ends.
            State.SetState (State.GameState.MainMenu, true);
            ((MainMenuState)State.GetState ()).Create();

            // Trial check
            if (Guide.IsTrialMode)
                cGame.s_bTrial = true;
            else
                cGame.s_bTrial = false;
        }
    }
}
