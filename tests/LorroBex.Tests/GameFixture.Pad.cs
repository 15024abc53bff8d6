using Microsoft.Xna.Framework;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>
	/// Player one's pad in gameplay, where movement and aim are read from MonoGame's GamePad: the menus'
	/// virtual Pad (GameFixture.Menus.cs) with its sticks, triggers and held buttons.
	/// </summary>
	public partial class GameFixture
	{
		/// <summary>Player one's pad in a gameplay test, null when he is on the keyboard.</summary>
		public Pad PlayerPad { get; private set; }

		public bool PadConnected { get { return PlayerPad != null; } }

		/// <summary>Plugs in player one's pad (the first pad is PlayerIndex.One).</summary>
		public void PadConnect()
		{
			PlayerPad = ConnectPad();
			// Fails if another pad is already plugged in, since player one's pad must be
			// PlayerIndex.One.
			Assert.Equal(PlayerIndex.One, PlayerPad.Index);
		}

		/// <summary>Unplugs player one's pad (he is back on the keyboard).</summary>
		public void PadDisconnect()
		{
			// Does nothing when there is no pad, so finally blocks can call it.
			if (PlayerPad == null)
				return;
			DisconnectPad(PlayerPad);
			PlayerPad = null;
		}

		public void PadPress(int p_iButton)
		{
			PressPad(PlayerPad, p_iButton);
		}

		public void PadButtonDown(int p_iButton, bool p_bDown)
		{
			// The button stays as set until this is called again; no frame is stepped.
			SDL_JoystickSetVirtualButton(PlayerPad.m_xJoystick, p_iButton, (byte)(p_bDown ? 1 : 0));
		}

		/// <summary>Left (p_bRight false) or right stick, x right and y up in -1..1, as XNA counts them.</summary>
		public void PadStick(bool p_bRight, float p_fX, float p_fY)
		{
			SDL_JoystickSetVirtualAxis(PlayerPad.m_xJoystick, p_bRight ? 2 : 0, (short)(p_fX * 32767));
			SDL_JoystickSetVirtualAxis(PlayerPad.m_xJoystick, p_bRight ? 3 : 1, (short)(-p_fY * 32767));
		}

		/// <summary>Left (p_bRight false) or right trigger, 0..1.</summary>
		public void PadTrigger(bool p_bRight, float p_fValue)
		{
			// 0..1 maps to 0..32767, not negated as a stick's y is.
			SDL_JoystickSetVirtualAxis(PlayerPad.m_xJoystick, p_bRight ? 5 : 4, (short)(p_fValue * 32767));
		}
	}
}
