using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>
	/// Menu navigation as a player does it (keys for player one, SDL virtual pads for the others),
	/// shared by the menu tests and by the tests that need to reach GamePlay. All run on the game's thread
	/// (inside Run).
	/// </summary>
	public partial class GameFixture
	{
		// SDL2 virtual joystick buttons, as MonoGame maps a game controller
		public const int PAD_A = 0, PAD_B = 1, PAD_X = 2, PAD_Y = 3, PAD_BACK = 4, PAD_START = 6;
		/// <summary>
		/// The buttons run from 0 to 14, hence the 15 buttons in ConnectPad.
		/// </summary>
		public const int PAD_LB = 9, PAD_RB = 10, PAD_UP = 11, PAD_DOWN = 12, PAD_LEFT = 13, PAD_RIGHT = 14;

		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_JoystickAttachVirtual(int p_iType, int p_iAxes, int p_iButtons, int p_iHats);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_JoystickDetachVirtual(int p_iDeviceIndex);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern IntPtr SDL_JoystickOpen(int p_iDeviceIndex);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern void SDL_JoystickClose(IntPtr p_xJoystick);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_JoystickInstanceID(IntPtr p_xJoystick);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_JoystickGetDeviceInstanceID(int p_iDeviceIndex);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_NumJoysticks();
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_JoystickSetVirtualButton(IntPtr p_xJoystick, int p_iButton, byte p_bValue);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_JoystickSetVirtualAxis(IntPtr p_xJoystick, int p_iAxis, short p_sValue);

		/// <summary>A virtual game pad: MonoGame sees it as the next free PlayerIndex.</summary>
		public class Pad
		{
			internal IntPtr m_xJoystick;
			public PlayerIndex Index;
		}

		/// <summary>Plugs in a virtual pad and steps until MonoGame shows it connected; returns it.</summary>
		public Pad ConnectPad()
		{
			PlayerIndex eFree = PlayerIndex.One;
			// Relies on the new pad taking the first PlayerIndex not yet connected.
			while (GamePad.GetState(eFree).IsConnected)
				eFree++;
			Pad xPad = new Pad();
			// 6 axes cover both sticks (0-3) and both triggers (4, 5); 15 buttons cover PAD_A up
			// to PAD_RIGHT.
			xPad.m_xJoystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
			xPad.Index = eFree;
			StepUntil(() => GamePad.GetState(eFree).IsConnected, 30);
			Step(1);
			return xPad;
		}

		/// <summary>Unplugs a pad and steps until MonoGame shows it gone (nothing when it is already).</summary>
		public void DisconnectPad(Pad p_xPad)
		{
			// A zeroed handle marks an unplugged pad, so a finally block may unplug it twice.
			if (p_xPad.m_xJoystick == IntPtr.Zero)
				return;
			// The instance id must be read before Close gives up the handle.
			int iInstance = SDL_JoystickInstanceID(p_xPad.m_xJoystick);
			SDL_JoystickClose(p_xPad.m_xJoystick);
			p_xPad.m_xJoystick = IntPtr.Zero;
			// Detach takes a device index, not the handle, so the code searches for the index
			// whose instance id matches.
			for (int i = 0; i < SDL_NumJoysticks(); i++)
			{
				if (SDL_JoystickGetDeviceInstanceID(i) == iInstance)
					SDL_JoystickDetachVirtual(i);
			}
			StepUntil(() => !GamePad.GetState(p_xPad.Index).IsConnected, 30);
			Step(1);
		}

		/// <summary>Presses and releases one button of a pad.</summary>
		public void PressPad(Pad p_xPad, int p_iButton)
		{
			// Two frames down, then two up: the game sees one press and one release.
			SDL_JoystickSetVirtualButton(p_xPad.m_xJoystick, p_iButton, 1);
			Step(2);
			SDL_JoystickSetVirtualButton(p_xPad.m_xJoystick, p_iButton, 0);
			Step(2);
		}

		/// <summary>Holds a key down (through SDL's event queue) until KeyUp.</summary>
		public void KeyDown(Keys p_eKey)
		{
			// Only one frame is stepped; the key stays down until KeyUp pushes the release.
			PushKey(0x300, p_eKey);
			Step(1);
		}

		public void KeyUp(Keys p_eKey)
		{
			PushKey(0x301, p_eKey);
			Step(1);
		}

		/// <summary>How many times the game asked MonoGame to end the program (cGame.Update -> Shutdown -> Exit;
		/// the run loop would stop). Set it back to 0 to keep the shared game running.</summary>
		public int ExitRequests
		{
			// Cast to int: the exit requests are kept as a count.
			get { return (int)m_xPlatform.GetType().GetField("_isExiting", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_xPlatform); }
			set { m_xPlatform.GetType().GetField("_isExiting", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_xPlatform, value); }
		}

		/// <summary>Sets the left stick (x right, y up, -1..1) of a pad.</summary>
		public void SetLeftStick(Pad p_xPad, float p_fX, float p_fY)
		{
			SDL_JoystickSetVirtualAxis(p_xPad.m_xJoystick, 0, (short)(p_fX * 32767));
			// y is negated, so up (1) reaches SDL as -32767, while 1 on x reaches it as 32767.
			SDL_JoystickSetVirtualAxis(p_xPad.m_xJoystick, 1, (short)(-p_fY * 32767));
		}

		public static State.GameState GameState
		{
			get { return State.GetGameState(); }
		}

		private static readonly FieldInfo s_xPreviousTicks = typeof(Microsoft.Xna.Framework.Game).GetField("_previousTicks", BindingFlags.NonPublic | BindingFlags.Instance);

		/// <summary>One frame that does not wait for the clock: MonoGame's clock is moved on by p_fSeconds
		/// (at most 0.5 s, run as updates of 1/60 s), so the frame starts at once.</summary>
		private void StepAhead(float p_fSeconds)
		{
			// Moving the previous tick back makes MonoGame count p_fSeconds as already passed, so
			// RunOneFrame runs them at once instead of waiting.
			s_xPreviousTicks.SetValue(Game, (long)s_xPreviousTicks.GetValue(Game) - (long)(p_fSeconds * TimeSpan.TicksPerSecond));
			Step(1);
		}

		/// <summary>Runs p_fSeconds of game time (updates of 1/60 s) without waiting for the clock.</summary>
		public void FastForward(float p_fSeconds)
		{
			GameTime xTime = Private<GameTime>(Game, "_gameTime");
			TimeSpan xEnd = xTime.TotalGameTime + TimeSpan.FromSeconds(p_fSeconds);
			// 0.45 s keeps each frame under the 0.5 s cap, so no time is dropped: 5 s runs as
			// eleven frames of 0.45 s and one of 0.05 s.
			while (xTime.TotalGameTime < xEnd)
				StepAhead(Math.Min(0.45f, (float)(xEnd - xTime.TotalGameTime).TotalSeconds));
		}

		/// <summary>As StepUntil, frame by frame, but without waiting for the clock; fails after
		/// p_fMaxSeconds of game time.</summary>
		public void StepUntilFast(Func<bool> p_xCondition, float p_fMaxSeconds)
		{
			// One update per frame, so the condition is checked after every 1/60 s; 2 s allows 120
			// frames.
			for (int i = 0; i < p_fMaxSeconds * 60 && !p_xCondition(); i++)
				StepAhead(1f / 60f);
			Assert.True(p_xCondition(), "condition not reached in " + p_fMaxSeconds + " s");
		}

		/// <summary>Waits out the splash if it still shows, and goes back to the main menu the player's way
		/// (Escape in customise or gameplay, V = B in team options) if a test left the game elsewhere.</summary>
		public void WaitForMainMenu()
		{
			StepUntil(() => !SplashScreen.s_IsSplashShowing && GameState != State.GameState.None, 60 * 10);
			if (GameState == State.GameState.CharacterCustomize || GameState == State.GameState.GamePlay)
				Press(Keys.Escape);
			else if (GameState == State.GameState.TeamOptions)
				Press(Keys.V);
			StepUntil(() => GameState == State.GameState.MainMenu, 10);
			Step(2);
		}

		/// <summary>The main menu's buttons (iHoverIdx: 0 Start Game, 1 Tutorial, 2 Credits, 3 Quit/Purchase).</summary>
		public static BtnMgr MainMenuButtons
		{
			get { return (BtnMgr)typeof(MainMenuState).GetField("xBtnMgr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(State.GetInstance().xMainMenuState); }
		}

		/// <summary>A private field of the game's object (what the screen shows of it).</summary>
		public static T Private<T>(object p_xObject, string p_sField)
		{
			// GetField does not return private fields declared on a base type, so each base is
			// tried in turn; a name found nowhere throws ArgumentException.
			for (Type xType = p_xObject.GetType(); xType != null; xType = xType.BaseType)
			{
				FieldInfo xField = xType.GetField(p_sField, BindingFlags.NonPublic | BindingFlags.Instance);
				if (xField != null)
					return (T)xField.GetValue(p_xObject);
			}
			throw new ArgumentException(p_sField);
		}

		/// <summary>Moves the main menu's hover to button p_iButton with player one's arrow keys.</summary>
		public void SelectMainMenuButton(int p_iButton)
		{
			// p_iButton must be 0 to 3; the loop has no limit of its own.
			while (MainMenuButtons.iHoverIdx != p_iButton)
				Press(MainMenuButtons.iHoverIdx < p_iButton ? Keys.Down : Keys.Up);
		}

		/// <summary>Main menu -> team options: Start on p_xPad (Enter for player one's keys when null) on
		/// "Start Game"; the presser's slot is human, the others computer.</summary>
		public void GoToTeamOptions(Pad p_xPad = null)
		{
			WaitForMainMenu();
			if (p_xPad == null)
			{
				SelectMainMenuButton(0);
				Press(Keys.Enter);
			}
			else
			{
				// Up until the hover is on Start Game, then Start.
				while (MainMenuButtons.iHoverIdx != 0)
					PressPad(p_xPad, PAD_UP);
				PressPad(p_xPad, PAD_START);
			}
			Assert.Equal(State.GameState.TeamOptions, GameState);
		}

		/// <summary>Team options -> character customise: A on p_xPad (its slot must be human and its pad
		/// connected for it to stay human).</summary>
		public void GoToCustomise(Pad p_xPad)
		{
			PressPad(p_xPad, PAD_A);
			Assert.Equal(State.GameState.CharacterCustomize, GameState);
		}

		/// <summary>The tribox of player p_iPlayer in customise.</summary>
		public static CharacterScene Tribox(int p_iPlayer)
		{
			return State.GetInstance().xCharacterCustomizeState.m_xCustomizeScene.m_axCharacterScene[p_iPlayer];
		}

		/// <summary>Presses p_iButton on p_xPad, each time once the camera and that player's tribox have stopped
		/// moving, until the tribox shows p_eStage.</summary>
		public void TurnTribox(Pad p_xPad, int p_iButton, CharacterScene.TriActiveState p_eStage)
		{
			// The tribox index is the pad's PlayerIndex: PlayerIndex.Two is slot 1.
			CharacterScene xTribox = Tribox((int)p_xPad.Index);
			// At most 6 presses, each after the box has stopped, since the box takes input only
			// then.
			for (int i = 0; i < 6 && xTribox.xTriActiveState != p_eStage; i++)
			{
				WaitForTribox((int)p_xPad.Index);
				PressPad(p_xPad, p_iButton);
			}
			Assert.Equal(p_eStage, xTribox.xTriActiveState);
		}

		/// <summary>Steps until the customise camera and player p_iPlayer's tribox have stopped moving (the box
		/// takes input only then).</summary>
		public void WaitForTribox(int p_iPlayer)
		{
			CharacterScene xTribox = Tribox(p_iPlayer);
			StepUntilFast(() => CharacterScene.bCustomizeSceneCameraDone && !xTribox.Move.bRotateToActive && !xTribox.Move.m_bMoveToActive, 5f);
		}

		/// <summary>In customise: each pad's player turns its tribox to Ready, the bots ready themselves,
		/// and the 3 s countdown hands over to GamePlay.</summary>
		public void ReadyAllAndWaitForGamePlay(params Pad[] p_axPads)
		{
			foreach (Pad xPad in p_axPads)
				TurnTribox(xPad, PAD_A, CharacterScene.TriActiveState.Ready);
			// 12 s covers the bots readying and the 3 s countdown.
			StepUntilFast(() => GameState == State.GameState.GamePlay, 12f);
		}

		/// <summary>From the main menu to GamePlay: p_xPad's player human (player p_xPad.Index), the other three
		/// computer, free for all.</summary>
		public void StartMatch(Pad p_xPad)
		{
			GoToTeamOptions(p_xPad);
			GoToCustomise(p_xPad);
			ReadyAllAndWaitForGamePlay(p_xPad);
		}

		/// <summary>Back on p_xPad (Escape for player one's keys when null): from customise or gameplay the
		/// game restarts to the main menu.</summary>
		public void BackToMainMenu(Pad p_xPad = null)
		{
			if (p_xPad == null)
				Press(Keys.Escape);
			else
				PressPad(p_xPad, PAD_BACK);
			StepUntil(() => GameState == State.GameState.MainMenu, 10);
		}
	}
}
