using System;
using System.Runtime.InteropServices;
using Xunit;

namespace LorroBex.Tests
{
	public enum PadButton { A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LeftShoulder = 9, RightShoulder = 10, DpadDown = 12 }

	/// <summary>
	/// A gamepad for player one through SDL's virtual joystick: MonoGame sees it as a connected GamePad
	/// (player one is then no longer on the keyboard). Gameplay reads movement and aim from GamePad.
	/// </summary>
	public partial class GameFixture
	{
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_JoystickAttachVirtual(int p_iType, int p_iAxes, int p_iButtons, int p_iHats);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_JoystickDetachVirtual(int p_iDeviceIndex);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern IntPtr SDL_JoystickOpen(int p_iDeviceIndex);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern void SDL_JoystickClose(IntPtr p_xJoystick);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_JoystickSetVirtualAxis(IntPtr p_xJoystick, int p_iAxis, short p_iValue);
		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_JoystickSetVirtualButton(IntPtr p_xJoystick, int p_iButton, byte p_iValue);

		private IntPtr m_xPad = IntPtr.Zero;
		private int m_iPadIndex = -1;

		public bool PadConnected { get { return m_xPad != IntPtr.Zero; } }

		/// <summary>Plugs the pad in; MonoGame sees it a frame or two later.</summary>
		public void PadConnect()
		{
			m_iPadIndex = SDL_JoystickAttachVirtual(1, 6, 15, 0);
			Assert.True(m_iPadIndex >= 0, "SDL virtual joystick not attached");
			m_xPad = SDL_JoystickOpen(m_iPadIndex);
			Assert.True(m_xPad != IntPtr.Zero, "SDL virtual joystick not opened");
			StepUntil(() => Microsoft.Xna.Framework.Input.GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One).IsConnected, 30);
			Step(2);
		}

		/// <summary>Unplugs the pad (player one goes back to the keyboard).</summary>
		public void PadDisconnect()
		{
			if (m_xPad == IntPtr.Zero)
				return;
			SDL_JoystickClose(m_xPad);
			SDL_JoystickDetachVirtual(m_iPadIndex);
			m_xPad = IntPtr.Zero;
			m_iPadIndex = -1;
			StepUntil(() => !Microsoft.Xna.Framework.Input.GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One).IsConnected, 30);
			Step(2);
		}

		/// <summary>Left (p_bRight false) or right stick, x right and y up in -1..1, as XNA counts them.</summary>
		public void PadStick(bool p_bRight, float p_fX, float p_fY)
		{
			SDL_JoystickSetVirtualAxis(m_xPad, p_bRight ? 2 : 0, (short)(p_fX * 32767));
			SDL_JoystickSetVirtualAxis(m_xPad, p_bRight ? 3 : 1, (short)(-p_fY * 32767));
		}

		/// <summary>Left (p_bRight false) or right trigger, 0..1.</summary>
		public void PadTrigger(bool p_bRight, float p_fValue)
		{
			SDL_JoystickSetVirtualAxis(m_xPad, p_bRight ? 5 : 4, (short)(p_fValue * 32767));
		}

		public void PadButtonDown(PadButton p_eButton, bool p_bDown)
		{
			SDL_JoystickSetVirtualButton(m_xPad, (int)p_eButton, (byte)(p_bDown ? 1 : 0));
		}

		public void PadPress(PadButton p_eButton)
		{
			PadButtonDown(p_eButton, true);
			Step(2);
			PadButtonDown(p_eButton, false);
			Step(2);
		}
	}
}
