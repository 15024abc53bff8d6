/*
 * Shows a single on-screen text message for a limited time. ShowText replaces the text and
 * restarts its timer. The per-frame Update, registered with the game's update manager on
 * construction, counts the time up and blanks the text once the lifetime is exceeded.
 */
using Xen;
using Xen.Camera;
using Xen.Graphics;
using Xen.Ex.Geometry;
using Xen.Ex.Graphics;
using Xen.Ex.Graphics2D;
using Xen.Ex.Material;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorroBex
{
    public class Log : IUpdate
    {
        private const bool ENABLED = false;

        private cText m_xText;
        private float m_fLifetime;
        private float m_fLifetimeTick;
        private static Log instance;

        public Log()
        {
            cGame.s_xUpdateMgr.Add(this);
        }

        public static void Init()
        {
        }

        /// <summary>
        /// Has no effect while no instance is set; otherwise it replaces the text and restarts the
        /// lifetime count from zero.
        /// </summary>
        public static void ShowText(string p_sText, float p_fLifetime)
        {
            if (instance == null)
            {
                return;
            }

            instance.m_xText.Text = "";
            instance.m_xText.Text = p_sText;
            instance.m_fLifetime = p_fLifetime;
            instance.m_fLifetimeTick = 0f;
        }

        public UpdateFrequency Update(UpdateState state)
        {
            if (instance == null)
            {
                return UpdateFrequency.VideoRefreshRate;
            }

            // A lifetime of 0 means no message is showing, and the tick only advances while the
            // lifetime is nonzero. Once the tick exceeds the lifetime, the text is cleared and
            // both values return to 0; e.g. with a lifetime of 2, the text clears on the first
            // update after more than 2 seconds.
            if (instance.m_fLifetimeTick > instance.m_fLifetime)
            {
                instance.m_xText.Text = "";
                instance.m_fLifetime = 0f;
                instance.m_fLifetimeTick = 0f;
            }
            else if (instance.m_fLifetime != 0)
            {
                instance.m_fLifetimeTick += state.DeltaTimeSeconds;
            }

            return UpdateFrequency.VideoRefreshRate;
        }
    }
}
