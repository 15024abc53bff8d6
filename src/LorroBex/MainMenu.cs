/*
 * Main-menu entity. It aims the shared camera at the scene with a 45 degree field of view and
 * prepares a hidden "Press Start" label. On each update it destroys itself once the game has left
 * the main-menu state or its move component reports a finished move-to, stopping all pad vibration
 * first.
 */
using Xen;
using Xen.Ex;
using Xen.Camera;
using Xen.Ex.Geometry;
using Xen.Ex.Graphics;
using Xen.Ex.Graphics.Content;
using Xen.Ex.Graphics2D;
using Xen.Ex.Material;
using Xen.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorroBex
{
    public class MainMenu : Entity
    {
        const float fMOVE_DISTANCE_Y = 500.0f;

        public MainMenu()
        {
            cGame.s_xCamera.LookAt(new Vector3(0, 1, 0), new Vector3(0, 0, 1600), Vector3.Up);
            cGame.s_xCamera.Projection.FieldOfView = MathHelper.ToRadians(45f);

            m_xStringID = "MainMenu";
           
            m_bIsActive = true;
            BaseParent = this;

            iPlayerIdx = 0;

            bStartPressed = false;

            m_xPressStartText = new cText();
            m_xPressStartText.Text = "Press Start";
            // Centres the label horizontally from its measured width; the Y offset is 0.8 of the
            // window height, negated.
            m_xPressStartText.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xPressStartText.Size.X * 0.5f, cGame.s_WindowHeight * -0.8f);
            m_xPressStartText.bDraw = false;
        }

        public override void Update(UpdateState p_xState)
        {
 	        base.Update(p_xState);

            // On leaving the menu state, this queues a short rumble on all pads, zeroes the
            // light's intensity, then turns all vibration off again before destroying itself. The
            // cast needs GetComponent to return a PointLightComponent for the Light type.
            if (State.GetGameState() != State.GameState.MainMenu)
            {
                Vibration.VibrationOnAll(0, 0, 0.01f, 0.01f, -1, false);
                
                ((PointLightComponent)GetComponent(ComponentType.Light)).m_xPointLight.LightIntensity = 0f;

                Vibration.VibrationOffAll();
                
                Destroy();
            }

            // The entity is also destroyed when the move component's move-to completes; both
            // checks are made in the same update.
            if (m_xMove.bMoveToOnMoveToDone)
            {
                Vibration.VibrationOffAll();
                Destroy();
            }
        }

        public override void Release()
        {
            if (m_xPressStartText != null)
            {
                m_xPressStartText.Release();
                m_xPressStartText = null;
            }

            base.Release();
        }

        public int iPlayerIdx;
        public bool bStartPressed;
        cText m_xPressStartText;
    }
}
