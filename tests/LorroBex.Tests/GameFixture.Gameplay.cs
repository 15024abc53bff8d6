using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>
	/// Gameplay tests' set-up on top of the menus' helpers (GameFixture.Menus.cs): a round reached the way a
	/// player does (main menu -> team options -> customise -> countdown -> GamePlay) and left through Back.
	/// </summary>
	public partial class GameFixture
	{
		/// <summary>
		/// From the main menu to a round: Start Game; in team options Y on each slot in p_aiInactive (Computer ->
		/// Inactive); with player one's pad connected he joins (A, his tribox to Ready) and touches the right stick
		/// once the round is on, else Y makes his slot a computer too and A starts a round of bots.
		/// </summary>
		public void StartRound(params int[] p_aiInactive)
		{
			GoToTeamOptions(PlayerPad);
			// On the keyboard, G stands for Y: it makes player one's slot a computer before the
			// other slots are set.
			if (!PadConnected)
				Press(Keys.G);
			// iHover carries over from slot to slot, so p_aiInactive must be ascending: {1, 3}
			// gives Down, Y, Down, Down, Y.
			int iHover = 0;
			foreach (int iSlot in p_aiInactive)
			{
				for (; iHover < iSlot; iHover++)
				{
					if (PadConnected)
						PressPad(PlayerPad, PAD_DOWN);
					else
						Press(Keys.Down);
				}
				if (PadConnected)
					PressPad(PlayerPad, PAD_Y);
				else
					Press(Keys.G);
			}
			if (PadConnected)
			{
				GoToCustomise(PlayerPad);
				ReadyAllAndWaitForGamePlay(PlayerPad);
				// Player one must still be human, with his bot off, once the round is on.
				Assert.False(P(0).AI.bEnabled);
				PadStick(true, 1, 0);
				Step(2);
				PadStick(true, 0, 0);
				Step(1);
			}
			else
			{
				// C is A on the keyboard: with every slot a computer, it starts the match.
				Press(Keys.C);
				Assert.Equal(State.GameState.CharacterCustomize, State.GetGameState());
				StepUntilFast(() => State.GetGameState() == State.GameState.GamePlay, 25f);
			}
		}

		/// <summary>
		/// Plays p_xBody on the game's thread in a round (StartRound), with a pad for player one when p_bPad;
		/// always leaves through the game's Back path to the main menu and unplugs the pad.
		/// </summary>
		public void InRound(bool p_bPad, int[] p_aiInactive, Action p_xBody)
		{
			Run(() =>
			{
				try
				{
					if (p_bPad)
						PadConnect();
					StartRound(p_aiInactive);
					p_xBody();
				}
				finally
				{
					// Waits up to 20 s for a state Back can leave from, so a body that failed
					// mid-transition still ends on the main menu; PadDisconnect does nothing when
					// there is no pad.
					StepUntilFast(() => State.GetGameState() == State.GameState.GamePlay || State.GetGameState() == State.GameState.CharacterCustomize || State.GetGameState() == State.GameState.MainMenu, 20f);
					if (State.GetGameState() != State.GameState.MainMenu)
						BackToMainMenu(PlayerPad);
					PadDisconnect();
				}
			});
		}

		/// <summary>
		/// Sets up a duel on the top row of tiles (which neither grabber nor stomper takes): player one (the
		/// pad's) at X 750 aiming along +X, player two (his bot switched off, as for a human without input)
		/// p_fDistance further along X. Both are whole, nothing pending from the bots; waits p_fSeconds so
		/// cooldowns and timers started before have run out.
		/// </summary>
		public void Duel(float p_fDistance, float p_fSeconds = 1.2f)
		{
			// what the bots left charging goes off when dropped (a blaster fires on release): let it fly away
			StopBot(1);
			// Player one's own pending abilities are dropped too; the 1 s that follows lets what
			// was released fly off before positions are set.
			P(0).DisableAllStatesSlashAbilities();
			FastForward(1f);
			for (int i = 0; i < 2; i++)
			{
				P(i).Move.ResetAllValues();
				P(i).RemoveKnockback();
				P(i).m_xState = Player.PlayerState.NONE;
				P(i).Health = 100;
				P(i).Lannefen = 0;
			}
			P(0).Transform.Position = new Vector3(750, 150, 0);
			P(1).Transform.Position = new Vector3(750 + p_fDistance, 150, 0);
			// Three frames of right stick along +X turn player one's aim that way, as asserted
			// below.
			PadStick(true, 1, 0);
			Step(3);
			PadStick(true, 0, 0);
			FastForward(p_fSeconds);
			Assert.Equal(new Vector3(1, 0, 0), P(0).Aim.Transform.ForwardVector);
			Assert.Equal(100f, P(1).Health);
		}

		/// <summary>
		/// Switches player p_iIdx's bot off, as for a human who gives no input, and drops what it was doing. His
		/// idle time restarts from 0 (the game keeps it from round to round), so the bot takes over in 25 s.
		/// </summary>
		public void StopBot(int p_iIdx)
		{
			P(p_iIdx).AI.bEnabled = false;
			// The idle time is private; zeroing it gives the full 25 s before the bot takes over
			// again.
			typeof(BtnLayoutComponent).GetField("m_fInactiveTimeTick", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(P(p_iIdx).BtnLayout, 0f);
			P(p_iIdx).DisableAllStatesSlashAbilities();
		}

		/// <summary>A text the game draws this frame.</summary>
		public static bool TextShown(string p_sText)
		{
			// Nothing counts as shown while cText.bDrawAll is off or the text has no font.
			return cText.bDrawAll && cText.s_axTexts.Exists(x => x.bDraw && x.Font != null && x.Text == p_sText);
		}

		/// <summary>The round's level (GamePlayState keeps it private).</summary>
		internal static cLevel Level
		{
			get { return (cLevel)typeof(GamePlayState).GetField("m_xLevel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(State.GetInstance().xGamePlayState); }
		}

		/// <summary>StepUntil that says what it saw when the condition is not reached.</summary>
		public void StepUntil(Func<bool> p_xCondition, int p_iMaxFrames, Func<string> p_xSaw)
		{
			for (int i = 0; i < p_iMaxFrames && !p_xCondition(); i++)
				Step(1);
			// p_xSaw is called even when the condition holds, since the message is built before
			// Assert.True runs.
			Assert.True(p_xCondition(), "not reached in " + p_iMaxFrames + " frames: " + p_xSaw());
		}

		/// <summary>Game time since the game started, in seconds.</summary>
		public double GameSeconds
		{
			get { return Private<GameTime>(Game, "_gameTime").TotalGameTime.TotalSeconds; }
		}

		/// <summary>Steps p_fSeconds of game time (60 frames a second).</summary>
		public void Seconds(float p_fSeconds)
		{
			// Truncates to whole frames: 0.51 s gives 30 frames, not 31.
			Step((int)(p_fSeconds * 60f));
		}

		public static Player P(int p_iIdx)
		{
			return cGame.m_axPlayerList[p_iIdx];
		}
	}
}
