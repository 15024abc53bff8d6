using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>Job 8: a round from the customise countdown to the scoreboard; Start, focus or pad loss, Back.</summary>
	[Collection("Game")]
	public class RoundTests
	{
		private readonly GameFixture m_xGame;

		public RoundTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		private static Player P(int p_iIdx) { return GameFixture.P(p_iIdx); }

		/// <summary>The seconds "Time left: N" shows, -1 when it is not shown.</summary>
		private static int TimeLeft()
		{
			// "Time left: " is 11 characters, hence Substring(11).
			cText xText = cText.s_axTexts.Find(x => x.bDraw && x.Text != null && x.Text.StartsWith("Time left: "));
			return xText == null ? -1 : int.Parse(xText.Text.Substring(11));
		}

		[Fact]
		public void ARoundOfBotsRunsOnGameTimeWithItsBannerTimeAndCountdownIntoTheScoreboardAndTheFinalRound()
		{
			m_xGame.InRound(false, new int[0], () =>
			{
				// Times below are measured in game time from the round's start.
				double fStart = m_xGame.GameSeconds;
				// the 5 x 4 arena, the four at their spawns, the banner, the round and the time, the HUD, the trial's tips
				Assert.Equal(5, cLevel.g_xLevelPieces.Length);
				Assert.All(cLevel.g_xLevelPieces, x => Assert.Equal(4, x.Length));
				for (int i = 0; i < 4; i++)
				{
					Assert.True(P(i).bPlaying && !P(i).m_bIsDead && P(i).AI.bEnabled);
					// Within 60 of each spawn point raised by 200.
					Assert.InRange(Vector3.Distance(P(i).Transform.Position, cLevel.m_iPlayerSpawn[i] + new Vector3(0, 200, 0)), 0f, 60f);
				}
				Assert.True(GameFixture.TextShown("ROUND 1"));
				Assert.True(GameFixture.TextShown("Round 1 of 2"));
				Assert.Equal(120, TimeLeft());
				Vector3 vDrone = GameFixture.Level.m_xLevelMisc.lightDrone1.Transform.Position;

				// After 60 updates the trial tips are up. The moving drone shows the level itself
				// is being updated.
				m_xGame.Step(60);
				Assert.True(GameFixture.TextShown("Tips are shown in trial version"));
				Assert.NotEqual(vDrone, GameFixture.Level.m_xLevelMisc.lightDrone1.Transform.Position);
				for (int i = 0; i < 4; i++)
				{
					// standing on the tiles, their bars over their heads
					Assert.InRange(P(i).Transform.Position.Y, 100f, 320f);
					PlayerGuiComponent xGui = (PlayerGuiComponent)P(i).GetComponent(ComponentType.PlayerGui);
					Assert.True(xGui.m_xHealthBar.bDraw);
					// The bar shows health / 100, compared to 2 decimals.
					Assert.Equal(P(i).Health * 0.01f, xGui.m_xHealthBar.Percent, 2);
				}

				// The shown seconds round up: 116.95 left shows 117, 59.5 shows 60 and 3.5 shows
				// 4.
				m_xGame.FastForward((float)(fStart + 3.05 - m_xGame.GameSeconds));
				Assert.False(GameFixture.TextShown("ROUND 1"));
				Assert.Equal(117, TimeLeft());
				m_xGame.FastForward((float)(fStart + 60.5 - m_xGame.GameSeconds));
				Assert.Equal(60, TimeLeft());

				// the last five seconds count down in the banner
				m_xGame.FastForward((float)(fStart + 116.5 - m_xGame.GameSeconds));
				Assert.Equal(4, TimeLeft());
				Assert.True(GameFixture.TextShown("4"));

				m_xGame.StepUntilFast(() => State.GetGameState() != State.GameState.GamePlay, 5f);
				Assert.Equal(State.GameState.ScoreBoard, State.GetGameState());
				// The round ends at 120 s of game time, within 0.05.
				Assert.InRange(m_xGame.GameSeconds - fStart, 119.95, 120.05);
				// The round count moves to 2 when round one ends.
				Assert.Equal(2, GamePlayState.iRoundCount);
				Assert.Equal(-1, TimeLeft());

				// after the scoreboard the bots spend the points it gave them, ready themselves, and the final round starts
				m_xGame.StepUntilFast(() => State.GetGameState() == State.GameState.CharacterCustomize, 20f);
				m_xGame.StepUntilFast(() => State.GetGameState() == State.GameState.GamePlay, 20f);
				for (int i = 0; i < 4; i++)
				{
					Assert.Equal(0, P(i).xPlayerData.iAbilityPoints);
					Assert.Equal(9, P(i).PlayerAbilityComponent.Missile.iLevel);
				}
				Assert.True(GameFixture.TextShown("FINAL ROUND"));
				Assert.True(GameFixture.TextShown("Round 2 of 2"));
			});
		}

		[DllImport("libSDL2-2.0.so.0")]
		private static extern uint SDL_GetWindowID(IntPtr p_xWindow);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_PushEvent(byte[] p_abEvent);

		/// <summary>The window gains or loses the focus (SDL_WINDOWEVENT FOCUS_GAINED 12 / FOCUS_LOST 13).</summary>
		private void Focus(bool p_bGained)
		{
			// SDL_Event is 56 bytes: the type at 0, the timestamp at 4 (left zero), the window id
			// at 8 and the window event code at 12.
			byte[] abEvent = new byte[56];
			BitConverter.GetBytes(0x200).CopyTo(abEvent, 0);
			BitConverter.GetBytes(SDL_GetWindowID(m_xGame.Game.Window.Handle)).CopyTo(abEvent, 8);
			abEvent[12] = (byte)(p_bGained ? 12 : 13);
			SDL_PushEvent(abEvent);
			// The pushed event is handled on a later update, hence the two steps.
			m_xGame.Step(2);
		}

		[Fact]
		public void StartPausesAndResumesFocusAndPadLossPauseAndBackLeavesForTheMainMenu()
		{
			m_xGame.InRound(true, new[] { 2, 3 }, () =>
			{
				Cue xMusic = cAudioManager.GetInstance().CList.Find(x => x.Name == "BGMLoop" && x.IsPlaying);
				Assert.NotNull(xMusic);
				m_xGame.Seconds(1f);

				m_xGame.PadPress(GameFixture.PAD_START);
				Assert.True(cGame.s_bPauseEnable);
				Vector3 vBot = P(1).Transform.Position;
				// Found without a bDraw filter, because the pause hides this text.
				cText xTime = cText.s_axTexts.Find(x => x.Text.StartsWith("Time left: "));
				string sTime = xTime.Text;
				m_xGame.Seconds(2f);
				Assert.Equal(vBot, P(1).Transform.Position);
				Assert.Equal(sTime, xTime.Text);
				Assert.False(GameFixture.TextShown(sTime));
				Assert.True(xMusic.IsPaused);
				// Animations freeze through a playback speed of 0.
				Assert.Equal(0f, P(1).Animation.AnimInstance.PlaybackSpeed);

				m_xGame.PadPress(GameFixture.PAD_START);
				Assert.False(cGame.s_bPauseEnable);
				m_xGame.Seconds(1.5f);
				Assert.NotEqual(vBot, P(1).Transform.Position);
				Assert.NotEqual(sTime, xTime.Text);
				Assert.True(GameFixture.TextShown(xTime.Text));
				Assert.True(xMusic.IsPlaying && !xMusic.IsPaused);
				Assert.NotEqual(0f, P(1).Animation.AnimInstance.PlaybackSpeed);

				// the window loses the focus
				if (!m_xGame.Game.IsActive)
					Focus(true);
				Focus(false);
				Assert.True(cGame.s_bPauseEnable);
				Focus(true);
				m_xGame.PadPress(GameFixture.PAD_START);
				Assert.False(cGame.s_bPauseEnable);

				// player one's pad is unplugged
				m_xGame.PadDisconnect();
				Assert.True(cGame.s_bPauseEnable);
				m_xGame.PadConnect();
				m_xGame.PadPress(GameFixture.PAD_START);
				Assert.False(cGame.s_bPauseEnable);

				// Back, even while paused, leaves for the main menu
				m_xGame.PadPress(GameFixture.PAD_START);
				m_xGame.BackToMainMenu(m_xGame.PlayerPad);
				Assert.False(cGame.s_bPauseEnable);
				Assert.True(xMusic.IsStopped);
			});
		}
	}
}
