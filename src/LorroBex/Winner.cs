/*
 * Victory scene entity. The constructor needs the static s_xPlayer set to the winner and otherwise
 * destroys itself. It gathers the winner's team in team modes, builds the winning text, replaces
 * the lights with one magenta point light, and disables all four players. It then re-enables only
 * the winner and teammates at fixed spots with rotation 0. Update keeps them topped up, fires
 * their ultimates once after a delay and then sets a time to live of 5. Release hands the players
 * back disabled and not playing, clears the statics and releases the end-screen state.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xen;
using Xen.Input;
using Xen.Input.State;
using Xen.Graphics;
using Xen.Ex.Graphics;

namespace LorroBex
{	
	public class Winner : Entity
	{
	/// <summary>
	/// Seconds before the ultimates fire; raised to 1000 after firing so the branch does not fire
	/// again for 1000 seconds.
	/// </summary>
	float m_fDelayUntilUlti = 3.4f;
	float m_fDelayUntilUltiTick;
		
	cText m_xWinnerText;
	public static Player s_xPlayer;
	List<Player> m_axTeam;
	
	public Winner()
	{
	if (s_xPlayer == null)
	{
	Destroy();
	return;
	}
		
	m_axTeam = new List<Player>();
	
	if (s_xPlayer.m_eTeam == Player.eTeamType.Blue || s_xPlayer.m_eTeam == Player.eTeamType.Red)	// Collect the winner's teammates
	{
		// Every other slot on the winner's team is a teammate; the winner itself is skipped.
		for(int i = 0; i < 4; ++i)
		{
			if(cGame.m_axPlayerList[i] != s_xPlayer && cGame.m_axPlayerList[i].m_eTeam == s_xPlayer.m_eTeam)
			{		
			m_axTeam.Add(cGame.m_axPlayerList[i]);
			}
		}
	}

#region cText
	m_xWinnerText = new cText();
	
	m_xWinnerText.Font = cGame.s_xConsolasBold72;
	m_xWinnerText.Color = s_xPlayer.xPlayerData.xColor;

	// Player index is zero-based, so index 0 is shown as Player 1.
	if (s_xPlayer.m_eTeam == Player.eTeamType.Free4All)					// If player is free4all
	m_xWinnerText.Text = "Player " + ((int)s_xPlayer.m_ePlayerIndex + 1) + " Wins!";
	else																// Otherwise he is part of a team (blue or red)							
	{
		string sTeamWinner;
		// Team name comes from the winner's colour; any colour other than blue, red or green is
		// shown as YELLOW.
		if(s_xPlayer.xPlayerData.xColor == Color.Blue) sTeamWinner = "BLUE";		
		else if(s_xPlayer.xPlayerData.xColor == Color.Red) sTeamWinner = "RED";		
		else if(s_xPlayer.xPlayerData.xColor == Color.Green) sTeamWinner = "GREEN";		
		else sTeamWinner = "YELLOW";		
			
		m_xWinnerText.Text = "Team " + sTeamWinner + " Wins!";			
	}
	
	// Centred horizontally by subtracting half the text width from half the window width.
	m_xWinnerText.Position = new Vector2(cGame.s_WindowWidth * 0.5f - (m_xWinnerText.Size.X * 0.5f), cGame.s_WindowHeight * -0.75f); 
#endregion cText
	
	cGame.s_xLightCollection.RemoveAllLights();
	
	AddComponent(new TransformComponent(this, cLevel.s_xWorldBounds.vCenter + new Vector3(-360, 500, 0)));
	AddComponent(new PointLightComponent(this, Vector3.Zero, true, 3500.0f, Color.Magenta, 0.1f));
	
	// Setup players
	
	for(int i = 0; i < 4; ++i)
	{
		cGame.m_axPlayerList[i].Enabled = false;						// Disable players
		cGame.m_axPlayerList[i].BtnLayout.bEnabled = false;				// Disable button layout
	}
	
	{
	s_xPlayer.Enabled = true;
	// Winner stands at -350 X from the world centre; teammates go to -100 for the first and -700
	// for the rest, on either side.
	s_xPlayer.Transform.Position = cLevel.s_xWorldBounds.vCenter + new Vector3(-350, 0, 0);
	
	s_xPlayer.Transform.SetRotationY(0.0f);
	}
		
	for (int i = 0; i < m_axTeam.Count; ++i)
	{
	m_axTeam[i].Enabled = true;
	m_axTeam[i].Transform.SetRotationY(0);
		
	//First teammate stands closest to the winner
	if (i == 0)
		m_axTeam[i].Transform.Position = cLevel.s_xWorldBounds.vCenter + new Vector3(-100, 0, 0);
	else // Rest stand further back
		m_axTeam[i].Transform.Position = cLevel.s_xWorldBounds.vCenter + new Vector3(-700, 0, 0);
	}
	m_fDelayUntilUltiTick = 0.0f;
	}
	
	public override void Update(UpdateState p_xState)
	{
	base.Update(p_xState);
		
	if (s_xPlayer != null)
	{
	// Refilled every frame: Lannefen 70 passes Ultimate's more-than-30 check and, if still 70 when
	// the cast reads it, selects tier 2.
	s_xPlayer.Health = 100f;
	s_xPlayer.Lannefen = 70f; 
	s_xPlayer.PlayerAbilityComponent.Lannefen.Activate();
		
	for (int i = 0; i < m_axTeam.Count; ++i)
	{
	m_axTeam[i].Health = 100f;
	m_axTeam[i].Lannefen = 70f;
	m_axTeam[i].PlayerAbilityComponent.Lannefen.Activate();
	}
	}
	
		if (m_fDelayUntilUltiTick >= m_fDelayUntilUlti)
		{
			// Fires once the tick reaches the delay, 3.4 seconds after construction.
			s_xPlayer.PlayerAbilityComponent.Ultimate.Activate();
			for (int i = 0; i < m_axTeam.Count; ++i)
				m_axTeam[i].PlayerAbilityComponent.Ultimate.Activate();

			m_fDelayUntilUltiTick = 0.0f;
			m_fDelayUntilUlti = 1000f;
			fTimeToLive = 5;
		}
		
		else
		{
			m_fDelayUntilUltiTick += p_xState.DeltaTimeSeconds;
		}
	}
	
	public override void Release()
	{
	#region player
	// Players are left disabled and not playing with button layouts re-enabled; clearing the
	// static s_xPlayer means a later Winner needs it set again.
	if (s_xPlayer != null)
	{
		s_xPlayer.BtnLayout.bEnabled = true;
		s_xPlayer.Enabled = false;
		s_xPlayer.bPlaying = false;
		s_xPlayer = null;
	}
	#endregion player	
	
	#region Team
	if (m_axTeam != null)
	{
		for(int i =0; i < m_axTeam.Count; ++i)
		{
			m_axTeam[i].BtnLayout.bEnabled = true;
			m_axTeam[i].Enabled = false;
			m_axTeam[i].bPlaying = false;
			m_axTeam[i] = null;
		}
		
	m_axTeam = null;
	}
	#endregion Team
	
	if (m_xWinnerText != null)
	{
	m_xWinnerText.Release();
	m_xWinnerText = null;
	}
	
	base.Release ();
	// Clears the end screen's reference to this winner, then releases the end-screen state with
	// true as its create-next-state flag.
	EndScreenState.s_xWinner = null;
	
	State.GetInstance().xEndScreenState.Release(true);
	}
}
}
