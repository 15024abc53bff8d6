using Microsoft.Xna.Framework;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>Job 11: the bots in a round, and a human who stops playing.</summary>
	[Collection("Game")]
	public class AITests
	{
		private readonly GameFixture m_xGame;

		public AITests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		private static Player P(int p_iIdx) { return GameFixture.P(p_iIdx); }

		private readonly Vector3[] m_avStart = new Vector3[4];
		private readonly float[] m_afFarthest = new float[4];

		/// <summary>Plays on to game time p_fUntil (seconds since p_fStart) frame by frame, noting which bots
		/// charge their blaster, how far from their start they got, and whose shots fly.</summary>
		private void PlayUntil(double p_fStart, double p_fUntil, bool[] p_abCharged, bool[] p_abShot)
		{
			while (m_xGame.GameSeconds < p_fStart + p_fUntil)
			{
				m_xGame.FastForward(1f / 60f);
				for (int i = 1; i < 4; i++)
				{
					// Or-ed every frame, so a charge seen on any single frame counts even after
					// the flag drops when the shot leaves.
					p_abCharged[i] |= P(i).PlayerAbilityComponent.Missile.m_bCharge;
					m_afFarthest[i] = System.Math.Max(m_afFarthest[i], Vector3.Distance(m_avStart[i], P(i).Transform.Position));
				}
				// Only the missile CameraHandler is tracking is sampled, so a shot counts only
				// while it is that missile.
				if (CameraHandler.xMissile != null && CameraHandler.xMissile.BaseParent is Player)
					p_abShot[(int)((Player)CameraHandler.xMissile.BaseParent).m_ePlayerIndex] = true;
			}
		}

		[Fact]
		public void BotsSpendTheirPointsTargetMoveAndFightAndAHumanIdleFor25SecondsIsHandedToABot()
		{
			m_xGame.InRound(true, new int[0], () =>
			{
				double fStart = m_xGame.GameSeconds;
				bool[] abCharged = new bool[4], abShot = new bool[4];
				for (int i = 1; i < 4; i++)
				{
					// the round's preset levels, then the bot's two points went to the blaster
					Assert.Equal(0, P(i).xPlayerData.iAbilityPoints);
					// Worked example: with 9 levels, (int)(9 * 0.5) = 4, minus 1 is 3, plus the
					// bot's 2 points is 5. The cast truncates, so an odd count rounds down.
					Assert.Equal((int)(Globals.s_MissileData.iLevelsCnt * 0.5) - 1 + 2, P(i).PlayerAbilityComponent.Missile.iLevel);
					m_avStart[i] = P(i).Transform.Position;
				}
				// each bot has a target among the players, moves (at random near a target: how far it got) and charges its blaster
				PlayUntil(fStart, 8, abCharged, abShot);
				for (int i = 1; i < 4; i++)
				{
					AIComponent xAI = P(i).AI;
					Assert.True(xAI.bEnabled);
					Assert.NotEqual(i, xAI.m_iTargetIndex);
					Assert.True(P(xAI.m_iTargetIndex).bPlaying);
					// A bot that died is exempt from the distance check, since its position no
					// longer shows how far it moved.
					Assert.True(P(i).m_bIsDead || m_afFarthest[i] > 300f);
					Assert.True(abCharged[i]);
				}

				// player one, who joined in customise, touched the right stick when the round began and nothing since:
				// 20 s idle, a touch, 20 s idle again, and he is still playing; 25 s idle and a bot plays him
				Assert.False(P(0).AI.bEnabled);
				Assert.True(State.s_bControllerActive[0]);
				// Idle time is counted from the stick touch (fTouch), not from fStart.
				PlayUntil(fStart, 20, abCharged, abShot);
				m_xGame.PadStick(true, 0f, 1f);
				// The stick is held for two steps before being released, then idles again.
				m_xGame.Step(2);
				m_xGame.PadStick(true, 0f, 0f);
				double fTouch = m_xGame.GameSeconds;
				PlayUntil(fTouch, 20, abCharged, abShot);
				Assert.False(P(0).AI.bEnabled);
				// meanwhile the bots' shots flew
				Assert.True(abShot[1] || abShot[2] || abShot[3]);
				PlayUntil(fTouch, 24.9, abCharged, abShot);
				Assert.False(P(0).AI.bEnabled);
				// Together with the 24.9 s check, this pins the handover to between 24.9 and 25.4
				// s after the touch.
				m_xGame.StepUntilFast(() => P(0).AI.bEnabled, 0.5f);
				Assert.False(State.s_bControllerActive[0]);
				Assert.True(P(0).bPlaying);
			});
		}
	}
}
