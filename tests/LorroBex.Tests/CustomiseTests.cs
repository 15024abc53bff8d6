/*
 * Drives character customise with virtual SDL pads on the game's thread. It checks each tribox's
 * stage, the melee level and ability points against the player data, the bots readying themselves,
 * the countdown, and the two ways back to the main menu. Every test enters through GoToTeamOptions
 * and GoToCustomise. Its finally unplugs each pad it connected and, where it switched trial mode
 * off, switches it back on, so the shared fixture hands the next test the same game state.
 */
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>Job 7: character customise (stages, ability points, bots, the ready countdown, going back).</summary>
	[Collection("Game")]
	public class CustomiseTests
	{
		private readonly GameFixture m_xGame;

		public CustomiseTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		/// <summary>
		/// Reads the countdown's visibility from the customise scene's private m_xCountDown text,
		/// through the fixture's reflection helper.
		/// </summary>
		private static bool CountdownShown()
		{
			return GameFixture.Private<cText>(State.GetInstance().xCharacterCustomizeState.m_xCustomizeScene, "m_xCountDown").bDraw;
		}

		[Fact]
		public void TheStagesTurnBothWaysPointsAreSpentAndRefundedAndWhenAllAreReadyGamePlayStarts()
		{
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				// Trial mode is switched off so points can be spent; the finally puts back true,
				// which the trial test expects without setting it.
				Guide.IsTrialMode = false;
				GameFixture.Pad xPad = m_xGame.ConnectPad();
				try
				{
					m_xGame.GoToTeamOptions(xPad);
					m_xGame.GoToCustomise(xPad);
					CharacterScene xBox = GameFixture.Tribox(0);
					Melee xMelee = cGame.m_axPlayerList[0].PlayerAbilityComponent.Melee;
					Assert.Equal(CharacterScene.TriActiveState.Character, xBox.xTriActiveState);

					m_xGame.TurnTribox(xPad, GameFixture.PAD_A, CharacterScene.TriActiveState.Ability);
					// TurnTribox waits only before it presses, so the box may still be rotating
					// into Ability here; without this wait the next press could be lost.
					m_xGame.WaitForTribox(0);
					int iPoints = xBox.m_iAbilityPoints;
					int iLevel = xMelee.iLevel;
					// Example: with 5 points at level 1, UP gives level 2 and 4 points, in both
					// the tribox and the player's data.
					m_xGame.PressPad(xPad, GameFixture.PAD_UP);
					Assert.Equal(iLevel + 1, xMelee.iLevel);
					Assert.Equal(iPoints - 1, xBox.m_iAbilityPoints);
					Assert.Equal(iPoints - 1, cGame.m_axPlayerList[0].xPlayerData.iAbilityPoints);
					// From iLevel + 1, two LB presses give iLevel - 1 and refund two points; in
					// the example that is level 0 with 6 points.
					m_xGame.PressPad(xPad, GameFixture.PAD_LB);
					m_xGame.PressPad(xPad, GameFixture.PAD_LB);
					Assert.Equal(iLevel - 1, xMelee.iLevel);
					Assert.Equal(iPoints + 1, xBox.m_iAbilityPoints);

					// B turns the box back to Character; A then moves it one stage at a time
					// through Ability, BtnLayout and Ready.
					m_xGame.TurnTribox(xPad, GameFixture.PAD_B, CharacterScene.TriActiveState.Character);
					m_xGame.TurnTribox(xPad, GameFixture.PAD_A, CharacterScene.TriActiveState.Ability);
					m_xGame.TurnTribox(xPad, GameFixture.PAD_A, CharacterScene.TriActiveState.BtnLayout);
					m_xGame.TurnTribox(xPad, GameFixture.PAD_A, CharacterScene.TriActiveState.Ready);

					// the bots ready themselves (their points go into abilities)
					m_xGame.StepUntilFast(() => CountdownShown(), 6f);
					for (int i = 1; i < 4; i++)
					{
						Assert.Equal(CharacterScene.TriActiveState.Ready, GameFixture.Tribox(i).xTriActiveState);
						Assert.Equal(0, GameFixture.Tribox(i).m_iAbilityPoints);
					}
					m_xGame.StepUntilFast(() => GameFixture.GameState == State.GameState.GamePlay, 4f);
					// The level left in customise is what the player's data carries into the
					// round.
					Assert.Equal(iLevel - 1, cGame.m_axPlayerList[0].xPlayerData.iMeleeLevel);
					m_xGame.BackToMainMenu(xPad);
				}
				finally
				{
					Guide.IsTrialMode = true;
					m_xGame.DisconnectPad(xPad);
				}
			});
		}

		[Fact]
		public void InTrialThePlayerCannotSpendPointsButGetsReadyAndTheGameStarts()
		{
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				GameFixture.Pad xPad = m_xGame.ConnectPad();
				try
				{
					m_xGame.GoToTeamOptions(xPad);
					m_xGame.GoToCustomise(xPad);
					m_xGame.TurnTribox(xPad, GameFixture.PAD_A, CharacterScene.TriActiveState.Ability);
					m_xGame.WaitForTribox(0);
					int iPoints = GameFixture.Tribox(0).m_iAbilityPoints;
					int iLevel = cGame.m_axPlayerList[0].PlayerAbilityComponent.Melee.iLevel;
					// In trial, UP then DOWN must leave both the melee level and the points where
					// they were.
					m_xGame.PressPad(xPad, GameFixture.PAD_UP);
					m_xGame.PressPad(xPad, GameFixture.PAD_DOWN);
					Assert.Equal(iLevel, cGame.m_axPlayerList[0].PlayerAbilityComponent.Melee.iLevel);
					Assert.Equal(iPoints, GameFixture.Tribox(0).m_iAbilityPoints);

					m_xGame.ReadyAllAndWaitForGamePlay(xPad);
					m_xGame.BackToMainMenu(xPad);
				}
				finally
				{
					m_xGame.DisconnectPad(xPad);
				}
			});
		}

		[Fact]
		public void AnInactiveSlotJoinsWithStartAndTheThreeSecondCountdownWaitsForEveryActivePlayer()
		{
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				Guide.IsTrialMode = false;
				GameFixture.Pad xOne = m_xGame.ConnectPad();
				GameFixture.Pad xTwo = m_xGame.ConnectPad();
				try
				{
					// player two's and player four's slots inactive
					m_xGame.GoToTeamOptions(xOne);
					// The hover starts at slot 0: DOWN then Y makes slot 1 inactive, and two more
					// DOWNs then Y make slot 3 inactive.
					m_xGame.PressPad(xOne, GameFixture.PAD_DOWN);
					m_xGame.PressPad(xOne, GameFixture.PAD_Y);
					m_xGame.PressPad(xOne, GameFixture.PAD_DOWN);
					m_xGame.PressPad(xOne, GameFixture.PAD_DOWN);
					m_xGame.PressPad(xOne, GameFixture.PAD_Y);
					m_xGame.GoToCustomise(xOne);
					Assert.Equal(CharacterScene.TriActiveState.None, GameFixture.Tribox(1).xTriActiveState);
					Assert.Equal(CharacterScene.TriActiveState.None, GameFixture.Tribox(3).xTriActiveState);

					// The second pad is PlayerIndex.Two, so Start acts on tribox 1 and joins that
					// inactive slot as a playing human.
					m_xGame.TurnTribox(xTwo, GameFixture.PAD_START, CharacterScene.TriActiveState.Character);
					Assert.True(cGame.m_axPlayerList[1].bPlaying);
					m_xGame.TurnTribox(xOne, GameFixture.PAD_A, CharacterScene.TriActiveState.Ready);
					// Players one and three are Ready, but player two is active and not ready, so
					// five seconds bring no countdown.
					m_xGame.FastForward(5f);
					Assert.Equal(CharacterScene.TriActiveState.Ready, GameFixture.Tribox(2).xTriActiveState);
					Assert.False(CountdownShown());
					Assert.Equal(State.GameState.CharacterCustomize, GameFixture.GameState);

					m_xGame.TurnTribox(xTwo, GameFixture.PAD_A, CharacterScene.TriActiveState.Ready);
					m_xGame.StepUntilFast(() => CountdownShown(), 2f);
					// The game is still in customise 2.5 s into the countdown, and GamePlay
					// follows within the next second.
					m_xGame.FastForward(2.5f);
					Assert.Equal(State.GameState.CharacterCustomize, GameFixture.GameState);
					m_xGame.StepUntilFast(() => GameFixture.GameState == State.GameState.GamePlay, 1f);
					m_xGame.BackToMainMenu(xOne);
				}
				finally
				{
					Guide.IsTrialMode = true;
					m_xGame.DisconnectPad(xTwo);
					m_xGame.DisconnectPad(xOne);
				}
			});
		}

		[Fact]
		public void BAtTheCharacterStageOrNinetySecondsWithoutInputGoBackToTheMainMenu()
		{
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				GameFixture.Pad xPad = m_xGame.ConnectPad();
				try
				{
					m_xGame.GoToTeamOptions(xPad);
					m_xGame.GoToCustomise(xPad);
					m_xGame.TurnTribox(xPad, GameFixture.PAD_A, CharacterScene.TriActiveState.Ability);
					m_xGame.TurnTribox(xPad, GameFixture.PAD_B, CharacterScene.TriActiveState.Character);
					Assert.Equal(State.GameState.CharacterCustomize, GameFixture.GameState);
					// A second B at the Character stage leaves customise straight for the main
					// menu.
					m_xGame.PressPad(xPad, GameFixture.PAD_B);
					Assert.Equal(State.GameState.MainMenu, GameFixture.GameState);

					m_xGame.GoToTeamOptions(xPad);
					m_xGame.GoToCustomise(xPad);
					m_xGame.FastForward(80f);
					// RIGHT restarts the idle clock. The next 80 s make 160 s in all but only 80 s
					// since that input, so customise stays. Eleven more seconds reach 91 s, past
					// 90, and the main menu follows.
					m_xGame.PressPad(xPad, GameFixture.PAD_RIGHT);
					m_xGame.FastForward(80f);
					Assert.Equal(State.GameState.CharacterCustomize, GameFixture.GameState);
					m_xGame.FastForward(11f);
					Assert.Equal(State.GameState.MainMenu, GameFixture.GameState);
				}
				finally
				{
					m_xGame.DisconnectPad(xPad);
				}
			});
		}
	}
}
