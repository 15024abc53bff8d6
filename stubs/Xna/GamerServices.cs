// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices, which MonoGame lacks: the Xbox
// sign-in and marketplace service, written from this game's calls only. Plain: nothing is shown.
// Guide.IsTrialMode answers true (unpaid) unless a test's own code sets it; the marketplace never
// changes it. ShowSignIn signs in local profiles ("Player1".."Player4", one per pad index), none
// when only online profiles are asked for.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Microsoft.Xna.Framework.GamerServices
{
	public static class Guide
	{
		static bool s_bTrialMode = true;

		// True (unpaid) by default. Only a test sets it; the game only reads it.
		public static bool IsTrialMode
		{
			get { return s_bTrialMode; }
			set { s_bTrialMode = value; }
		}

		// No guide overlay is ever shown.
		public static bool IsVisible
		{
			get { return false; }
		}

		// No marketplace here: the game stays a trial.
		public static void ShowMarketplace(PlayerIndex player)
		{
		}

		// Signs in local profiles for the first paneCount pads; only online profiles: there are none.
		public static void ShowSignIn(int paneCount, bool onlineOnly)
		{
			if (paneCount != 1 && paneCount != 2 && paneCount != 4)
			{
				throw new ArgumentOutOfRangeException("paneCount");
			}
			if (onlineOnly)
			{
				return;
			}
			for (int i = 0; i < paneCount; i++)
			{
				Gamer.SignIn((PlayerIndex)i);
			}
		}
	}

	public enum GamerPresenceMode
	{
		None,
		AtMenu,
		Paused,
	}

	public class GamerPresence
	{
		public GamerPresenceMode PresenceMode { get; set; }
	}

	public class GamerProfile
	{
		public RegionInfo Region { get; internal set; }
	}

	public abstract class Gamer
	{
		static readonly List<SignedInGamer> s_axSignedIn = new List<SignedInGamer>();
		static readonly SignedInGamerCollection s_xSignedInGamers = new SignedInGamerCollection(s_axSignedIn);

		protected Gamer(string gamertag)
		{
			Gamertag = gamertag;
		}

		public string Gamertag { get; private set; }

		// Local profiles signed in on this machine, in pad order.
		public static SignedInGamerCollection SignedInGamers
		{
			get { return s_xSignedInGamers; }
		}

		public GamerProfile GetProfile()
		{
			GamerProfile xProfile = new GamerProfile();
			xProfile.Region = RegionInfo.CurrentRegion;
			return xProfile;
		}

		public override string ToString()
		{
			return Gamertag;
		}

		internal static void SignIn(PlayerIndex index)
		{
			if (s_xSignedInGamers[index] != null)
			{
				return;
			}
			int iAt = 0;
			while (iAt < s_axSignedIn.Count && s_axSignedIn[iAt].PlayerIndex < index)
			{
				iAt++;
			}
			s_axSignedIn.Insert(iAt, new SignedInGamer(index));
		}
	}

	public class SignedInGamer : Gamer
	{
		internal SignedInGamer(PlayerIndex index)
			: base("Player" + ((int)index + 1))
		{
			PlayerIndex = index;
			Presence = new GamerPresence();
		}

		public PlayerIndex PlayerIndex { get; private set; }

		public GamerPresence Presence { get; private set; }
	}

	// Read-only, live view of a list of gamers.
	public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
	{
		internal GamerCollection(IList<T> list)
			: base(list)
		{
		}
	}

	public class SignedInGamerCollection : GamerCollection<SignedInGamer>
	{
		internal SignedInGamerCollection(IList<SignedInGamer> list)
			: base(list)
		{
		}

		// The gamer signed in on that pad, or null.
		public SignedInGamer this[PlayerIndex index]
		{
			get
			{
				foreach (SignedInGamer xGamer in this)
				{
					if (xGamer.PlayerIndex == index)
					{
						return xGamer;
					}
				}
				return null;
			}
		}
	}

	public static class GamerServicesDispatcher
	{
		public static IntPtr WindowHandle { get; set; }

		// Nothing is pending in the stand-in.
		public static void Update()
		{
		}
	}

	// The game component that pumps the service each frame.
	public class GamerServicesComponent : GameComponent
	{
		public GamerServicesComponent(Game game)
			: base(game)
		{
		}

		public override void Update(GameTime gameTime)
		{
			GamerServicesDispatcher.Update();
			base.Update(gameTime);
		}
	}
}
