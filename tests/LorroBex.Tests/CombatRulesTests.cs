using Microsoft.Xna.Framework;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>Job 9's rules the abilities rest on: kills, deaths, last-hitter credit, respawn, bonus texts.</summary>
	[Collection("Game")]
	public class CombatRulesTests
	{
		private readonly GameFixture m_xGame;

		public CombatRulesTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		private static Player P(int p_iIdx) { return GameFixture.P(p_iIdx); }

		private void Fire()
		{
			m_xGame.PadTrigger(true, 1f);
			m_xGame.Step(6);
			m_xGame.PadTrigger(true, 0f);
		}

		/// <summary>Once his knockback is over, puts p_xPlayer in the air beside the arena with p_fHealth: the jetpack burns the rest.</summary>
		private void OverTheEdge(Player p_xPlayer, float p_fHealth)
		{
			// Waits out the knockback first so it cannot carry him back over the arena.
			m_xGame.StepUntil(() => !p_xPlayer.CheckState(Player.PlayerState.KNOCKBACKED), 60);
			p_xPlayer.Health = p_fHealth;
			// X is kept; Z -700 at height 150 is beside the arena, where the jetpack takes over.
			p_xPlayer.Transform.Position = new Vector3(p_xPlayer.Transform.Position.X, 150, -700);
		}

		[Fact]
		public void KillsGoToTheLastHitterWithinTenSecondsAndTheDeadRespawnInvincible()
		{
			m_xGame.InRound(true, new[] { 3 }, () =>
			{
				m_xGame.Duel(600);
				m_xGame.StopBot(2);
				P(2).Transform.Position = new Vector3(2250, 150, 0);

				// player one shoots two nearly dead players within the multi kill time
				P(1).Health = 3;
				Fire();
				m_xGame.StepUntil(() => P(1).m_bIsDead, 60);
				Assert.Equal(1, P(0).xPlayerData.iPlayerKills);
				Assert.Equal(1, P(1).xPlayerData.iPlayerDeaths);
				m_xGame.Step(2);
				Assert.True(GameFixture.TextShown("First Blood!"));
				P(2).Health = 3;
				P(2).Transform.Position = new Vector3(1350, 150, 0);
				// The second kill follows 0.5 s after the first, inside the multi kill time, which
				// the "Double Kill!" text checks.
				m_xGame.Seconds(0.5f);
				Fire();
				m_xGame.StepUntil(() => P(2).m_bIsDead, 60);
				m_xGame.Step(2);
				Assert.Equal(2, P(0).xPlayerData.iPlayerKills);
				Assert.True(GameFixture.TextShown("Double Kill!"));

				// 1.5 s after his death player two is back at his spawn, whole, and for 3 s a shot does him nothing
				m_xGame.StepUntil(() => !P(1).m_bIsDead, 120);
				Assert.Equal(cLevel.m_iPlayerSpawn[1].X, P(1).Transform.Position.X);
				Assert.Equal(100f, P(1).Health);
				Assert.True(P(1).CheckState(Player.PlayerState.INVINCIBLE));
				// Places player one 600 short of the respawned player, the same distance as
				// Duel(600).
				P(0).Transform.Position = new Vector3(P(1).Transform.Position.X - 600, 150, 0);
				Fire();
				m_xGame.Seconds(0.5f);
				Assert.Equal(100f, P(1).Health);
				Assert.False(P(1).CheckState(Player.PlayerState.KNOCKBACKED));
				m_xGame.StepUntil(() => !P(1).CheckState(Player.PlayerState.INVINCIBLE) && !P(2).CheckState(Player.PlayerState.INVINCIBLE), 60 * 4);

				// hit by player one, then burnt out by the jetpack: player one's kill
				P(0).Transform.Position = new Vector3(750, 150, 0);
				P(2).Transform.Position = new Vector3(1350, 150, 0);
				Fire();
				m_xGame.StepUntil(() => P(2).Health < 100, 60);
				OverTheEdge(P(2), 0.5f);
				m_xGame.StepUntil(() => P(2).m_bIsDead, 90);
				Assert.Equal(3, P(0).xPlayerData.iPlayerKills);

				// hit too, but burnt out more than ten seconds later: nobody's kill
				P(1).Transform.Position = new Vector3(1350, 150, 0);
				Fire();
				m_xGame.StepUntil(() => P(1).Health < 100, 60);
				// 10.2 s exceeds the ten seconds within which the last hitter gets credit.
				m_xGame.FastForward(10.2f);
				OverTheEdge(P(1), 0.5f);
				m_xGame.StepUntil(() => P(1).m_bIsDead, 90);
				// The death still counts even though no kill is credited.
				Assert.Equal(2, P(1).xPlayerData.iPlayerDeaths);
				Assert.Equal(3, P(0).xPlayerData.iPlayerKills);

				// damage that leaves exactly nothing kills too
				m_xGame.StepUntil(() => !P(2).m_bIsDead && !P(2).CheckState(Player.PlayerState.INVINCIBLE), 60 * 6);
				// Subtracting the current health leaves exactly zero.
				P(2).AddHealth(-P(2).Health);
				Assert.True(P(2).m_bIsDead);
			});
		}
	}
}
