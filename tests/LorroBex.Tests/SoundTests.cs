using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace LorroBex.Tests
{
	[Collection("Game")]
	public class SoundTests
	{
		private readonly GameFixture m_xGame;

		public SoundTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		[Fact]
		public void ACuePlaysPausesResumesAndStops()
		{
			m_xGame.Run(() =>
			{
				Entity xEntity = new Entity();
				xEntity.AddComponent(new AudioComponent(xEntity, false));
				xEntity.Audio.PlayCue("MNUSwitch", false);
				Cue xCue = cAudioManager.GetInstance().CList[cAudioManager.GetInstance().CList.Count - 1];
				Assert.Equal("MNUSwitch", xCue.Name);
				Assert.True(xCue.IsPlaying);

				cGame.Game.PauseGame();
				Assert.True(xCue.IsPaused);
				cGame.Game.UnpauseGame();
				Assert.False(xCue.IsPaused);

				// the short cue ends; the engine's update lets the component drop it and play the name again
				m_xGame.Step(15);
				Assert.True(xCue.IsStopped);
				xEntity.Audio.PlayCue("MNUSwitch", false);
				xCue = cAudioManager.GetInstance().CList[cAudioManager.GetInstance().CList.Count - 1];
				Assert.True(xCue.IsPlaying);
				cAudioManager.GetInstance().StopAllImmediate();
				m_xGame.Step(1);
				Assert.True(xCue.IsStopped);
				xEntity.Destroy();
				m_xGame.Step(1);
			});
		}
	}
}
