using Microsoft.Xna.Framework;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>Job 10: the stomper, the grabber, the tiles' return and the steam that heals.</summary>
	[Collection("Game")]
	public class HazardTests
	{
		private readonly GameFixture m_xGame;

		public HazardTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		private static Player P(int p_iIdx) { return GameFixture.P(p_iIdx); }

		[Fact]
		public void StomperCrushesThePlayerBeneathItAndItsSteamHealsThoseAround()
		{
			// The stomper is only reached through GameFixture.Level after InRound has set up the
			// round, so it is read inside the callback.
			m_xGame.InRound(true, new[] { 2, 3 }, () =>
			{
				m_xGame.Duel(600, 0f);
				cLevelPieceStomper xStomper = GameFixture.Level.m_levelPieceStomper;
				// Wait until the stomper is on its way, so its target tile is already chosen
				// before the players are placed around it.
				m_xGame.StepUntilFast(() => xStomper.CheckState(cLevelPieceStomper.State.TOWARDS), 12f);
				// it comes down on one of the six middle tiles
				Assert.InRange(xStomper.m_vLevelPieceToGrab.X, 1, 3);
				Assert.InRange(xStomper.m_vLevelPieceToGrab.Y, 1, 2);
				cLevelPiece xTile = cLevel.g_xLevelPieces[(int)xStomper.m_vLevelPieceToGrab.X][(int)xStomper.m_vLevelPieceToGrab.Y];
				// Player two stands 150 above the target tile, under the stomper. Player one is on
				// the same tile but 500 off in Z, clear of the crush and close enough for the
				// steam.
				P(1).Transform.Position = xTile.Transform.Position + new Vector3(0, 150, 0);
				P(0).Transform.Position = xTile.Transform.Position + new Vector3(0, 150, -500);
				// Starting at 50 leaves room for the heal to show as a rise above 60.
				P(0).Health = 50;

				// down on the tile it waits, and is not on its way back up yet
				m_xGame.StepUntilFast(() => xStomper.CheckState(cLevelPieceStomper.State.WAITING), 5f);
				Assert.False(xStomper.CheckState(cLevelPieceStomper.State.AWAY));
				m_xGame.StepUntilFast(() => P(1).m_bIsDead, 5f);
				Assert.Equal(1, P(1).xPlayerData.iStompCount);
				Assert.Equal(1, P(1).xPlayerData.iPlayerDeaths);
				// Two more updates let the "Stomped!" text be drawn.
				m_xGame.Step(2);
				Assert.True(GameFixture.TextShown("Stomped!"));
				Assert.False(P(0).m_bIsDead);
				// The stomp did not touch player one, so the later heal is measured from exactly
				// 50.
				Assert.Equal(50f, P(0).Health);

				// a second after the stomp its steam comes out and heals
				m_xGame.StepUntil(() => SteamCloud.s_axSteamClouds.Count > 0, 60 * 2);
				// One second in the steam must lift 50 past 60.
				m_xGame.Seconds(1f);
				Assert.True(P(0).Health > 60f);
				// then it carries the tile off
				m_xGame.StepUntilFast(() => xTile.Transform.Position.Y > 1000, 8f);
				Assert.True(xTile.IsGrabbed);
			});
		}

		[Fact]
		public void ATilePushedFarOutOnTheNearSideLeavesTheWorld()
		{
			m_xGame.InRound(false, new[] { 2, 3 }, () =>
			{
				cLevelPiece xTile = cLevel.g_xLevelPieces[2][0];
				// 5500 left of the world's centre is outside the bounds, and two updates let the
				// level deactivate the tile.
				xTile.Transform.Position = new Vector3(cLevel.s_xWorldBounds.vCenter.X - 5500, xTile.Transform.Position.Y, xTile.Transform.Position.Z);
				m_xGame.Step(2);
				Assert.False(xTile.IsActive);
			});
		}

		[Fact]
		public void GrabberCarriesOffAnEdgeTileThatComesBackUnderTheFaceliftWithASteamMachine()
		{
			m_xGame.InRound(false, new[] { 2, 3 }, () =>
			{
				// the respawning tile rolls for a steam machine: make it come up one
				SteamMachine.s_iLevelPiecesNotSpawnedSteamMachineCount = 4;
				cLevelPieceGrabber xGrabber = GameFixture.Level.m_levelPieceGrabber;
				// The grabber's m_State is tested as a set of flags, unlike the stomper's
				// CheckState.
				m_xGame.StepUntilFast(() => (xGrabber.m_State & cLevelPieceGrabber.State.TOWARDS) != 0, 7f);
				int iX = (int)xGrabber.m_vLevelPieceToGrab.X, iY = (int)xGrabber.m_vLevelPieceToGrab.Y;
				// An edge tile but never a corner of the 5 x 4 grid: (0,1) passes, while (0,0) and
				// (4,3) fail the second clause.
				Assert.True((iX == 0 || iX == 4 || iY == 0 || iY == 3) && (iX % 4 != 0 || iY % 3 != 0));
				cLevelPiece xTile = cLevel.g_xLevelPieces[iX][iY];
				// Taken before the grab, because the tile's position changes from here on.
				Vector3 vHome = xTile.m_vOriginalPosition;

				// grabbed, carried out of the world, gone for ten seconds
				m_xGame.StepUntilFast(() => (xGrabber.m_State & cLevelPieceGrabber.State.AWAY) != 0, 6f);
				Assert.True(xTile.IsGrabbed);
				m_xGame.StepUntilFast(() => !xTile.IsActive, 15f);
				// More than 1000 from home shows it was carried off, not deactivated where it lay.
				Assert.True(Vector3.Distance(vHome, xTile.Transform.Position) > 1000);
				// Half a second short of m_fInactiveTick it is still gone, and within the next
				// second it is back: this checks the timer from both sides.
				m_xGame.FastForward(cLevelPiece.m_fInactiveTick - 0.5f);
				Assert.False(xTile.IsActive);

				// then it rises from below with the facelift under it, and settles home
				m_xGame.StepUntilFast(() => xTile.IsActive, 1f);
				Assert.NotNull(xTile.m_xFacelift);
				// Below -10000 means it rises from far beneath the arena.
				Assert.True(xTile.Transform.Position.Y < -10000);
				Assert.NotNull(xTile.m_xSteamMachine);
				// IsGrabbed stays true while the facelift carries it; it turns false once the tile
				// is set down.
				m_xGame.StepUntilFast(() => !xTile.IsGrabbed, 25f);
				// it lands exactly home, but a frame may run several updates and the tile bobs (+-15) from the next one on
				Assert.Equal(new Vector2(vHome.X, vHome.Z), new Vector2(xTile.Transform.Position.X, xTile.Transform.Position.Z));
				Assert.InRange(xTile.Transform.Position.Y, vHome.Y - 15f, vHome.Y + 15f);
				Assert.Null(xTile.m_xFacelift);

				// four seconds later the steam machine puffs steam that heals
				SteamMachine xMachine = xTile.m_xSteamMachine;
				// Only the horizontal distance counts, within 50 of the machine, so clouds
				// elsewhere (such as a stomper's) never match. Clouds without a transform are
				// skipped.
				System.Predicate<SteamCloud> xFromMachine = x => x.Transform != null && new Vector2(x.Transform.Position.X - xMachine.Transform.Position.X, x.Transform.Position.Z - xMachine.Transform.Position.Z).Length() < 50f;
				// 3.5 s after landing there is no cloud yet, and one appears within the next 60
				// updates: this brackets the four-second puff.
				m_xGame.FastForward(3.5f);
				Assert.False(SteamCloud.s_axSteamClouds.Exists(xFromMachine));
				m_xGame.StepUntil(() => SteamCloud.s_axSteamClouds.Exists(xFromMachine), 60);
				SteamCloud xCloud = SteamCloud.s_axSteamClouds.Find(xFromMachine);
				// both bots off and what they had under way done (a hit or a dash would carry player two out
				// of the steam), as in Duel; the cloud lasts 15 s
				m_xGame.StopBot(0);
				m_xGame.StopBot(1);
				m_xGame.FastForward(1f);
				// Clear movement and knockback so the teleport below is not undone by leftover
				// motion.
				P(1).Move.ResetAllValues();
				P(1).RemoveKnockback();
				P(1).Transform.Position = xCloud.Transform.Position + new Vector3(0, 50, 0);
				P(1).Health = 50;
				m_xGame.Seconds(0.5f);
				// Half a second in the cloud must lift 50 past 55.
				Assert.True(P(1).Health > 55f);
			});
		}
	}
}
