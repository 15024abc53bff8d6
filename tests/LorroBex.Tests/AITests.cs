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

		[Fact]
		public void BotsSpendTheirPointsTargetMoveAndFightAndAHumanIdleFor25SecondsIsHandedToABot()
		{
			m_xGame.InRound(true, new int[0], () =>
			{
				float fJoined = 0f;
				Vector3[] avStart = new Vector3[4];
				for (int i = 1; i < 4; i++)
				{
					// the round's preset levels, then the bot's two points went to the blaster
					Assert.Equal(0, P(i).xPlayerData.iAbilityPoints);
					Assert.Equal((int)(Globals.s_MissileData.iLevelsCnt * 0.5) - 1 + 2, P(i).PlayerAbilityComponent.Missile.iLevel);
					avStart[i] = P(i).Transform.Position;
				}
				m_xGame.Seconds(8f);
				fJoined += 8f;
				int iDamage = 0;
				for (int i = 1; i < 4; i++)
				{
					AIComponent xAI = P(i).AI;
					Assert.True(xAI.bEnabled);
					Assert.NotEqual(i, xAI.m_iTargetIndex);
					Assert.True(P(xAI.m_iTargetIndex).bPlaying);
					Assert.True(P(i).m_bIsDead || Vector3.Distance(avStart[i], P(i).Transform.Position) > 300f);
					iDamage += P(i).xPlayerData.iPlayerDamageDone;
				}
				Assert.True(iDamage > 0);

				// player one took his bot over when he joined, and has touched nothing since
				Assert.False(P(0).AI.bEnabled);
				Assert.True(State.s_bControllerActive[0]);
				m_xGame.Seconds(24.5f - fJoined);
				Assert.False(P(0).AI.bEnabled);
				m_xGame.StepUntil(() => P(0).AI.bEnabled, 60);
				Assert.False(State.s_bControllerActive[0]);
				Assert.True(P(0).bPlaying);
			});
		}
	}
}
