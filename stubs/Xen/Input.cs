// Stand-in for the Xen framework's player input (not served by any registry), written from this
// game's calls: each player's buttons, triggers and sticks are read frame to frame from MonoGame's
// GamePad, and for player one without a pad from the keyboard through KeyboardMouseControlMapping.
// Controls the game leaves unmapped keep default keys (see README): arrow keys for the D-pad,
// Escape for Back, Q/Z for the stick clicks, I/J/K/L for the right stick.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Xen.Input.Mapping
{
	/// <summary>A key (the game casts Keys values to it).</summary>
	public enum KeyboardMouseControlMap
	{
	}

	public class KeyboardMouseControlMapping
	{
		public KeyboardMouseControlMap LeftStickLeft = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap LeftStickRight = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap LeftStickForward = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap LeftStickBackward = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap RightStickLeft = (KeyboardMouseControlMap)Keys.J;
		public KeyboardMouseControlMap RightStickRight = (KeyboardMouseControlMap)Keys.L;
		public KeyboardMouseControlMap RightStickForward = (KeyboardMouseControlMap)Keys.I;
		public KeyboardMouseControlMap RightStickBackward = (KeyboardMouseControlMap)Keys.K;
		public KeyboardMouseControlMap Start = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap Back = (KeyboardMouseControlMap)Keys.Escape;
		public KeyboardMouseControlMap A = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap B = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap X = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap Y = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap LeftShoulder = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap RightShoulder = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap LeftTrigger = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap RightTrigger = (KeyboardMouseControlMap)Keys.None;
		public KeyboardMouseControlMap LeftStickClick = (KeyboardMouseControlMap)Keys.Q;
		public KeyboardMouseControlMap RightStickClick = (KeyboardMouseControlMap)Keys.Z;
		public KeyboardMouseControlMap DpadUp = (KeyboardMouseControlMap)Keys.Up;
		public KeyboardMouseControlMap DpadDown = (KeyboardMouseControlMap)Keys.Down;
		public KeyboardMouseControlMap DpadLeft = (KeyboardMouseControlMap)Keys.Left;
		public KeyboardMouseControlMap DpadRight = (KeyboardMouseControlMap)Keys.Right;
	}
}

namespace Xen.Input
{
	using Xen.Input.Mapping;
	using Xen.Input.State;

	public enum ControlInput
	{
		GamePad1,
		GamePad2,
		GamePad3,
		GamePad4,
		KeyboardMouse,
	}

	public interface IInput
	{
	}

	public class InputMapper
	{
		public bool CentreMouseToWindow { get; set; }
	}

	public class PlayerInput : IInput
	{
		private readonly PlayerIndex m_eIndex;

		internal PlayerInput(PlayerIndex p_eIndex)
		{
			m_eIndex = p_eIndex;
			InputState = new InputState();
			InputMapper = new InputMapper();
			KeyboardMouseControlMapping = new KeyboardMouseControlMapping();
		}

		public InputState InputState { get; private set; }
		public InputMapper InputMapper { get; private set; }
		public KeyboardMouseControlMapping KeyboardMouseControlMapping { get; private set; }

		/// <summary>Player one without a connected pad plays on the keyboard.</summary>
		public ControlInput ControlInput
		{
			get
			{
				if (m_eIndex == PlayerIndex.One && !GamePad.GetState(m_eIndex).IsConnected)
					return ControlInput.KeyboardMouse;
				return (ControlInput)(int)m_eIndex;
			}
		}

		internal void Update(float p_fDeltaTime)
		{
			if (ControlInput == ControlInput.KeyboardMouse)
				InputState.Update(Keyboard.GetState(), KeyboardMouseControlMapping, p_fDeltaTime);
			else
				InputState.Update(GamePad.GetState(m_eIndex), p_fDeltaTime);
		}
	}

	public class PlayerInputCollection
	{
		private readonly PlayerInput[] m_axPlayers = new PlayerInput[4];

		internal PlayerInputCollection()
		{
			for (int i = 0; i < 4; i++)
				m_axPlayers[i] = new PlayerInput((PlayerIndex)i);
		}

		public PlayerInput this[int p_iIndex] { get { return m_axPlayers[p_iIndex]; } }
		public PlayerInput this[PlayerIndex p_eIndex] { get { return m_axPlayers[(int)p_eIndex]; } }

		internal void Update(UpdateState p_xState)
		{
			foreach (PlayerInput xPlayer in m_axPlayers)
				xPlayer.Update(p_xState.DeltaTimeSeconds);
		}
	}
}

namespace Xen.Input.State
{
	using Xen.Input.Mapping;

	/// <summary>One button, compared with its state in the previous frame.</summary>
	public struct Button
	{
		private bool m_bDown, m_bWasDown;
		private float m_fDownDuration;

		public bool IsDown { get { return m_bDown; } }
		public bool OnPressed { get { return m_bDown && !m_bWasDown; } }
		public bool OnReleased { get { return !m_bDown && m_bWasDown; } }
		public float DownDuration { get { return m_fDownDuration; } }

		internal void Set(bool p_bDown, float p_fDeltaTime)
		{
			m_bWasDown = m_bDown;
			m_bDown = p_bDown;
			m_fDownDuration = p_bDown ? (m_bWasDown ? m_fDownDuration + p_fDeltaTime : 0f) : 0f;
		}
	}

	public class InputButtons
	{
		public Button A, B, X, Y, Start, Back, LeftShoulder, RightShoulder, LeftStickClick, RightStickClick, DpadUp, DpadDown, DpadLeft, DpadRight;
	}

	public class InputTriggers
	{
		public float LeftTrigger, RightTrigger;
	}

	public class InputThumbSticks
	{
		public Vector2 LeftStick, RightStick;
		public Vector2 Left { get { return LeftStick; } }
		public Vector2 Right { get { return RightStick; } }
	}

	public class InputState
	{
		public InputState()
		{
			Buttons = new InputButtons();
			Triggers = new InputTriggers();
			ThumbSticks = new InputThumbSticks();
		}

		public InputButtons Buttons { get; private set; }
		public InputTriggers Triggers { get; private set; }
		public InputThumbSticks ThumbSticks { get; private set; }

		internal void Update(GamePadState p_xPad, float p_fDeltaTime)
		{
			Buttons.A.Set(p_xPad.Buttons.A == ButtonState.Pressed, p_fDeltaTime);
			Buttons.B.Set(p_xPad.Buttons.B == ButtonState.Pressed, p_fDeltaTime);
			Buttons.X.Set(p_xPad.Buttons.X == ButtonState.Pressed, p_fDeltaTime);
			Buttons.Y.Set(p_xPad.Buttons.Y == ButtonState.Pressed, p_fDeltaTime);
			Buttons.Start.Set(p_xPad.Buttons.Start == ButtonState.Pressed, p_fDeltaTime);
			Buttons.Back.Set(p_xPad.Buttons.Back == ButtonState.Pressed, p_fDeltaTime);
			Buttons.LeftShoulder.Set(p_xPad.Buttons.LeftShoulder == ButtonState.Pressed, p_fDeltaTime);
			Buttons.RightShoulder.Set(p_xPad.Buttons.RightShoulder == ButtonState.Pressed, p_fDeltaTime);
			Buttons.LeftStickClick.Set(p_xPad.Buttons.LeftStick == ButtonState.Pressed, p_fDeltaTime);
			Buttons.RightStickClick.Set(p_xPad.Buttons.RightStick == ButtonState.Pressed, p_fDeltaTime);
			Buttons.DpadUp.Set(p_xPad.DPad.Up == ButtonState.Pressed, p_fDeltaTime);
			Buttons.DpadDown.Set(p_xPad.DPad.Down == ButtonState.Pressed, p_fDeltaTime);
			Buttons.DpadLeft.Set(p_xPad.DPad.Left == ButtonState.Pressed, p_fDeltaTime);
			Buttons.DpadRight.Set(p_xPad.DPad.Right == ButtonState.Pressed, p_fDeltaTime);
			Triggers.LeftTrigger = p_xPad.Triggers.Left;
			Triggers.RightTrigger = p_xPad.Triggers.Right;
			ThumbSticks.LeftStick = p_xPad.ThumbSticks.Left;
			ThumbSticks.RightStick = p_xPad.ThumbSticks.Right;
		}

		internal void Update(KeyboardState p_xKeys, KeyboardMouseControlMapping p_xMap, float p_fDeltaTime)
		{
			Buttons.A.Set(Down(p_xKeys, p_xMap.A), p_fDeltaTime);
			Buttons.B.Set(Down(p_xKeys, p_xMap.B), p_fDeltaTime);
			Buttons.X.Set(Down(p_xKeys, p_xMap.X), p_fDeltaTime);
			Buttons.Y.Set(Down(p_xKeys, p_xMap.Y), p_fDeltaTime);
			Buttons.Start.Set(Down(p_xKeys, p_xMap.Start), p_fDeltaTime);
			Buttons.Back.Set(Down(p_xKeys, p_xMap.Back), p_fDeltaTime);
			Buttons.LeftShoulder.Set(Down(p_xKeys, p_xMap.LeftShoulder), p_fDeltaTime);
			Buttons.RightShoulder.Set(Down(p_xKeys, p_xMap.RightShoulder), p_fDeltaTime);
			Buttons.LeftStickClick.Set(Down(p_xKeys, p_xMap.LeftStickClick), p_fDeltaTime);
			Buttons.RightStickClick.Set(Down(p_xKeys, p_xMap.RightStickClick), p_fDeltaTime);
			Buttons.DpadUp.Set(Down(p_xKeys, p_xMap.DpadUp), p_fDeltaTime);
			Buttons.DpadDown.Set(Down(p_xKeys, p_xMap.DpadDown), p_fDeltaTime);
			Buttons.DpadLeft.Set(Down(p_xKeys, p_xMap.DpadLeft), p_fDeltaTime);
			Buttons.DpadRight.Set(Down(p_xKeys, p_xMap.DpadRight), p_fDeltaTime);
			Triggers.LeftTrigger = Down(p_xKeys, p_xMap.LeftTrigger) ? 1f : 0f;
			Triggers.RightTrigger = Down(p_xKeys, p_xMap.RightTrigger) ? 1f : 0f;
			ThumbSticks.LeftStick = Stick(p_xKeys, p_xMap.LeftStickLeft, p_xMap.LeftStickRight, p_xMap.LeftStickBackward, p_xMap.LeftStickForward);
			ThumbSticks.RightStick = Stick(p_xKeys, p_xMap.RightStickLeft, p_xMap.RightStickRight, p_xMap.RightStickBackward, p_xMap.RightStickForward);
		}

		private static bool Down(KeyboardState p_xKeys, KeyboardMouseControlMap p_eKey)
		{
			return (Keys)p_eKey != Keys.None && p_xKeys.IsKeyDown((Keys)p_eKey);
		}

		private static Vector2 Stick(KeyboardState p_xKeys, KeyboardMouseControlMap p_eLeft, KeyboardMouseControlMap p_eRight, KeyboardMouseControlMap p_eDown, KeyboardMouseControlMap p_eUp)
		{
			return new Vector2((Down(p_xKeys, p_eRight) ? 1f : 0f) - (Down(p_xKeys, p_eLeft) ? 1f : 0f), (Down(p_xKeys, p_eUp) ? 1f : 0f) - (Down(p_xKeys, p_eDown) ? 1f : 0f));
		}
	}
}
