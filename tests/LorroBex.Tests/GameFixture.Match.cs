using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;

namespace LorroBex.Tests
{
	/// <summary>Reaching a match the way a player does, arranging kills through the game's own damage code,
	/// and reading what the scoreboard, sudden death and end screen show.</summary>
	public partial class GameFixture
	{
		public void StepUntilState(State.GameState p_eState, int p_iMaxFrames)
		{
			StepUntil(() => State.GetGameState() == p_eState, p_iMaxFrames);
		}

		/// <summary>Waits for the main menu (splash, end screen); gameplay and customise are left with Back.</summary>
		public void ToMainMenu()
		{
			// At most 30 s of frames (1800). From gameplay or customise, Escape goes back;
			// anything else (splash, end screen) is waited out.
			for (int i = 0; i < 60 * 30 && State.GetGameState() != State.GameState.MainMenu; i++)
			{
				if (State.GetGameState() == State.GameState.GamePlay || State.GetGameState() == State.GameState.CharacterCustomize)
					Press(Keys.Escape);
				else
					Step(1);
			}
			// With one frame allowed, this only asserts that the main menu was reached.
			StepUntilState(State.GameState.MainMenu, 1);
		}

		/// <summary>The round time of GamePlayState (120 s in the game).</summary>
		public static void SetRoundTime(float p_fSeconds)
		{
			typeof(GamePlayState).GetField("fRoundTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(State.GetInstance().xGamePlayState, p_fSeconds);
		}

		/// <summary>Main menu -> Start Game -> team options (A: player one has no pad, so the game makes him a bot;
		/// A again starts) -> customise, where the bots ready themselves -> countdown -> the first round.
		/// p_axTeamKeys are pressed in the team options first (arrows: D-pad).</summary>
		public void StartBotMatch(params Keys[] p_aeTeamKeys)
		{
			ToMainMenu();
			Press(Keys.Enter);
			StepUntilState(State.GameState.TeamOptions, 10);
			foreach (Keys eKey in p_aeTeamKeys)
				Press(eKey);
			// C twice: the first makes player one, who has no pad, a bot; the second starts.
			Press(Keys.C);
			Press(Keys.C);
			StepUntilState(State.GameState.CharacterCustomize, 10);
			// 15 s (900 frames) for the bots to ready and the countdown to end.
			StepUntilState(State.GameState.GamePlay, 60 * 15);
		}

		/// <summary>p_xKiller's melee hits p_xVictim until he dies (Player.HandleCollision: damage, the last hitter's kill).</summary>
		public static void Kill(Player p_xKiller, Player p_xVictim)
		{
			// Each pass is one melee hit through the game's damage code, and the hit entity is
			// destroyed right after so none outlives its collision. The loop ends only once a hit
			// can kill, so the melee must deal damage.
			while (!p_xVictim.m_bIsDead)
			{
				MeleeEntity xHit = new MeleeEntity(p_xKiller, p_xKiller.PlayerAbilityComponent.Melee.xMeleeData);
				p_xVictim.HandleCollision(xHit);
				xHit.Destroy();
			}
		}

		/// <summary>The level's deadly stomper lands on p_xVictim (Player.HandleCollision).</summary>
		public static void Stomp(Player p_xVictim)
		{
			object xLevel = typeof(GamePlayState).GetField("m_xLevel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(State.GetInstance().xGamePlayState);
			cLevelPieceStomper xStomper = ((cLevel)xLevel).m_levelPieceStomper;
			p_xVictim.HandleCollision((Entity)typeof(cLevelPieceStomper).GetField("m_xDeadlyStomper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(xStomper));
		}

		internal static Scoreboard Board()
		{
			return (Scoreboard)typeof(ScoreBoardState).GetField("m_xScoreBoard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(State.GetInstance().xScoreBoardState);
		}

		/// <summary>Column p_iText (Scoreboard.TextEnum) of the four rows, top to bottom.</summary>
		public static string[] Column(int p_iText)
		{
			Scoreboard xBoard = Board();
			return new[] { xBoard.PlayerOne[p_iText].Text.ToString(), xBoard.PlayerTwo[p_iText].Text.ToString(), xBoard.PlayerThree[p_iText].Text.ToString(), xBoard.PlayerFour[p_iText].Text.ToString() };
		}

		public static cText Text(object p_xOwner, string p_sField)
		{
			if (p_xOwner == null)
				return null;
			return (cText)p_xOwner.GetType().GetField(p_sField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p_xOwner);
		}

		/// <summary>Notes p_xProbe's value at every update (a frame may run several when the machine lags) until the main menu.</summary>
		public class Watch : Xen.IUpdate
		{
			public readonly List<string> Seen = new List<string>();
			private readonly Func<string> m_xProbe;

			public Watch(Func<string> p_xProbe)
			{
				m_xProbe = p_xProbe;
				cGame.s_xUpdateMgr.Add(this);
			}

			public Xen.UpdateFrequency Update(Xen.UpdateState p_xState)
			{
				string sValue = m_xProbe();
				// Only changes are kept: probes of "3", "3", "2" give ["3", "2"].
				if (Seen.Count == 0 || Seen[Seen.Count - 1] != sValue)
					Seen.Add(sValue);
				// Terminate takes the watch out of the update manager once the main menu is
				// reached.
				return State.GetGameState() == State.GameState.MainMenu ? Xen.UpdateFrequency.Terminate : Xen.UpdateFrequency.VideoRefreshRate;
			}
		}

		public void KeysDown(params Keys[] p_aeKeys)
		{
			// All keys go into SDL's queue before the two frames, so the game sees them down
			// together.
			foreach (Keys eKey in p_aeKeys)
				PushKey(0x300, eKey);
			Step(2);
		}

		public void KeysUp(params Keys[] p_aeKeys)
		{
			foreach (Keys eKey in p_aeKeys)
				PushKey(0x301, eKey);
			Step(2);
		}
	}
}
