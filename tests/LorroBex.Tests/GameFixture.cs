using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LorroBex.Tests
{
	/// <summary>
	/// The real cGame, created as Program creates it, on a thread of its own (its GL context lives there).
	/// Tests hand their bodies to that thread and step frames with MonoGame's RunOneFrame; SDL's events
	/// are pumped before each frame, as the game's own run loop does, so keys and pads reach the game.
	/// </summary>
	public partial class GameFixture : IDisposable
	{
		private readonly BlockingCollection<Action> m_axWork = new BlockingCollection<Action>();
		private readonly Thread m_xThread;
		private MethodInfo m_xPumpEvents;
		private object m_xPlatform;

		public cGame Game { get; private set; }

		public GameFixture()
		{
			// One thread runs the queued work in order; the game and its GL context are created
			// and used only there.
			m_xThread = new Thread(() =>
			{
				foreach (Action xWork in m_axWork.GetConsumingEnumerable())
					xWork();
			});
			// A background thread, so the test process can end even while the loop still waits for
			// work.
			m_xThread.IsBackground = true;
			m_xThread.Start();
			Run(() =>
			{
				Game = new cGame();
				m_xPlatform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
				m_xPumpEvents = m_xPlatform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
				Step(1);
			});
		}

		/// <summary>Runs p_xBody on the game's thread and waits for it.</summary>
		public void Run(Action p_xBody)
		{
			// Must not be called from a body already on the game's thread: the inner work would
			// queue behind the outer and never run.
			ExceptionDispatchInfo xError = null;
			using (ManualResetEventSlim xDone = new ManualResetEventSlim())
			{
				m_axWork.Add(() =>
				{
					// The exception is kept and rethrown on the test's thread with its original
					// stack; xDone is set either way, so the caller never waits forever.
					try { p_xBody(); }
					catch (Exception e) { xError = ExceptionDispatchInfo.Capture(e); }
					xDone.Set();
				});
				xDone.Wait();
			}
			xError?.Throw();
		}

		public void Step(int p_iFrames)
		{
			for (int i = 0; i < p_iFrames; i++)
			{
				// Events are pumped first, so keys and pad changes pushed before Step reach this
				// frame.
				m_xPumpEvents.Invoke(m_xPlatform, null);
				Game.RunOneFrame();
			}
		}

		/// <summary>Steps frames until p_xCondition holds; fails after p_iMaxFrames.</summary>
		public void StepUntil(Func<bool> p_xCondition, int p_iMaxFrames)
		{
			for (int i = 0; i < p_iMaxFrames; i++)
			{
				// Checked before each frame, so a condition already true costs no frame.
				if (p_xCondition())
					return;
				Step(1);
			}
			Assert.True(p_xCondition(), "condition not reached in " + p_iMaxFrames + " frames");
		}

		/// <summary>Presses and releases a key through SDL's event queue, as a player's keyboard does.</summary>
		public void Press(Keys p_eKey)
		{
			PushKey(0x300, p_eKey);
			Step(2);
			PushKey(0x301, p_eKey);
			Step(2);
		}

		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_PushEvent(byte[] p_abEvent);

		private static void PushKey(int p_iType, Keys p_eKey)
		{
			// SDL_KeyboardEvent: type, timestamp, windowID, state, repeat, padding, then keysym (scancode, sym)
			byte[] abEvent = new byte[56];
			BitConverter.GetBytes(p_iType).CopyTo(abEvent, 0);
			// Type, timestamp and windowID take 12 bytes, so state is at 12 (1 pressed). State,
			// repeat and padding take 4 more, so keysym starts at 16 and its sym sits at 20. 56
			// bytes is the size of SDL_Event.
			abEvent[12] = (byte)(p_iType == 0x300 ? 1 : 0);
			BitConverter.GetBytes(KeyCode(p_eKey)).CopyTo(abEvent, 20);
			SDL_PushEvent(abEvent);
		}

		private static int KeyCode(Keys p_eKey)
		{
			// SDL keycodes for letters are lowercase ASCII: Keys.G gives 'a' + 6.
			if (p_eKey >= Keys.A && p_eKey <= Keys.Z)
				return 'a' + (p_eKey - Keys.A);
			switch (p_eKey)
			{
				case Keys.Enter: return 13;
				case Keys.Escape: return 27;
				case Keys.Up: return 0x40000052;
				case Keys.Down: return 0x40000051;
				case Keys.Left: return 0x40000050;
				case Keys.Right: return 0x4000004F;
				// An unmapped key throws rather than sending nothing.
				default: throw new ArgumentException(p_eKey.ToString());
			}
		}

		public void Dispose()
		{
			// Ends the consuming loop once the queued work is done.
			m_axWork.CompleteAdding();
		}
	}

	/// <summary>
	/// Tests in one xUnit collection share this fixture and do not run in parallel, so one game
	/// serves them all.
	/// </summary>
	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
