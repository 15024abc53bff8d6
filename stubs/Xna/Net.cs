// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net, which MonoGame lacks: System Link sessions,
// written from this game's calls only. Plain and in this process only: no packets leave the
// machine. NetworkSession.Create opens a session for the signed-in local gamers, Find lists the
// open sessions created in this process, Join enters one of them as another view of it. Each
// view raises GamerJoined/GamerLeft/HostChanged from its own Update, as XNA does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
	public enum NetworkSessionType
	{
		Local,
		SystemLink,
	}

	// Search filter for Find; the stand-in's sessions carry no properties, so it filters nothing.
	public class NetworkSessionProperties
	{
	}

	public class QualityOfService
	{
		public TimeSpan AverageRoundtripTime
		{
			get { return TimeSpan.Zero; }
		}
	}

	public class AvailableNetworkSession
	{
		internal readonly SessionCore Core;
		internal readonly int MaxLocalGamers;
		readonly QualityOfService m_xQos = new QualityOfService();

		internal AvailableNetworkSession(SessionCore core, int maxLocalGamers)
		{
			Core = core;
			MaxLocalGamers = maxLocalGamers;
		}

		public string HostGamertag
		{
			get { return Core.HostGamertag; }
		}

		public QualityOfService QualityOfService
		{
			get { return m_xQos; }
		}
	}

	public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
	{
		internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list)
			: base(list)
		{
		}

		public void Dispose()
		{
		}
	}

	public class GamerJoinedEventArgs : EventArgs
	{
		internal GamerJoinedEventArgs(NetworkGamer gamer)
		{
			Gamer = gamer;
		}

		public NetworkGamer Gamer { get; private set; }
	}

	public class GamerLeftEventArgs : EventArgs
	{
		internal GamerLeftEventArgs(NetworkGamer gamer)
		{
			Gamer = gamer;
		}

		public NetworkGamer Gamer { get; private set; }
	}

	public class HostChangedEventArgs : EventArgs
	{
		internal HostChangedEventArgs(NetworkGamer oldHost, NetworkGamer newHost)
		{
			OldHost = oldHost;
			NewHost = newHost;
		}

		public NetworkGamer OldHost { get; private set; }

		public NetworkGamer NewHost { get; private set; }
	}

	// One gamer as one session view sees it. The same player seen from another view is another
	// NetworkGamer object sharing the same SessionMember (so IsReady is shared).
	public class NetworkGamer : Gamer
	{
		internal readonly SessionMember m_xMember;
		readonly NetworkSession m_xSession;

		internal NetworkGamer(SessionMember member, NetworkSession session)
			: base(member.Gamertag)
		{
			m_xMember = member;
			m_xSession = session;
		}

		public NetworkSession Session
		{
			get { return m_xSession; }
		}

		public bool IsLocal
		{
			get { return m_xMember.Owner == m_xSession; }
		}

		public bool IsHost
		{
			get { return m_xSession.Core.Host == m_xMember; }
		}

		public bool IsReady
		{
			get { return m_xMember.IsReady; }
			set { m_xMember.IsReady = value; }
		}

		public TimeSpan RoundtripTime
		{
			get { return TimeSpan.Zero; }
		}
	}

	public class LocalNetworkGamer : NetworkGamer
	{
		internal LocalNetworkGamer(SessionMember member, NetworkSession session)
			: base(member, session)
		{
		}
	}

	// A player in a session, and the view (machine) it plays on.
	internal class SessionMember
	{
		public readonly string Gamertag;
		public readonly NetworkSession Owner;
		public bool IsReady;

		public SessionMember(string gamertag, NetworkSession owner)
		{
			Gamertag = gamertag;
			Owner = owner;
		}
	}

	// The session itself, shared by its views (the host's and each joiner's NetworkSession).
	internal class SessionCore
	{
		public static readonly List<SessionCore> s_axOpen = new List<SessionCore>();

		public readonly NetworkSessionType Type;
		public readonly int MaxGamers;
		public readonly List<NetworkSession> Views = new List<NetworkSession>();
		public readonly List<SessionMember> Members = new List<SessionMember>();
		public SessionMember Host;
		public bool AllowHostMigration;
		public bool AllowJoinInProgress;

		public SessionCore(NetworkSessionType type, int maxGamers)
		{
			Type = type;
			MaxGamers = maxGamers;
		}

		public string HostGamertag
		{
			get { return Host != null ? Host.Gamertag : ""; }
		}

		// Adds a view with up to maxLocalGamers of the signed-in gamers; every view hears of it.
		public void Enter(NetworkSession view, int maxLocalGamers)
		{
			if (Gamer.SignedInGamers.Count < 1)
			{
				throw new InvalidOperationException("No gamer is signed in.");
			}
			if (Members.Count >= MaxGamers)
			{
				throw new InvalidOperationException("The session is full.");
			}
			foreach (SessionMember xOld in Members)
			{
				view.AddGamer(xOld);
			}
			Views.Add(view);
			for (int i = 0; i < Gamer.SignedInGamers.Count && i < maxLocalGamers && Members.Count < MaxGamers; i++)
			{
				SessionMember xNew = new SessionMember(Gamer.SignedInGamers[i].Gamertag, view);
				Members.Add(xNew);
				if (Host == null)
				{
					Host = xNew;
				}
				foreach (NetworkSession xView in Views)
				{
					xView.AddGamer(xNew);
				}
			}
		}

		// Removes a view and its gamers; the host moves on when allowed, else the session closes.
		public void Leave(NetworkSession view)
		{
			Views.Remove(view);
			bool bHostLeaves = Host != null && Host.Owner == view;
			Dictionary<NetworkSession, NetworkGamer> axOldHostSeen = new Dictionary<NetworkSession, NetworkGamer>();
			for (int i = Members.Count - 1; i >= 0; i--)
			{
				SessionMember xGone = Members[i];
				if (xGone.Owner != view)
				{
					continue;
				}
				Members.RemoveAt(i);
				foreach (NetworkSession xView in Views)
				{
					NetworkGamer xSeen = xView.RemoveGamer(xGone);
					if (xGone == Host)
					{
						axOldHostSeen[xView] = xSeen;
					}
				}
			}
			if (bHostLeaves)
			{
				Host = null;
				if (AllowHostMigration && Members.Count > 0)
				{
					Host = Members[0];
					foreach (NetworkSession xView in Views)
					{
						NetworkGamer xOldHostSeen;
						axOldHostSeen.TryGetValue(xView, out xOldHostSeen);
						xView.HostMoved(xOldHostSeen, Host);
					}
				}
			}
			if (Host == null || Views.Count == 0)
			{
				s_axOpen.Remove(this);
			}
		}
	}

	public class NetworkSession : IDisposable
	{
		internal readonly SessionCore Core;
		readonly List<NetworkGamer> m_axAll = new List<NetworkGamer>();
		readonly List<LocalNetworkGamer> m_axLocal = new List<LocalNetworkGamer>();
		readonly GamerCollection<NetworkGamer> m_xAllGamers;
		readonly GamerCollection<LocalNetworkGamer> m_xLocalGamers;
		readonly List<EventArgs> m_axPending = new List<EventArgs>();
		bool m_bDisposed;

		public event EventHandler<GamerJoinedEventArgs> GamerJoined;
		public event EventHandler<GamerLeftEventArgs> GamerLeft;
		public event EventHandler<HostChangedEventArgs> HostChanged;

		NetworkSession(SessionCore core)
		{
			Core = core;
			m_xAllGamers = new GamerCollection<NetworkGamer>(m_axAll);
			m_xLocalGamers = new GamerCollection<LocalNetworkGamer>(m_axLocal);
		}

		public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
		{
			if (maxLocalGamers < 1 || maxLocalGamers > 4)
			{
				throw new ArgumentOutOfRangeException("maxLocalGamers");
			}
			if (maxGamers < 2 || maxGamers > 31)
			{
				throw new ArgumentOutOfRangeException("maxGamers");
			}
			SessionCore xCore = new SessionCore(sessionType, maxGamers);
			NetworkSession xSession = new NetworkSession(xCore);
			xCore.Enter(xSession, maxLocalGamers);
			SessionCore.s_axOpen.Add(xCore);
			return xSession;
		}

		// The open sessions of that type created in this process that have a free slot.
		public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
		{
			if (maxLocalGamers < 1 || maxLocalGamers > 4)
			{
				throw new ArgumentOutOfRangeException("maxLocalGamers");
			}
			List<AvailableNetworkSession> axFound = new List<AvailableNetworkSession>();
			foreach (SessionCore xCore in SessionCore.s_axOpen)
			{
				if (xCore.Type == sessionType && sessionType != NetworkSessionType.Local && xCore.Members.Count < xCore.MaxGamers)
				{
					axFound.Add(new AvailableNetworkSession(xCore, maxLocalGamers));
				}
			}
			return new AvailableNetworkSessionCollection(axFound);
		}

		public static NetworkSession Join(AvailableNetworkSession availableSession)
		{
			if (availableSession == null)
			{
				throw new ArgumentNullException("availableSession");
			}
			if (!SessionCore.s_axOpen.Contains(availableSession.Core))
			{
				throw new InvalidOperationException("The session is no longer available.");
			}
			NetworkSession xSession = new NetworkSession(availableSession.Core);
			availableSession.Core.Enter(xSession, availableSession.MaxLocalGamers);
			return xSession;
		}

		public GamerCollection<NetworkGamer> AllGamers
		{
			get { return m_xAllGamers; }
		}

		public GamerCollection<LocalNetworkGamer> LocalGamers
		{
			get { return m_xLocalGamers; }
		}

		public bool IsHost
		{
			get { return Core.Host != null && Core.Host.Owner == this; }
		}

		public bool IsEveryoneReady
		{
			get
			{
				if (m_axAll.Count == 0)
				{
					return false;
				}
				foreach (NetworkGamer xGamer in m_axAll)
				{
					if (!xGamer.IsReady)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool AllowHostMigration
		{
			get { return Core.AllowHostMigration; }
			set { Core.AllowHostMigration = value; }
		}

		public bool AllowJoinInProgress
		{
			get { return Core.AllowJoinInProgress; }
			set { Core.AllowJoinInProgress = value; }
		}

		public bool IsDisposed
		{
			get { return m_bDisposed; }
		}

		// Raises the events that happened since the last Update.
		public void Update()
		{
			if (m_bDisposed)
			{
				throw new ObjectDisposedException("NetworkSession");
			}
			List<EventArgs> axEvents = new List<EventArgs>(m_axPending);
			m_axPending.Clear();
			foreach (EventArgs xEvent in axEvents)
			{
				if (xEvent is GamerJoinedEventArgs && GamerJoined != null)
				{
					GamerJoined(this, (GamerJoinedEventArgs)xEvent);
				}
				else if (xEvent is GamerLeftEventArgs && GamerLeft != null)
				{
					GamerLeft(this, (GamerLeftEventArgs)xEvent);
				}
				else if (xEvent is HostChangedEventArgs && HostChanged != null)
				{
					HostChanged(this, (HostChangedEventArgs)xEvent);
				}
			}
		}

		public void Dispose()
		{
			if (m_bDisposed)
			{
				return;
			}
			m_bDisposed = true;
			m_axPending.Clear();
			Core.Leave(this);
		}

		internal void AddGamer(SessionMember member)
		{
			NetworkGamer xGamer;
			if (member.Owner == this)
			{
				LocalNetworkGamer xLocal = new LocalNetworkGamer(member, this);
				m_axLocal.Add(xLocal);
				xGamer = xLocal;
			}
			else
			{
				xGamer = new NetworkGamer(member, this);
			}
			m_axAll.Add(xGamer);
			m_axPending.Add(new GamerJoinedEventArgs(xGamer));
		}

		internal NetworkGamer RemoveGamer(SessionMember member)
		{
			NetworkGamer xGamer = Seen(member);
			if (xGamer != null)
			{
				m_axAll.Remove(xGamer);
				m_axPending.Add(new GamerLeftEventArgs(xGamer));
			}
			return xGamer;
		}

		internal void HostMoved(NetworkGamer oldHostSeen, SessionMember newHost)
		{
			m_axPending.Add(new HostChangedEventArgs(oldHostSeen, Seen(newHost)));
		}

		NetworkGamer Seen(SessionMember member)
		{
			foreach (NetworkGamer xGamer in m_axAll)
			{
				if (xGamer.m_xMember == member)
				{
					return xGamer;
				}
			}
			return null;
		}
	}
}
