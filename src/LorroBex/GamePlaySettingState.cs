/*
 * Shows the gameplay settings menu before a match for one chosen pad. HandleInput passes D-pad
 * left and right releases on to the menu, and Start, A or X leaves through Release(true), which
 * switches to the GamePlay state and creates it.
 */
using Microsoft.Xna.Framework;
using Xen.Ex.Graphics2D;
using Xen.Graphics;

namespace LorroBex
{
    public class GamePlaySettingState : State
    {
        #region - Members -
        private GamePlaySettingMenu m_xGamePlaySettingMenu;
        private int m_iPlayerIdx;
        #endregion

        #region - Methods -
        public GamePlaySettingState()
        {
            
        }
		/// <summary>
		/// Create, not the constructor, builds the menu and sets the pad HandleInput reads.
		/// </summary>
		public void Create( int p_iPlayerIdx )
		{
            base.Create();
			m_iPlayerIdx = p_iPlayerIdx;
            m_xGamePlaySettingMenu = new GamePlaySettingMenu();

		}
        #region Override - Methods -
        public override void Release(bool p_bCreateNextState)
        {
            base.Release(false);
            // The switch to GamePlay happens only when asked; the menu is released afterwards
            // either way.
            if (p_bCreateNextState)
            {
                State.SetState(State.GameState.GamePlay, false);
                ((GamePlayState)State.GetState()).Create();
            }
            if (m_xGamePlaySettingMenu != null)
            {
                m_xGamePlaySettingMenu.Release();
                m_xGamePlaySettingMenu = null;
            }
        }
        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);
        }
        public override void HandleInput(Xen.UpdateState p_xState)
        {
			// Handle exit.
			int idx = m_iPlayerIdx;
			if( p_xState.PlayerInput[idx].InputState.Buttons.Start.OnReleased ||
				p_xState.PlayerInput[idx].InputState.Buttons.A.OnReleased ||
				p_xState.PlayerInput[idx].InputState.Buttons.X.OnReleased )
			{
				// Returns at once because Release has set the menu to null.
				Release( true );
				return;
			}
			
			// Overwritten every frame, so each flag is true only on the frame its button is
			// released.
			m_xGamePlaySettingMenu.BtnLeftOnRelease = p_xState.PlayerInput[idx].InputState.Buttons.DpadLeft.OnReleased;
			m_xGamePlaySettingMenu.BtnRightOnRelease = p_xState.PlayerInput[idx].InputState.Buttons.DpadRight.OnReleased;
            base.HandleInput(p_xState);
        }
        #endregion
        #endregion
    }
}
