/*
 * Game state that shows a loading screen and, once its loading bar is full, tears itself down and
 * switches to the gameplay state.
 */
using System;

using Xen;
using Xen.Graphics;
using Xen.Ex.Graphics2D;
using Xen.Ex.Geometry;

namespace LorroBex
{
    public class LoadScreenState : State
    {
        public LoadScreenState()
            : base()
        {

        }

        public override void Create()
        {
            base.Create();
            
            if (m_xLoadScreen == null)
            {
                m_xLoadScreen = new LoadScreen();
            }
        }

        /// <summary>
        /// The base release is passed false so that the switch to gameplay happens here instead.
        /// The next state is created before the load screen is freed, and a forced collection that
        /// waits for finalizers then reclaims what loading left behind.
        /// </summary>
        public override void Release(bool p_bCreateNextState)
        {
            base.Release(false);

            if (p_bCreateNextState)
            {
                SetState(GameState.GamePlay, false);
                GetState().Create();
            }

            if(m_xLoadScreen != null)
            {
                m_xLoadScreen.Release();
                m_xLoadScreen = null;
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);

            // Percent is compared with exactly 1, so the bar has to reach full exactly for the
            // switch to fire.
            if (m_xLoadScreen.xLoadingBar.Percent == 1)
            {
                Release(true);
            }
        }

        private LoadScreen m_xLoadScreen;
    }
}
