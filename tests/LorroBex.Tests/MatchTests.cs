/*
 * Plays bot matches on the shared cGame and checks what follows the end of a round: the
 * scoreboard's columns and the points it awards, spending those points between rounds, sudden
 * death after a tied final round, the end screen and a restart. Kills are dealt directly with
 * GameFixture.Kill(killer, victim) instead of through play, and round time and iRoundLimit are cut
 * so that rounds end within a few frames. Each test then steps frames until the game reaches the
 * state under test. Finally blocks put the round time back to 120 s and restore trial mode, and
 * most tests end with ToMainMenu so the next test in the Game collection starts from the menu.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>End of round and match: scoreboard, customise between rounds, sudden death, end screen, restart.
	/// Rounds are shortened through GamePlayState's round time and round limit; kills go through Player.HandleCollision.</summary>
	[Collection("Game")]
	public class MatchTests
	{
		// Scoreboard.TextEnum
		private const int PLAYER = 0, KILLS = 1, DEATHS = 2, NEW_POINTS = 3, TOTAL_POINTS = 4, DAMAGE = 5, TOTAL_DAMAGE = 6, POSITION = 7, ROUNDS = 11, STOMPS = 12;

		/// <summary>
		/// This is the one fixture shared by the Game collection, so every test has to leave the
		/// game in a state the others can start from.
		/// </summary>
		private readonly GameFixture m_xGame;

		public MatchTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		/// <summary>
		/// Index 0 to 3, so P(0) appears on the board as Player 1 and P(2) as Player 3.
		/// </summary>
		private static Player P(int p_iIdx)
		{
			return GameFixture.P(p_iIdx);
		}

		[Fact]
		public void TheScoreboardRanksByKillsAndGivesEachRowsPlayerItsPoints()
		{
			m_xGame.Run(() =>
			{
				m_xGame.ToMainMenu();
				// Cutting the round to 1.5 s makes it end soon after the kills below.
				GameFixture.SetRoundTime(1.5f);
				try
				{
					m_xGame.StartBotMatch();
					// Kill takes the killer first: P(1) kills P(0), then P(2) kills P(1) and P(3),
					// and the stomp adds a death for P(2). That gives kills 2, 1, 0, 0 for Players
					// 3, 2, 1, 4 and one death each.
					GameFixture.Kill(P(1), P(0));
					GameFixture.Kill(P(2), P(1));
					GameFixture.Kill(P(2), P(3));
					GameFixture.Stomp(P(2));
					// These are the ability points before the scoreboard adds its awards, used
					// below to check what each player gained.
					int[] aiPoints = { P(0).xPlayerData.iAbilityPoints, P(1).xPlayerData.iAbilityPoints, P(2).xPlayerData.iAbilityPoints, P(3).xPlayerData.iAbilityPoints };
					// The board shows damage as ten times iPlayerDamageDone; the top row belongs
					// to P(2).
					string sDamage = (P(2).xPlayerData.iPlayerDamageDone * 10).ToString();

					m_xGame.StepUntilState(State.GameState.ScoreBoard, 120);
					// The board fills in its texts over several frames, so the test waits until
					// the first position text is set.
					m_xGame.StepUntil(() => GameFixture.Board().Position[POSITION].Text.ToString() != "", 60 * 10);
					Scoreboard xBoard = GameFixture.Board();
					Assert.Equal("Round 1 of 2", xBoard.Headline[ROUNDS].Text.ToString());
					Assert.Equal(new[] { "Player 3", "Player 2", "Player 1", "Player 4" }, GameFixture.Column(PLAYER));
					Assert.Equal(new[] { "2", "1", "0", "0" }, GameFixture.Column(KILLS));
					Assert.Equal(new[] { "1", "1", "1", "1" }, GameFixture.Column(DEATHS));
					Assert.Equal(sDamage, GameFixture.Column(DAMAGE)[0]);
					// a tie shares its position, and each row's player gets that rank's points
					Assert.Equal(new[] { "1.", "2.", "3.", "3." }, new[] { xBoard.Position[POSITION].Text.ToString(), xBoard.Position[POSITION + 1].Text.ToString(), xBoard.Position[POSITION + 2].Text.ToString(), xBoard.Position[POSITION + 3].Text.ToString() });
					// First place earns 5 points, second 4, and both players tied for third earn
					// 3.
					Assert.Equal(new[] { "5", "4", "3", "3" }, GameFixture.Column(NEW_POINTS));
					// The points follow the ranked rows: P(2) +5, P(1) +4, and P(0) and P(3) +3
					// each.
					Assert.Equal(new[] { aiPoints[0] + 3, aiPoints[1] + 4, aiPoints[2] + 5, aiPoints[3] + 3 },
						new[] { P(0).xPlayerData.iAbilityPoints, P(1).xPlayerData.iAbilityPoints, P(2).xPlayerData.iAbilityPoints, P(3).xPlayerData.iAbilityPoints });

					// both sticks clicked, both shoulders and both triggers held: the tournament page shows the Stomps column
					m_xGame.KeysDown(Keys.Q, Keys.Z, Keys.R, Keys.T, Keys.E, Keys.Y);
					// The tournament page counts as shown once its Total Points headline has text.
					m_xGame.StepUntil(() => GameFixture.Board().Headline[TOTAL_POINTS].Text.ToString() != "", 60 * 10);
					m_xGame.KeysUp(Keys.Q, Keys.Z, Keys.R, Keys.T, Keys.E, Keys.Y);
					Assert.Equal(new[] { "Player 3", "Player 2", "Player 1", "Player 4" }, GameFixture.Column(PLAYER));
					// After one round the total column reads 2, 1, 0, 0 in the same row order.
					Assert.Equal(new[] { "2", "1", "0", "0" }, GameFixture.Column(TOTAL_POINTS));
					Assert.Equal(sDamage, GameFixture.Column(TOTAL_DAMAGE)[0]);
					Assert.Equal(new[] { "1", "0", "0", "0" }, GameFixture.Column(STOMPS));

					// With round 1 of 2 over, the scoreboard moves on to the customize screen.
					m_xGame.StepUntilState(State.GameState.CharacterCustomize, 60 * 5);
				}
				finally
				{
					GameFixture.SetRoundTime(120f);
				}
				m_xGame.ToMainMenu();
			});
		}

		[Fact]
		public void BetweenRoundsThePlayerSpendsHisNewPointsAndTheTimerStartsRoundTwo()
		{
			m_xGame.Run(() =>
			{
				m_xGame.ToMainMenu();
				// This test runs in the full version, and the pad's A presses take the game from
				// the menu through team options to customize.
				Guide.IsTrialMode = false;
				GameFixture.Pad xPad = m_xGame.ConnectPad();
				try
				{
					m_xGame.PressPad(xPad, GameFixture.PAD_A);
					m_xGame.StepUntilState(State.GameState.TeamOptions, 10);
					m_xGame.PressPad(xPad, GameFixture.PAD_A);
					m_xGame.StepUntilState(State.GameState.CharacterCustomize, 10);
					CharacterCustomizeState xCustomize = State.GetInstance().xCharacterCustomizeState;
					CharacterScene xScene = xCustomize.m_xCustomizeScene.m_axCharacterScene[0];
					// Three A presses, each made only once the camera is done and the scene is no
					// longer rotating, take player one's scene to Ready.
					for (int i = 0; i < 3; i++)
					{
						m_xGame.StepUntil(() => CharacterScene.bCustomizeSceneCameraDone && !xScene.Move.bRotateToActive, 60 * 5);
						m_xGame.PressPad(xPad, GameFixture.PAD_A);
					}
					Assert.Equal(CharacterScene.TriActiveState.Ready, xScene.xTriActiveState);
					m_xGame.StepUntilState(State.GameState.GamePlay, 60 * 10);

					// The round is cut to 1 s after it has already started, so it ends right after
					// the kill.
					GameFixture.SetRoundTime(1f);
					// P(0) has the only kill, so he ranks first and earns 5 points.
					GameFixture.Kill(P(0), P(1));
					int iPoints = P(0).xPlayerData.iAbilityPoints;
					int iBotMissile = P(1).PlayerAbilityComponent.Missile.iLevel;
					m_xGame.StepUntilState(State.GameState.CharacterCustomize, 60 * 20);
					// The scene is read again for the customize screen shown between rounds.
					xScene = xCustomize.m_xCustomizeScene.m_axCharacterScene[0];
					Assert.Equal(CharacterScene.TriActiveState.Ability, xScene.xTriActiveState);
					Assert.Equal(iPoints + 5, xScene.m_iAbilityPoints);

					// Waiting until fTimeToLive is 60 means the between-round countdown has
					// started.
					m_xGame.StepUntil(() => xCustomize.m_xCustomizeScene.fTimeToLive == 60f, 60 * 5);
					int iMelee = P(0).PlayerAbilityComponent.Melee.iLevel;
					// Up spends one point on melee: its level rises by one and the points drop
					// from iPoints + 5 to iPoints + 4.
					m_xGame.PressPad(xPad, GameFixture.PAD_UP);
					Assert.Equal(iMelee + 1, P(0).PlayerAbilityComponent.Melee.iLevel);
					Assert.Equal(iPoints + 4, P(0).xPlayerData.iAbilityPoints);
					// the bots spent theirs and are ready; the player is not, so the 60 s run out
					Assert.Equal(0, P(1).xPlayerData.iAbilityPoints);
					Assert.True(P(1).PlayerAbilityComponent.Missile.iLevel > iBotMissile);
					Assert.Equal(CharacterScene.TriActiveState.Ready, xCustomize.m_xCustomizeScene.m_axCharacterScene[1].xTriActiveState);
					CustomizeScene xCustomizeScene = xCustomize.m_xCustomizeScene;
					// Setting the tick to 58 leaves 2 s of the 60, so the timer ends within the
					// 180-frame wait; the next assertion shows the tick reached 60.
					xCustomizeScene.fTimeToLiveTick = 58f;
					m_xGame.StepUntilState(State.GameState.GamePlay, 60 * 3);
					Assert.True(xCustomizeScene.fTimeToLiveTick >= 60f);

					// The timer started round two, which keeps the melee level bought between
					// rounds.
					Assert.Equal(2, GamePlayState.iRoundCount);
					Assert.Equal("Round 2 of 2", GameFixture.Text(State.GetInstance().xGamePlayState, "m_xRoundText").Text);
					Assert.Equal(iMelee + 1, P(0).PlayerAbilityComponent.Melee.iLevel);
					Assert.True(P(0).Enabled && P(1).Enabled && P(2).Enabled && P(3).Enabled);
				}
				finally
				{
					GameFixture.SetRoundTime(120f);
					// Back is pressed only if the test stopped while still in gameplay or on the
					// customize screen.
					if (State.GetGameState() == State.GameState.GamePlay || State.GetGameState() == State.GameState.CharacterCustomize)
						m_xGame.PressPad(xPad, GameFixture.PAD_BACK);
					m_xGame.DisconnectPad(xPad);
					Guide.IsTrialMode = true;
				}
				m_xGame.ToMainMenu();
			});
		}

		/// <summary>A one-round match where player one and player two each kill once: tied after the final round.</summary>
		private void PlayToSuddenDeath()
		{
			m_xGame.ToMainMenu();
			// With a round limit of 1 the only round is the final one, which is why the headline
			// reads FINAL ROUND.
			GamePlayState.iRoundLimit = 1;
			GameFixture.SetRoundTime(1.5f);
			m_xGame.StartBotMatch();
			// P(0) and P(1) get one kill each, tying them at the top.
			GameFixture.Kill(P(0), P(2));
			GameFixture.Kill(P(1), P(3));
			m_xGame.StepUntilState(State.GameState.ScoreBoard, 120);
			m_xGame.StepUntil(() => GameFixture.Board().Headline[ROUNDS].Text.ToString() != "", 60 * 10);
			Assert.Equal("FINAL ROUND", GameFixture.Board().Headline[ROUNDS].Text.ToString());
			m_xGame.StepUntilState(State.GameState.SuddenDeath, 60 * 10);
			cText xText = GameFixture.Text(SuddenDeathState.s_xSuddenDeath, "m_xSuddenDeathText");
			Assert.Equal("SUDDEN DEATH", xText.Text);
			Assert.True(xText.bDraw);
			// Sudden death keeps only the tied players, enabled at 1 health; the other two are
			// disabled.
			Assert.True(P(0).Enabled && !P(0).m_bIsDead && P(0).Health == 1f);
			Assert.True(P(1).Enabled && !P(1).m_bIsDead && P(1).Health == 1f);
			Assert.False(P(2).Enabled || P(3).Enabled);
		}

		[Fact]
		public void ATieAfterTheFinalRoundGoesToSuddenDeathAndTheLastAliveWins()
		{
			m_xGame.Run(() =>
			{
				try
				{
					PlayToSuddenDeath();
					// A does not hand a bot to a player in sudden death
					m_xGame.Press(Keys.C);
					// The bot stays in control of P(0).
					Assert.True(P(0).AI.bEnabled);
					// With P(1) dead only P(0) is alive, and the end screen follows within 5
					// frames.
					GameFixture.Kill(P(0), P(1));
					m_xGame.StepUntilState(State.GameState.EndScreen, 5);
					Assert.Same(P(0), Winner.s_xPlayer);
					Assert.Equal("Player 1 Wins!", GameFixture.Text(EndScreenState.s_xWinner, "m_xWinnerText").Text);
				}
				finally
				{
					GameFixture.SetRoundTime(120f);
				}
				m_xGame.ToMainMenu();
			});
		}

		[Fact]
		public void WhenEveryoneDiesInSuddenDeathItIsADraw()
		{
			m_xGame.Run(() =>
			{
				try
				{
					PlayToSuddenDeath();
					// These labels are compared later with xWatch.Seen; on the end screen the
					// label also records whether a winner text exists.
					GameFixture.Watch xWatch = new GameFixture.Watch(() => State.GetGameState() == State.GameState.EndScreen ? "EndScreen " + (GameFixture.Text(EndScreenState.s_xWinner, "m_xWinnerText") == null ? "without winner" : "with winner") : State.GetGameState().ToString());
					// Both players are on 1 health, so taking 10 kills both in the same frame,
					// which gives a draw.
					P(0).AddHealth(-10f);
					P(1).AddHealth(-10f);
					m_xGame.Step(1);
					cText xDraw = GameFixture.Text(SuddenDeathState.s_xSuddenDeath, "m_xSDDrawText");
					Assert.Equal("DRAW", xDraw.Text);
					Assert.True(xDraw.bDraw);
					// The draw passes through an end screen with no winner and then returns to the
					// main menu.
					m_xGame.StepUntilState(State.GameState.MainMenu, 60 * 6);
					m_xGame.Step(1);
					Assert.Equal(new[] { "SuddenDeath", "EndScreen without winner", "MainMenu" }, xWatch.Seen);
					Assert.Null(Winner.s_xPlayer);
				}
				finally
				{
					GameFixture.SetRoundTime(120f);
				}
			});
		}

		[Fact]
		public void WithoutATieTheEndScreenShowsTheWinningTeamAndTheyFireTheirUltimate()
		{
			m_xGame.Run(() =>
			{
				m_xGame.ToMainMenu();
				Guide.IsTrialMode = false;
				GamePlayState.iRoundLimit = 1;
				GameFixture.SetRoundTime(1.5f);
				try
				{
					// players one and three Red (left), two and four Blue (right)
					m_xGame.StartBotMatch(Keys.Left, Keys.Down, Keys.Right, Keys.Down, Keys.Left, Keys.Down, Keys.Right);
					// P(2) of Red kills P(1) of Blue, so Red leads 1 to 0. The sudden death state
					// is entered but its text is never drawn.
					GameFixture.Kill(P(2), P(1));
					GameFixture.Watch xWatch = new GameFixture.Watch(() => State.GetGameState() == State.GameState.SuddenDeath && SuddenDeathState.s_xSuddenDeath != null ? "SUDDEN DEATH shown: " + GameFixture.Text(SuddenDeathState.s_xSuddenDeath, "m_xSuddenDeathText").bDraw : State.GetGameState().ToString());
					m_xGame.StepUntilState(State.GameState.EndScreen, 60 * 15);
					m_xGame.Step(1);
					Assert.Equal(new[] { "GamePlay", "ScoreBoard", "SUDDEN DEATH shown: False", "EndScreen" }, xWatch.Seen);
					// The winner is P(2), the player who scored the kill, and the headline names
					// his team.
					Assert.Same(P(2), Winner.s_xPlayer);
					Assert.Equal("Team RED Wins!", GameFixture.Text(EndScreenState.s_xWinner, "m_xWinnerText").Text);
					Assert.True(P(0).Enabled && P(2).Enabled && !P(1).Enabled && !P(3).Enabled);
					// The winners' current ultimates are captured here; once both references
					// change, each winner has fired a new ultimate.
					UltimateEntity xOld0 = P(0).PlayerAbilityComponent.Ultimate.UltimateEntity, xOld2 = P(2).PlayerAbilityComponent.Ultimate.UltimateEntity;
					m_xGame.StepUntil(() => P(0).PlayerAbilityComponent.Ultimate.UltimateEntity != xOld0 && P(2).PlayerAbilityComponent.Ultimate.UltimateEntity != xOld2, 60 * 5);
				}
				finally
				{
					GameFixture.SetRoundTime(120f);
					Guide.IsTrialMode = true;
				}
				m_xGame.ToMainMenu();
			});
		}

		[Fact]
		public void AfterTheEndScreenRestartResetsThePlayersForASecondMatch()
		{
			m_xGame.Run(() =>
			{
				m_xGame.ToMainMenu();
				GamePlayState.iRoundLimit = 1;
				GameFixture.SetRoundTime(1.5f);
				try
				{
					m_xGame.StartBotMatch();
					GameFixture.Kill(P(3), P(0));
					m_xGame.StepUntilState(State.GameState.EndScreen, 60 * 15);
					Assert.Equal("Player 4 Wins!", GameFixture.Text(EndScreenState.s_xWinner, "m_xWinnerText").Text);
				}
				finally
				{
					GameFixture.SetRoundTime(120f);
				}
				// After the end screen the game goes back to the main menu by itself and resets
				// the match: round 1, round limit back to 2 (this test had set it to 1), and the
				// players' totals cleared.
				m_xGame.StepUntilState(State.GameState.MainMenu, 60 * 10);
				Assert.Null(Winner.s_xPlayer);
				Assert.Equal(1, GamePlayState.iRoundCount);
				Assert.Equal(2, GamePlayState.iRoundLimit);
				Assert.False(GamePlayState.bGameDone || GamePlayState.bLastRound);
				for (int i = 0; i < 4; i++)
				{
					Assert.Equal(0, P(i).xPlayerData.iPlayerKillsTotal);
					Assert.Equal(0, P(i).xPlayerData.iTourPoints);
					Assert.Equal(Player.iAbilityStartPoints, P(i).xPlayerData.iAbilityPoints);
				}

				// A second match from the same game starts at Round 1 of 2 with every player alive
				// and on 100 health.
				m_xGame.StartBotMatch();
				Assert.Equal("Round 1 of 2", GameFixture.Text(State.GetInstance().xGamePlayState, "m_xRoundText").Text);
				for (int i = 0; i < 4; i++)
					Assert.True(P(i).bPlaying && P(i).Enabled && !P(i).m_bIsDead && P(i).Health == 100f);
				GameFixture.Kill(P(0), P(3));
				// One kill reads as 1, so the kill count restarted at zero.
				Assert.Equal(1, P(0).xPlayerData.iPlayerKills);
				m_xGame.ToMainMenu();
			});
		}
	}
}
