using Microsoft.Xna.Framework;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>
	/// Job 9: each ability as player one plays it on a pad against player two (his bot switched off), in a
	/// round reached through the menus, on game time, with the data levels the round starts with.
	/// </summary>
	[Collection("Game")]
	public class AbilityTests
	{
		private readonly GameFixture m_xGame;

		public AbilityTests(GameFixture p_xGame)
		{
			m_xGame = p_xGame;
		}

		private static Player P1 { get { return GameFixture.P(0); } }
		private static Player P2 { get { return GameFixture.P(1); } }

		/// <summary>Right trigger held for p_iFrames, then let go: fires the blaster (it looks at the trigger 15 times a second).</summary>
		private void Fire(int p_iFrames)
		{
			m_xGame.PadTrigger(true, 1f);
			m_xGame.Step(p_iFrames);
			m_xGame.PadTrigger(true, 0f);
		}

		/// <summary>Steps until p_xPlayer's knockback has run out; returns how far he was pushed from X p_fFromX on the top row.</summary>
		private float KnockedBack(Player p_xPlayer, float p_fFromX)
		{
			// Waits first for the knockback to start, then for it to end, each up to 90 frames.
			m_xGame.StepUntil(() => p_xPlayer.CheckState(Player.PlayerState.KNOCKBACKED), 90);
			m_xGame.StepUntil(() => !p_xPlayer.CheckState(Player.PlayerState.KNOCKBACKED), 90);
			// Distance in the XZ plane from (p_fFromX, 0), so callers must pass the X where the
			// victim stood at Z 0.
			return new Vector2(p_xPlayer.Transform.Position.X - p_fFromX, p_xPlayer.Transform.Position.Z).Length();
		}

		[Fact]
		public void BlasterShotsChargeByHoldTimeAndHitWithDamageAndKnockbackFallingOffWithDistance()
		{
			m_xGame.InRound(true, new[] { 2, 3 }, () =>
			{
				int iLevel = P1.PlayerAbilityComponent.Missile.iLevel;
				MissileData xQuick = Globals.s_MissileData.xMissileData[iLevel, 0];
				MissileData xCharged = Globals.s_MissileData.xMissileData[iLevel, 1];

				// a tap: the quick shot, full knockback at close range
				m_xGame.Duel(600);
				Fire(6);
				m_xGame.StepUntil(() => CameraHandler.xMissile != null && CameraHandler.xMissile.BaseParent == P1, 10);
				Assert.Equal(xQuick.vScale, CameraHandler.xMissile.xMissileData.vScale);
				m_xGame.StepUntil(() => P2.Health < 100, 60);
				// The damage band allows a hit from 0.5 to 1.1 times the quick shot's listed
				// damage.
				Assert.InRange(100 - P2.Health, 0.5f * xQuick.fDamage, 1.1f * xQuick.fDamage);
				// 1350 is 750 plus the Duel distance of 600; every KnockedBack start in this class
				// follows 750 + distance.
				Assert.InRange(KnockedBack(P2, 1350), xQuick.fKnockbackDistance - 5, xQuick.fKnockbackDistance + 5);
				Assert.Equal(100f, P1.Health);

				// held past the charge time: the charged shot; from far away it pushes less than its full knockback
				m_xGame.Duel(1500);
				// Charge time in frames at 60 a second, plus 30 spare frames. A 1.5 s charge time
				// gives 90 + 30 = 120.
				Fire((int)(xCharged.fChargeTime * 60) + 30);
				m_xGame.StepUntil(() => CameraHandler.xMissile != null && CameraHandler.xMissile.BaseParent == P1, 10);
				Assert.Equal(xCharged.vScale, CameraHandler.xMissile.xMissileData.vScale);
				m_xGame.StepUntil(() => P2.Health < 100, 90);
				// From 1500 away only 0.1 to 0.6 of the charged damage is expected, and at 466
				// only 0.3 to 0.8 of the knockback.
				Assert.InRange(100 - P2.Health, 0.1f * xCharged.fDamage, 0.6f * xCharged.fDamage);
				Assert.InRange(KnockedBack(P2, 2250), 0.3f * xCharged.fKnockbackDistance, 0.8f * xCharged.fKnockbackDistance);
			});
		}

		[Fact]
		public void ShieldAbsorbsABlastAndShrinksAndAtTheReflectLevelSendsItBack()
		{
			m_xGame.InRound(true, new[] { 2, 3 }, () =>
			{
				Shield xShield = P1.PlayerAbilityComponent.Shield;
				Assert.True(xShield.xShieldData.bAbsorb && !xShield.xShieldData.bReflect);
				m_xGame.Duel(600);
				m_xGame.PadTrigger(false, 1f);
				m_xGame.StepUntil(() => xShield.m_xShieldEntity.m_bSActive, 20);
				float fScale = xShield.m_xShieldEntity.m_fMaxScale;

				// player two's bot fires the way its AI does
				P2.PlayerAbilityComponent.Missile.Activate();
				m_xGame.Step(6);
				P2.PlayerAbilityComponent.Missile.DeActivate();
				m_xGame.StepUntil(() => CameraHandler.xMissile != null && CameraHandler.xMissile.BaseParent == P2, 10);
				MissileEntity xMissile = CameraHandler.xMissile;
				m_xGame.StepUntil(() => !xMissile.IsActive, 30);
				Assert.Equal(100f, P1.Health);
				Assert.True(xShield.m_xShieldEntity.m_fMaxScale < 0.9f * fScale);
				// Absorbing the blast gives player one Lannefen equal to half the missile's
				// damage, to 3 decimals.
				Assert.Equal(0.5f * xMissile.xMissileData.fDamage, P1.Lannefen, 3);
				m_xGame.PadTrigger(false, 0f);
				m_xGame.Step(2);
				Assert.False(xShield.m_xShieldEntity.m_bSActive);

				// raised to the first level that reflects (as customise raises it), the blast goes back
				Assert.True(xShield.SetLevel(6));
				Assert.True(xShield.xShieldData.bReflect);
				m_xGame.Duel(600, xShield.Cooldown);
				m_xGame.PadTrigger(false, 1f);
				m_xGame.StepUntil(() => xShield.m_xShieldEntity.m_bSActive, 20);
				P2.PlayerAbilityComponent.Missile.Activate();
				m_xGame.Step(6);
				P2.PlayerAbilityComponent.Missile.DeActivate();
				m_xGame.StepUntil(() => P2.Health < 100, 60);
				Assert.Equal(100f, P1.Health);
				// The missile that hit player two is now owned by player one, showing it was sent
				// back rather than a new shot of his.
				Assert.Same(P1, CameraHandler.xMissile.BaseParent);
				m_xGame.PadTrigger(false, 0f);
			});
		}

		[Fact]
		public void MeleeComboHitsStunsAndEndsWithAKnockback()
		{
			m_xGame.InRound(true, new[] { 2, 3 }, () =>
			{
				MeleeData xMelee = P1.PlayerAbilityComponent.Melee.xMeleeData;
				m_xGame.Duel(150);
				m_xGame.PadPress(GameFixture.PAD_LB);
				// the first blow and the combo's blows but the last two stun
				for (int iHit = 1; iHit <= xMelee.iHits + 1; iHit++)
				{
					// The 0.01 allows for float rounding; the third argument only builds the
					// failure message.
					m_xGame.StepUntil(() => P2.Health <= 100 - iHit * xMelee.fDamage + 0.01f, 45, () => "hit " + iHit + " health " + P2.Health + " P1 " + P1.Transform.Position + " " + P1.m_xState + " P2 " + P2.Transform.Position + " " + P2.m_xState + " combo " + P1.PlayerAbilityComponent.Melee.HitCount);
					Assert.Equal(100 - iHit * xMelee.fDamage, P2.Health, 3);
					if (iHit < xMelee.iHits)
						Assert.True(P2.CheckState(Player.PlayerState.STUNNED));
				}
				Assert.InRange(KnockedBack(P2, 900), xMelee.fKnockbackDistance * 0.9f, xMelee.fKnockbackDistance * 1.5f);
				Assert.Equal(100f, P1.Health);
			});
		}

		[Fact]
		public void DashRushesAlongTheAimKnockingBackAndStunningWhomItHits()
		{
			m_xGame.InRound(true, new[] { 2, 3 }, () =>
			{
				DashData xDash = P1.PlayerAbilityComponent.Dash.xDashData;
				m_xGame.Duel(400);
				m_xGame.PadPress(GameFixture.PAD_X);
				m_xGame.StepUntil(() => P1.PlayerAbilityComponent.Dash.IsActive, 20);
				m_xGame.StepUntil(() => !P1.PlayerAbilityComponent.Dash.IsActive, 60);
				// Player one ends at his start X of 750 plus the full dash range, to 1 decimal,
				// even though he hits player two on the way.
				Assert.Equal(750 + xDash.fRange, P1.Transform.Position.X, 1);
				Assert.False(P1.CheckState(Player.PlayerState.STUNNED));
				Assert.InRange(KnockedBack(P2, 1150), xDash.fKnockbackDistance - 5, xDash.fKnockbackDistance + 5);
				// after the push the one dashed into is stunned for the dash's stun time
				Assert.True(P2.CheckState(Player.PlayerState.STUNNED));
				// Waits 0.1 s past the stun time so the stun has surely ended.
				m_xGame.Seconds(xDash.fStunTime + 0.1f);
				Assert.False(P2.CheckState(Player.PlayerState.STUNNED));
			});
		}

		[Fact]
		public void GrenadeIsThrownDetonatedByASecondPressOrGoesOffByItselfInEitherButtonLayout()
		{
			m_xGame.InRound(true, new[] { 2, 3 }, () =>
			{
				RemoteMine xMine = P1.PlayerAbilityComponent.RemoteMine;
				m_xGame.Duel(600);
				m_xGame.PadPress(GameFixture.PAD_RB);
				m_xGame.StepUntil(() => xMine.m_xRemoteMineEntity != null, 30);
				RemoteMineEntity xEntity = xMine.m_xRemoteMineEntity;
				// The grenade is set off at least 300 short of player two at 1350, and the full
				// damage is still expected.
				m_xGame.StepUntil(() => xEntity.Transform.Position.X > 1050, 60);
				Assert.False(xEntity.m_bExploding);
				m_xGame.PadPress(GameFixture.PAD_RB);
				Assert.True(xEntity.m_bExploding);
				m_xGame.StepUntil(() => P2.Health < 100, 20);
				Assert.Equal(100 - xMine.xRemoteMineData.fDamage, P2.Health, 3);
				Assert.True(KnockedBack(P2, 1350) > 0);
				m_xGame.StepUntil(() => xMine.m_xRemoteMineEntity == null, 60);

				// in the second button layout (picked in customise) the right shoulder fires the blaster and the right
				// trigger throws the grenade; thrown and left alone, it goes off by itself once it has landed
				m_xGame.Duel(600, xMine.Cooldown);
				P1.BtnLayout.SetBtnLayout(1);
				// The current missile is kept so a new shot can be told from the old one.
				MissileEntity xShot = CameraHandler.xMissile;
				m_xGame.PadButtonDown(GameFixture.PAD_RB, true);
				m_xGame.Step(6);
				m_xGame.PadButtonDown(GameFixture.PAD_RB, false);
				m_xGame.StepUntil(() => CameraHandler.xMissile != xShot, 10);
				m_xGame.Step(30);
				// In layout 1 the right shoulder must fire and must not throw a grenade.
				Assert.Null(xMine.m_xRemoteMineEntity);
				xShot = CameraHandler.xMissile;
				m_xGame.PadTrigger(true, 1f);
				m_xGame.Step(4);
				m_xGame.PadTrigger(true, 0f);
				m_xGame.StepUntil(() => xMine.m_xRemoteMineEntity != null, 30);
				// The trigger threw the grenade without firing, because the tracked missile is
				// unchanged.
				Assert.Same(xShot, CameraHandler.xMissile);
				xEntity = xMine.m_xRemoteMineEntity;
				m_xGame.StepUntil(() => xEntity.m_bPlantedOnGround, 120);
				// Self-explode time is counted from landing; 0.2 s before it the grenade must
				// still be intact.
				m_xGame.Seconds(xMine.xRemoteMineData.fSelfExplodeTime - 0.2f);
				Assert.False(xEntity.m_bExploding);
				m_xGame.StepUntil(() => xEntity.m_bExploding, 30);
				m_xGame.StepUntil(() => xMine.m_xRemoteMineEntity == null, 60);
				// The fixture is shared by the "Game" collection, so the layout is reset for the
				// tests that follow.
				P1.BtnLayout.SetBtnLayout(0);
			});
		}

		[Fact]
		public void JetpackLiftsAPlayerOffTheArenaAndBurnsHisHealthUntilHeLands()
		{
			m_xGame.InRound(true, new[] { 2, 3 }, () =>
			{
				Jetpack xJetpack = P1.PlayerAbilityComponent.Jetpack;
				m_xGame.Duel(600);
				// walk off the top edge (stick up is -Z)
				m_xGame.PadStick(false, 0f, 1f);
				m_xGame.StepUntil(() => !P1.Physics.GroundBound, 60);
				// Keeps walking 30 frames past the edge so he is clearly over the void before the
				// stick is released.
				m_xGame.Step(30);
				m_xGame.PadStick(false, 0f, 0f);
				m_xGame.StepUntil(() => xJetpack.m_bActivate, 40);
				m_xGame.StepUntil(() => P1.Transform.Position.Y > 250, 120);
				float fHealth = P1.Health;
				m_xGame.Seconds(1f);
				Assert.InRange(P1.Transform.Position.Y, 200f, 320f);
				// The burn over one second must fall between 3 and 7 health.
				Assert.InRange(fHealth - P1.Health, 3f, 7f);
				// back over the tiles he lands, the jetpack stops and so does the burn
				m_xGame.PadStick(false, 0f, -1f);
				m_xGame.StepUntil(() => P1.Physics.GroundBound && !xJetpack.m_bActivate, 120);
				m_xGame.PadStick(false, 0f, 0f);
				fHealth = P1.Health;
				m_xGame.Seconds(1f);
				Assert.Equal(fHealth, P1.Health);
				Assert.InRange(P1.Transform.Position.Y, 100f, 200f);
			});
		}

		[Fact]
		public void LannefenChannelTradesHealthForLannefenWhileHeld()
		{
			m_xGame.InRound(true, new[] { 2, 3 }, () =>
			{
				m_xGame.Duel(600);
				m_xGame.PadButtonDown(GameFixture.PAD_A, true);
				m_xGame.Seconds(2f);
				m_xGame.PadButtonDown(GameFixture.PAD_A, false);
				// Two steps after release let the release be read before health and Lannefen are
				// taken.
				m_xGame.Step(2);
				float fHealthLost = 100 - P1.Health, fLannefen = P1.Lannefen;
				// -5 health and +15 Lannefen a second with the round's level
				Assert.InRange(fHealthLost, 9f, 11f);
				Assert.Equal(3f, fLannefen / fHealthLost, 2);
				m_xGame.Seconds(1f);
				// Exact equality: once released, neither value moves.
				Assert.Equal(100 - fHealthLost, P1.Health);
				Assert.Equal(fLannefen, P1.Lannefen);
			});
		}

		[Fact]
		public void UltimateNeedsLannefenAndStrikesByTheLannefenSpent()
		{
			m_xGame.InRound(true, new[] { 2, 3 }, () =>
			{
				Ultimate xUltimate = P1.PlayerAbilityComponent.Ultimate;
				m_xGame.Duel(250);
				UltimateEntity xBefore = xUltimate.UltimateEntity;
				m_xGame.PadPress(GameFixture.PAD_B);
				m_xGame.Seconds(1f);
				// Without Lannefen, B starts no ultimate: the entity is unchanged and player two
				// is whole.
				Assert.Same(xBefore, xUltimate.UltimateEntity);
				Assert.Equal(100f, P2.Health);

				m_xGame.PadButtonDown(GameFixture.PAD_A, true);
				// At 15 a second, 75 Lannefen takes 5 s; the limit allows 6 s.
				m_xGame.StepUntil(() => P1.Lannefen >= 75, 60 * 6);
				m_xGame.PadButtonDown(GameFixture.PAD_A, false);
				m_xGame.Step(2);
				float fLannefen = P1.Lannefen;
				// Cleared here so the assertion below proves this ultimate set it.
				CameraHandler.CameraShake2 = false;
				m_xGame.PadPress(GameFixture.PAD_B);
				m_xGame.StepUntil(() => xUltimate.UltimateEntity != xBefore, 60);
				// all three rings reach a player this close: the whole damage, scaled by the Lannefen spent
				m_xGame.StepUntil(() => P2.Health < 100, 10);
				m_xGame.Step(5);
				// Worked example: fDamage 40 with 75 Lannefen gives 40 * 75 * 0.01 = 30, leaving
				// 70 health, to 1 decimal.
				Assert.Equal(100 - xUltimate.UltimateData.fDamage * fLannefen * 0.01f, P2.Health, 1);
				Assert.Equal(0f, P1.Lannefen);
				Assert.True(CameraHandler.CameraShake2);
				Assert.True(KnockedBack(P2, 1000) > 0.5f * xUltimate.UltimateData.fKnockbackDistance);
			});
		}
	}
}
