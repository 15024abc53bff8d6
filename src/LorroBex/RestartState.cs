/*
 * Tears down every game state and restarts from the main menu. Create clears the lights and
 * releases each state without creating a next one. It releases itself last with true. That release
 * resets round data, replaces the content register, forces a collection and then creates the main
 * menu.
 */
using System;

using Xen;
using Xen.Graphics;
using Xen.Input.State;
using Xen.Camera;
using Xen.Ex.Graphics;
using Xen.Ex.Graphics2D;
using Xen.Ex.Geometry;
using Xen.Ex.Material;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LorroBex
{
	public class RestartState : State
	{
		public RestartState() : base()
		{
			
		}

		public override void Create()
		{
			if (cGame.s_xLightCollection != null)
			{
				cGame.s_xLightCollection.RemoveAllLights();
			}

			State.GetInstance().xMainMenuState.Release(false);
			State.GetInstance().xCharacterCustomizeState.Release(false);
			State.GetInstance().xLoadScreenState.Release(false);
			State.GetInstance().xGamePlayState.Release(false);
			State.GetInstance().xScoreBoardState.Release(false);
			State.GetInstance().xSuddenDeathState.Release(false);
			State.GetInstance().xEndScreenState.Release(false);
			State.GetInstance().xInitNetState.Release(false);
			State.GetInstance().xCreateNetState.Release(false);
			State.GetInstance().xFindNetState.Release(false);
			// Releasing this state last with true makes the main menu get created only after all
			// other states are released.
			State.GetInstance().xRestartState.Release(true);
		}

		public override void Release(Boolean p_bCreateNextState)
		{
			base.Release(false);
			GamePlayState.ResetRoundVariables();

			s_xGame.NewContentRegister();
			// Forces a collection now, so objects dropped along with the old register are
			// reclaimed before the menu loads.
			GC.Collect();

			if (p_bCreateNextState)
			{
				State.SetState(State.GameState.MainMenu, false);
				State.GetInstance().xMainMenuState.Create();
			}
		}

		public override void Update(UpdateState p_xState)
		{
			base.Update(p_xState);

		}
	}
}
