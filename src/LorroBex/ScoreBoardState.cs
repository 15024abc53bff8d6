/*
 * Scoreboard screen state: Create builds the Scoreboard, clears the stomp-count flag and notifies
 * the gameplay state. Each Update turns off every player's overhead display and checks a button
 * combination that sets the flag back on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xen;
using Xen.Graphics;
using Xen.Camera;
using Xen.Input;
using Xen.Input.State;
using Xen.Ex.Graphics;
using Xen.Ex.Graphics.Content;
using Xen.Ex.Graphics2D;

namespace LorroBex
{
	public class ScoreBoardState : State
	{		
		private const int MAX_PLAYERS = 4;
		
		
		private Scoreboard m_xScoreBoard;
		
		// Constructors
		public ScoreBoardState ()
		{	
		}

		public override void Create ()
		{	
			
			base.Create ();
		m_xScoreBoard = new Scoreboard();
		
		State.s_bShowStompCount = false;
		
		State.GetInstance().xGamePlayState.ScoreboardIsDown();
		}
		
		public override void Release (bool p_bCreateNextState)
		{			
			// Always passes false to the base release, whatever the caller asked for.
			base.Release (false);
			
		m_xScoreBoard = null;
		
		if(cGame.s_xLightCollection != null)
		{
			cGame.s_xLightCollection.RemoveAllLights();
		}
		}
		
		public override void Update (UpdateState p_xState)
		{
		// All four slots are visited; the GUI is disabled for every slot, playing or not, and only
		// playing slots are checked for the combination.
		for(int i = 0; i < MAX_PLAYERS; ++i)
		{
		if(cGame.m_axPlayerList[i].bPlaying)
		{
			if(p_xState.PlayerInput[i].InputState.Buttons.LeftStickClick.IsDown)
			{
			if(p_xState.PlayerInput[i].InputState.Buttons.RightStickClick.IsDown)
			{
			if(p_xState.PlayerInput[i].InputState.Buttons.LeftShoulder.IsDown)
			{
			if(p_xState.PlayerInput[i].InputState.Buttons.RightShoulder.IsDown)
			{
			// Both triggers must read exactly 1.0, fully pulled, while both stick clicks and both
			// shoulders are held.
			if(p_xState.PlayerInput[i].InputState.Triggers.LeftTrigger == 1.0f)
			{
			if(p_xState.PlayerInput[i].InputState.Triggers.RightTrigger == 1.0f)
			{
				State.s_bShowStompCount = true;
			}}}}}}
		}
	
		((PlayerGuiComponent)cGame.m_axPlayerList[i].GetComponent(ComponentType.PlayerGui)).Enabled = false;
		}
			
			base.Update (p_xState);
		}
		public override void HandleInput(UpdateState p_xState)
		{
			base.HandleInput (p_xState);
		}
	}
}
