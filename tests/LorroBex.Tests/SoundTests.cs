/*
 * Drives the audio layer inside the shared game fixture. One test plays a cue through an entity's
 * audio component and follows it through the game's pause and unpause, its own end and an
 * immediate stop of all cues. The other hands a finished cue to the manager's loop call and checks
 * that Release disposes the cues in the manager's list.
 */
using System.Collections.Generic;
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
				// The cue just started is taken as the last entry of the manager's list, so this
				// relies on PlayCue appending the cue it starts.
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

		[Fact]
		public void LoopAudioHandsBackTheNewCueAndReleaseStopsPlayingCues()
		{
			m_xGame.Run(() =>
			{
				cAudioManager xAudio = cAudioManager.GetInstance();
				Cue xCue = xAudio.GetCue("MNUSwitch");
				xCue.Play();
				m_xGame.Step(15);
				Assert.True(xCue.IsStopped);
				Cue xOld = xCue;
				// LoopAudio takes the cue by ref and replaces it, so the old reference is kept
				// beforehand to check that the list swapped the old cue for the new one.
				xAudio.LoopAudio(ref xCue);
				Assert.NotSame(xOld, xCue);
				Assert.True(xCue.IsPlaying);
				Assert.Contains(xCue, xAudio.CList);
				Assert.DoesNotContain(xOld, xAudio.CList);

				// Release on a list of its own, so the game's other cues stay
				List<Cue> axGameCues = xAudio.CList;
				xAudio.CList = new List<Cue> { xCue };
				axGameCues.Remove(xCue);
				xAudio.Release();
				xAudio.CList = axGameCues;
				Assert.True(xCue.IsDisposed);
			});
		}
	}
}
