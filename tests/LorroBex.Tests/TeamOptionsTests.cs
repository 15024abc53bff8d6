/*
 * Exercises the team options screen through simulated keyboard and pad input, reading its slot
 * buttons and info line by reflection from the state's private fields. The tests cover slot
 * cycling, hover movement, the trial block on team changes, joining by Start in trial and full
 * mode, and the checks made when A is pressed. Tests that leave trial mode or connect pads undo
 * both in finally blocks, so later tests on the shared fixture start in trial mode without extra
 * pads.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>Job 6: team options (human/computer/inactive slots, teams, joining, the checks before customise).</summary>
	[Collection("Game")]
	public class TeamOptionsTests
	{
		private readonly GameFixture m_xGame;

		public TeamOptionsTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		/// <summary>
		/// The private button manager is looked up on every read, so each call sees the current
		/// texts, hover index and positions.
		/// </summary>
		private static BtnMgr Slots
		{
			get { return GameFixture.Private<BtnMgr>(State.GetInstance().xTeamOptionsState, "m_xBtnMgr"); }
		}

		private static string[] SlotTexts()
		{
			return Slots.s_axBtns.ConvertAll(x => x.Text).ToArray();
		}

		private static string Info()
		{
			return GameFixture.Private<cText>(State.GetInstance().xTeamOptionsState, "m_xInfo").Text;
		}

		[Fact]
		public void YCyclesHumanComputerInactiveUpDownMovesNoTeamsInTrialAndBGoesBack()
		{
			m_xGame.Run(() =>
			{
				m_xGame.GoToTeamOptions();
				Assert.Equal(new[] { "Player1", "Computer", "Computer", "Computer" }, SlotTexts());
				Assert.Equal(0, Slots.iHoverIdx);

				// the player's own slot: human -> computer -> inactive -> human
				m_xGame.Press(Keys.G);
				Assert.Equal("Computer", SlotTexts()[0]);
				m_xGame.Press(Keys.G);
				Assert.Equal("Inactive", SlotTexts()[0]);
				m_xGame.Press(Keys.G);
				Assert.Equal("Player1", SlotTexts()[0]);

				// another player's slot: computer -> inactive -> computer
				m_xGame.Press(Keys.Down);
				// Down and S each move the hover one slot, so the two presses bring it from slot 0
				// to slot 2.
				m_xGame.Press(Keys.S);
				Assert.Equal(2, Slots.iHoverIdx);
				m_xGame.Press(Keys.G);
				Assert.Equal("Inactive", SlotTexts()[2]);
				m_xGame.Press(Keys.G);
				Assert.Equal("Computer", SlotTexts()[2]);
				m_xGame.Press(Keys.Up);
				Assert.Equal(1, Slots.iHoverIdx);
				// teams are for the full version only
				float fX = Slots.s_axBtns[1].Position.X;
				m_xGame.Press(Keys.Left);
				m_xGame.Press(Keys.A);
				// Neither Left nor A moves the hovered slot sideways in trial, so its X position,
				// read before the presses, is unchanged.
				Assert.Equal(fX, Slots.s_axBtns[1].Position.X);

				m_xGame.Press(Keys.V);
				Assert.Equal(State.GameState.MainMenu, GameFixture.GameState);
			});
		}

		[Fact]
		public void StartJoinsASlotOnlyForTheFirstHumanInTrialAndForAnyPlayerInTheFullVersion()
		{
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				GameFixture.Pad xOne = m_xGame.ConnectPad();
				GameFixture.Pad xTwo = m_xGame.ConnectPad();
				try
				{
					m_xGame.GoToTeamOptions(xOne);
					// With trial mode on and slot 0 already held by a human, the second pad's
					// Start is refused and the info line gives the reason.
					m_xGame.PressPad(xTwo, GameFixture.PAD_START);
					Assert.Equal("Computer", SlotTexts()[1]);
					Assert.Equal("Multiplayer not available in trial version", Info());

					// nobody human: the first to press Start joins
					m_xGame.PressPad(xOne, GameFixture.PAD_Y);
					// Y on slot 0 turns player one into a bot, so pad two becomes the first human
					// and takes slot 1.
					Assert.Equal("Computer", SlotTexts()[0]);
					m_xGame.PressPad(xTwo, GameFixture.PAD_START);
					Assert.Equal("Player2", SlotTexts()[1]);

					Guide.IsTrialMode = false;
					m_xGame.PressPad(xOne, GameFixture.PAD_START);
					Assert.Equal(new[] { "Player1", "Player2", "Computer", "Computer" }, SlotTexts());
					// a human's Start begins the game, as A does
					m_xGame.PressPad(xOne, GameFixture.PAD_START);
					Assert.Equal(State.GameState.CharacterCustomize, GameFixture.GameState);
				}
				finally
				{
					// Trial mode is restored and the pads removed even when an assert fails,
					// leaving the shared game as other tests expect.
					Guide.IsTrialMode = true;
					m_xGame.BackToMainMenu(xOne);
					m_xGame.DisconnectPad(xTwo);
					m_xGame.DisconnectPad(xOne);
				}
				Assert.Equal(State.GameState.MainMenu, GameFixture.GameState);
			});
		}

		[Fact]
		public void AStartsOnlyWithConnectedHumansNotAloneAndNotAllOnOneTeam()
		{
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				Guide.IsTrialMode = false;
				GameFixture.Pad xOne = m_xGame.ConnectPad();
				GameFixture.Pad xTwo = m_xGame.ConnectPad();
				try
				{
					m_xGame.GoToTeamOptions(xOne);
					m_xGame.PressPad(xTwo, GameFixture.PAD_START);
					Assert.Equal("Player2", SlotTexts()[1]);

					// a human whose pad is gone becomes a bot
					m_xGame.DisconnectPad(xTwo);
					// The pad check runs on A: the human without a pad is turned into a bot and
					// the screen stays on team options.
					m_xGame.PressPad(xOne, GameFixture.PAD_A);
					Assert.Equal("Computer", SlotTexts()[1]);
					Assert.Equal("Player 2 have no controller. Changed to a bot.", Info());
					Assert.Equal(State.GameState.TeamOptions, GameFixture.GameState);

					// three inactive slots: alone
					for (int i = 1; i < 4; i++)
					{
						// Each pass moves down one slot and presses Y once, turning computer slots
						// 1 to 3 inactive.
						m_xGame.PressPad(xOne, GameFixture.PAD_DOWN);
						m_xGame.PressPad(xOne, GameFixture.PAD_Y);
					}
					Assert.Equal(new[] { "Player1", "Inactive", "Inactive", "Inactive" }, SlotTexts());
					m_xGame.PressPad(xOne, GameFixture.PAD_A);
					Assert.Equal("Can not play alone.", Info());

					// all active slots on the red team (left)
					m_xGame.PressPad(xOne, GameFixture.PAD_Y);
					Assert.Equal("Computer", SlotTexts()[3]);
					m_xGame.PressPad(xOne, GameFixture.PAD_LEFT);
					for (int i = 0; i < 3; i++)
						m_xGame.PressPad(xOne, GameFixture.PAD_UP);
					// The stick pushed left for two steps and then released moves slot 0 to the
					// red side as well, so both active slots share one team.
					m_xGame.SetLeftStick(xOne, -1f, 0f);
					m_xGame.Step(2);
					m_xGame.SetLeftStick(xOne, 0f, 0f);
					m_xGame.Step(2);
					m_xGame.PressPad(xOne, GameFixture.PAD_A);
					Assert.Equal("Can not have all on the same team.", Info());
					Assert.Equal(State.GameState.TeamOptions, GameFixture.GameState);

					// player one to the blue team (right, through free for all): a team game starts
					m_xGame.PressPad(xOne, GameFixture.PAD_RIGHT);
					m_xGame.PressPad(xOne, GameFixture.PAD_RIGHT);
					m_xGame.PressPad(xOne, GameFixture.PAD_A);
					Assert.Equal(State.GameState.CharacterCustomize, GameFixture.GameState);
					Assert.True(State.GetInstance().xMainMenuState.bTeamGame);
					// Only slots 0 and 3 get a team while the inactive ones stay None, and only
					// the bot in slot 3 has its AI enabled.
					Assert.Equal(new[] { Player.eTeamType.Blue, Player.eTeamType.None, Player.eTeamType.None, Player.eTeamType.Red },
						System.Array.ConvertAll(cGame.m_axPlayerList, x => x.m_eTeam));
					Assert.Equal(new[] { false, false, false, true },
						System.Array.ConvertAll(cGame.m_axPlayerList, x => ((AIComponent)x.GetComponent(ComponentType.AIComponent)).bEnabled));
					m_xGame.BackToMainMenu(xOne);
				}
				finally
				{
					Guide.IsTrialMode = true;
					m_xGame.DisconnectPad(xTwo);
					m_xGame.DisconnectPad(xOne);
				}
				Assert.Equal(State.GameState.MainMenu, GameFixture.GameState);
			});
		}
	}
}
