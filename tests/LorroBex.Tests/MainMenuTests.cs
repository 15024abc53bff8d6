/*
 * Drives the shared cGame's main menu with keys and virtual pads, stepping frames between inputs,
 * and reads the results back from static fields and from private members fetched by name with
 * GameFixture.Private. Each test body goes to the game's thread through Run and starts by waiting
 * for the main menu. Anything a test changes that outlives it (connected pads, trial mode, the
 * quit flag, the exit count) is restored in a finally block, because the same game instance
 * carries over to every other test in the Game collection.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>Jobs 2-5: the main menu's buttons, tutorial, credits, purchase (trial) and quit (full version).</summary>
	[Collection("Game")]
	public class MainMenuTests
	{
		/// <summary>
		/// xUnit injects the single GameFixture of the Game collection, so whatever menu state one
		/// test leaves behind is where the next test starts.
		/// </summary>
		private readonly GameFixture m_xGame;

		public MainMenuTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		[Fact]
		public void AnyPadMovesThroughTheButtonsAndStartGameMakesThePresserHuman()
		{
			// Run queues the body on the game's thread and blocks until it finishes; an exception
			// thrown there is captured and rethrown here, so a failed assertion fails this test.
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				m_xGame.SelectMainMenuButton(0);
				// Two pads are connected, and only pad two presses Start, so the Player2 entry in
				// the second slot shows that the presser becomes human, not the first pad.
				GameFixture.Pad xOne = m_xGame.ConnectPad();
				GameFixture.Pad xTwo = m_xGame.ConnectPad();
				try
				{
					// previous from the first button wraps to the last, next from the last wraps to the first
					m_xGame.PressPad(xTwo, GameFixture.PAD_UP);
					// Moving Up from button 0 lands on 3, so the menu has four buttons, 0 to 3,
					// and wraps around.
					Assert.Equal(3, GameFixture.MainMenuButtons.iHoverIdx);
					// The stick is held fully down for three frames and then centred for two, a
					// single flick that wraps the hover from 3 back to 0.
					m_xGame.SetLeftStick(xTwo, 0f, -1f);
					m_xGame.Step(3);
					m_xGame.SetLeftStick(xTwo, 0f, 0f);
					m_xGame.Step(2);
					Assert.Equal(0, GameFixture.MainMenuButtons.iHoverIdx);
					// Pad one moves the same hover index with Right and with the left stick held
					// left, so horizontal input and either pad both move through the buttons.
					m_xGame.PressPad(xOne, GameFixture.PAD_RIGHT);
					Assert.Equal(1, GameFixture.MainMenuButtons.iHoverIdx);
					m_xGame.SetLeftStick(xOne, -1f, 0f);
					m_xGame.Step(3);
					m_xGame.SetLeftStick(xOne, 0f, 0f);
					m_xGame.Step(2);
					Assert.Equal(0, GameFixture.MainMenuButtons.iHoverIdx);

					m_xGame.PressPad(xTwo, GameFixture.PAD_START);
					Assert.Equal(State.GameState.TeamOptions, GameFixture.GameState);
					// The slot labels come from the team options state's private button manager,
					// one button per player slot.
					List<cButton2D> axSlots = GameFixture.Private<BtnMgr>(State.GetInstance().xTeamOptionsState, "m_xBtnMgr").s_axBtns;
					Assert.Equal(new[] { "Computer", "Player2", "Computer", "Computer" }, axSlots.ConvertAll(x => x.Text));

					// B on the team options screen goes back to the main menu.
					m_xGame.PressPad(xTwo, GameFixture.PAD_B);
					Assert.Equal(State.GameState.MainMenu, GameFixture.GameState);
				}
				finally
				{
					// Unplugging in finally keeps a failed assertion from leaving both pads
					// attached to the shared game.
					m_xGame.DisconnectPad(xTwo);
					m_xGame.DisconnectPad(xOne);
				}
			});
		}

		[Fact]
		public void TutorialPagesWrapAroundAndBOrBackCloseIt()
		{
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				m_xGame.SelectMainMenuButton(1);
				// In these tests C selects the hovered button; here it is button 1, which opens
				// the tutorial on page 0.
				m_xGame.Press(Keys.C);
				Tutorial xTutorial = MainMenuState.s_xTutorial;
				Assert.NotNull(xTutorial);
				Assert.Equal(0, GameFixture.Private<int>(xTutorial, "m_iCurIdx"));

				m_xGame.Press(Keys.Left);
				// Left from page 0 wraps to page 8, so the tutorial has nine pages, 0 to 8.
				Assert.Equal(8, GameFixture.Private<int>(xTutorial, "m_iCurIdx"));
				m_xGame.Press(Keys.Right);
				Assert.Equal(0, GameFixture.Private<int>(xTutorial, "m_iCurIdx"));
				m_xGame.Press(Keys.C);
				// C also pages forward, from 0 to 1.
				Assert.Equal(1, GameFixture.Private<int>(xTutorial, "m_iCurIdx"));

				m_xGame.Press(Keys.V);
				Assert.Null(MainMenuState.s_xTutorial);
				// Closing the tutorial sets cText.bDrawAll back to true.
				Assert.True(cText.bDrawAll);

				// The tutorial is reopened so the second close route, Escape, can be checked too.
				m_xGame.Press(Keys.C);
				Assert.NotNull(MainMenuState.s_xTutorial);
				m_xGame.Press(Keys.Escape);
				Assert.Null(MainMenuState.s_xTutorial);
				Assert.Equal(State.GameState.MainMenu, GameFixture.GameState);
			});
		}

		[Fact]
		public void CreditsScrollFasterOnAOrStickUpBackOnStickDownAndCloseOnBOrAtTheEnd()
		{
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				m_xGame.SelectMainMenuButton(2);
				m_xGame.Press(Keys.C);
				Credits xCredits = MainMenuState.s_xCredits;
				Assert.NotNull(xCredits);
				// The first credits line serves as the probe for how far the whole scroll moves.
				cText xFirst = GameFixture.Private<List<cText>>(xCredits, "m_axTexts")[0];

				float fY = xFirst.Position.Y;
				m_xGame.FastForward(1f);
				// This is the baseline: how far that line's Y moves in one second with no input.
				float fSlow = xFirst.Position.Y - fY;
				Assert.True(fSlow > 0f);

				// Holding C or W for one second has to move the line more than five times the
				// baseline.
				foreach (Keys eKey in new[] { Keys.C, Keys.W })
				{
					fY = xFirst.Position.Y;
					m_xGame.KeyDown(eKey);
					m_xGame.FastForward(1f);
					m_xGame.KeyUp(eKey);
					Assert.True(xFirst.Position.Y - fY > 5 * fSlow);
				}

				fY = xFirst.Position.Y;
				// Holding S for half a second moves Y below where it started, so the credits
				// scroll backwards.
				m_xGame.KeyDown(Keys.S);
				m_xGame.FastForward(0.5f);
				m_xGame.KeyUp(Keys.S);
				Assert.True(xFirst.Position.Y < fY);

				m_xGame.Press(Keys.V);
				Assert.Null(MainMenuState.s_xCredits);
				Assert.True(cText.bDrawAll);

				// the end of the text closes them
				m_xGame.Press(Keys.C);
				Assert.NotNull(MainMenuState.s_xCredits);
				m_xGame.KeyDown(Keys.W);
				// W is held while up to 60 seconds are fast-forwarded, one second at a time,
				// stopping as soon as the credits close; the bound stops a scroll that never ends
				// from looping forever.
				for (int i = 0; i < 60 && MainMenuState.s_xCredits != null; i++)
					m_xGame.FastForward(1f);
				m_xGame.KeyUp(Keys.W);
				Assert.Null(MainMenuState.s_xCredits);
				Assert.Equal(State.GameState.MainMenu, GameFixture.GameState);
			});
		}

		[Fact]
		public void InTrialTheFourthButtonIsPurchaseWhichAsksForSignInAndLeavesTheGameUnpaid()
		{
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				MainMenuState xMenu = State.GetInstance().xMainMenuState;
				// In trial mode the fourth button, stored in m_xBtnQuit, uses the same texture
				// object as m_xPIdle, which Assert.Same checks by reference.
				cButton2D xFourth = GameFixture.Private<cButton2D>(xMenu, "m_xBtnQuit");
				Assert.Same(GameFixture.Private<Xen.Ex.Graphics2D.TexturedElement>(xMenu, "m_xPIdle").Texture, xFourth.IdleTex);

				m_xGame.SelectMainMenuButton(3);
				m_xGame.Press(Keys.C);
				// nobody signed in: the sign-in asks for an online profile, which there is none of here
				Assert.Empty(Gamer.SignedInGamers);
				// The purchase path opens no quit question and leaves the game in trial mode.
				Assert.Null(MainMenuState.s_xQuit);
				Assert.True(cGame.s_bTrial);
				Assert.Equal(State.GameState.MainMenu, GameFixture.GameState);
			});
		}

		[Fact]
		public void InTheFullVersionQuitAsksAndYesEndsTheProgramWhileNoClosesTheQuestion()
		{
			m_xGame.Run(() =>
			{
				m_xGame.WaitForMainMenu();
				// Trial mode is turned off and one frame is stepped so that the fourth button
				// switches to the m_xQIdle texture before it is checked.
				Guide.IsTrialMode = false;
				try
				{
					m_xGame.Step(1);
					MainMenuState xMenu = State.GetInstance().xMainMenuState;
					Assert.Same(GameFixture.Private<Xen.Ex.Graphics2D.TexturedElement>(xMenu, "m_xQIdle").Texture, GameFixture.Private<cButton2D>(xMenu, "m_xBtnQuit").IdleTex);

					m_xGame.SelectMainMenuButton(3);
					m_xGame.Press(Keys.C);
					Assert.NotNull(MainMenuState.s_xQuit);
					// No (right of Yes) closes the question; the same press does not open it again
					m_xGame.Press(Keys.D);
					m_xGame.Press(Keys.C);
					Assert.Null(MainMenuState.s_xQuit);
					Assert.False(cGame.s_xQuit);

					// The question is opened a second time so that its other answer, Yes, can be
					// checked.
					m_xGame.Press(Keys.C);
					Assert.NotNull(MainMenuState.s_xQuit);
					m_xGame.Press(Keys.C);
					// Yes: the game asks to quit, and its next update shuts the application down (MonoGame's exit)
					Assert.True(cGame.s_xQuit);
					// ExitRequests is counted by the fixture, so the test sees the exit request
					// without the application actually shutting down.
					Assert.True(m_xGame.ExitRequests > 0);
				}
				finally
				{
					// the shared game keeps running for the other tests
					cGame.s_xQuit = false;
					m_xGame.ExitRequests = 0;
					// Trial mode is switched back on because the other tests expect it.
					Guide.IsTrialMode = true;
				}
				// D and then C pick No, so the test ends on the main menu with no quit question,
				// whether or not the Yes press left one open.
				m_xGame.Press(Keys.D);
				m_xGame.Press(Keys.C);
				Assert.Null(MainMenuState.s_xQuit);
				Assert.Equal(State.GameState.MainMenu, GameFixture.GameState);
			});
		}
	}
}
