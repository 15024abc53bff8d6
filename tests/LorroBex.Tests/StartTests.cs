/*
 * Checks start-up on the shared game: the back buffer is 1280 by 720, a splash screen gives way to
 * the main menu with trial mode on, and a freshly shown splash closes at once when the C key is
 * pressed.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LorroBex.Tests
{
	[Collection("Game")]
	public class StartTests
	{
		private readonly GameFixture m_xGame;

		public StartTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		[Fact]
		public void SplashFadesToMainMenuAndASkipKeyGoesThereAtOnce()
		{
			m_xGame.Run(() =>
			{
				Assert.Equal(1280, m_xGame.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
				Assert.Equal(720, m_xGame.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
				// when another test of the shared game ran first, the splash is shown again as cGame.Init shows it
				if (!SplashScreen.s_IsSplashShowing)
					new SplashScreen("Texture2D/Splash");
				// The limit, 60 * 10, is passed as a step count of 600, giving the splash time to
				// fade out.
				m_xGame.StepUntil(() => State.GetGameState() == State.GameState.MainMenu && !SplashScreen.s_IsSplashShowing, 60 * 10);
				Assert.False(SplashScreen.s_IsSplashShowing);
				Assert.True(cGame.s_bTrial);

				new SplashScreen("Texture2D/Splash");
				m_xGame.Step(2);
				m_xGame.Press(Keys.C);
				Assert.False(SplashScreen.s_IsSplashShowing);
				Assert.Equal(State.GameState.MainMenu, State.GetGameState());
			});
		}
	}
}
