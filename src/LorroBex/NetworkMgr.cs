/*
 * Runs one XNA network session through a lazily created singleton that steps a small state
 * machine: sign-in, idle, session creation, session search and an in-session loop that pumps the
 * session each frame. Update drives the transitions and does nothing while bPlayNetwork is false;
 * setting m_xNetState to CreateSession or SearchSession starts work, and both of those paths fall
 * back to SignedIn. Session events keep the host reference and the list of local players up to
 * date, and two lookup helpers match those players to the session's local gamers by gamertag and
 * controller index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace LorroBex
{
    class NetworkMgr
    {
        private NetworkMgr()
        {

        }

        /// <summary>
        /// Only SignIn moves on its own, to SignedIn. CreateSession ends in InSession or SignedIn,
        /// and SearchSession always ends in SignedIn.
        /// </summary>
        public enum NetState
        {
            SignIn,
            SignedIn,
            CreateSession,
            InSession,
            SearchSession,
        };
        
        //Player(input) index for selecting controller.
        public int iControllerId;
        //Maximum amount of Local players to be hosted.(Local just on the machine)
        //Check NetworkSession.Create() https://msdn.microsoft.com/en-HK/bb198777.aspx
        public int iMaxLocalPlayers = 4;
        //Maximum players in the host game
        public int iMaxPlayers = 4;
        public int iPrivateSlots;
        //Determines if host migration is allowed or not
        public bool bHostMigration = true;
        //Detemines if joining in progress is allowed or not
        public bool bJoinInProgress;
        //Amount of players in the session.
        public int iGamersInSession;

        public NetState m_xNetState;
        /// <summary>
        /// Both hosting and searching default to SystemLink, here and again in Init.
        /// </summary>
        public NetworkSessionType xHostType = NetworkSessionType.SystemLink;
        public NetworkSessionType xSearchType = NetworkSessionType.SystemLink;
        private static NetworkMgr instance;
        /// <summary>
        /// Gate for Update: while false nothing is pumped, not even the gamer services dispatcher.
        /// </summary>
        public bool bPlayNetwork;
        //Tracks Local players.
        public List<LocalNetPlayer> axLocalNetPlayers;
        //Main reference to the host, only one host can be present in the session.
        public NetworkGamer xHost;
        public NetworkSession m_xNetSession;

        private static void Init()
        {
            instance.iControllerId = 0;
            instance.axLocalNetPlayers = new List<LocalNetPlayer>();
            instance.iGamersInSession = 0;
            instance.iMaxLocalPlayers = 4;
            instance.iMaxPlayers = 4;
            instance.iPrivateSlots = 0;
            instance.bHostMigration = true;
            instance.bJoinInProgress = false;
            instance.xHostType = NetworkSessionType.SystemLink;
            instance.xSearchType = NetworkSessionType.SystemLink;
            instance.m_xNetState = NetState.SignIn;
            instance.bPlayNetwork = false;
        }

        /// <summary>
        /// Lazy singleton: the first call builds the instance and applies Init, and later calls
        /// return the same object.
        /// </summary>
        public static NetworkMgr GetInstance()
        {
            if(instance == null)
            {
                instance = new NetworkMgr();
                Init();
            }
            
            return instance;
        }

        public void Update(Xen.UpdateState p_xState)
        {
            if(instance.bPlayNetwork == false)
                return;

            //Handles the network interface (Signing in P2 invitations etc.)
            GamerServicesDispatcher.Update();

            switch(instance.m_xNetState)
            {
                case (NetState.SignIn):
                    {
                        // Shows the one-pane sign-in Guide only when it is not already open and
                        // nobody is signed in; otherwise the state moves to SignedIn, which also
                        // happens while the Guide is visible.
                        if (!Guide.IsVisible
                        && Gamer.SignedInGamers.Count < 1)
                        {
                            Guide.ShowSignIn(1, false);
                        }
                        else
                        {
                            instance.m_xNetState = NetState.SignedIn;
                        }
                        break;
                    }
                case(NetState.CreateSession):
                    {
                        try
                        {
                            instance.m_xNetSession =
                            NetworkSession.Create(instance.xHostType, instance.iMaxLocalPlayers, instance.iMaxPlayers);

                            instance.m_xNetSession.AllowHostMigration = instance.bHostMigration;
                            instance.m_xNetSession.AllowJoinInProgress = instance.bJoinInProgress;

                            // Hooked once per created session, before that session is first
                            // updated, since its events are raised from NetworkSession.Update.
                            instance.HookSessionEvents();

                            instance.m_xNetState = NetState.InSession;
                        }
                        catch (Exception e)
                        {
                            Log.ShowText("Error occured, check console.", 2.0f);
                            Console.WriteLine(e.Message);
                            instance.m_xNetState = NetState.SignedIn;
                        }

                        // Drops into the idle case, so a new session is first pumped by next
                        // frame's InSession branch; after a failure the state is already SignedIn
                        // and creation is not retried.
                        goto case NetState.SignedIn;
                    }
                case(NetState.InSession):
                    {
                        instance.m_xNetSession.Update();
                        break;
                    }
                case(NetState.SearchSession):
                    {
                        try
                        {
                            // Looks for sessions of xSearchType with room for iMaxLocalPlayers
                            // local gamers, with no property filter.
                            AvailableNetworkSessionCollection axSessions = NetworkSession.Find(instance.xSearchType, instance.iMaxLocalPlayers, null);
                            // Either outcome hands the result to FindNetState and returns to
                            // SignedIn, so each request runs one search.
                            if(axSessions.Count == 0)
                            {
                                FindNetState.NoGamesFound();
                                instance.m_xNetState = NetState.SignedIn;
                                goto case NetState.SignedIn;
                            }
                            else
                            {
                                FindNetState.GamesFound(axSessions);
                                instance.m_xNetState = NetState.SignedIn;
                            }
                        }
                        catch (Exception e)
                        {
                            Log.ShowText("Error occured, check console.", 2.0f);
                            Console.WriteLine(e.Message);
                            instance.m_xNetState = NetState.SignedIn;
                        }

                        goto case NetState.SignedIn;
                    }
                case (NetState.SignedIn):
                    {
                        break;
                    }                
            }
        }

        public void HookSessionEvents()
        {
            instance.m_xNetSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(GamerJoinedEventHandler);
            instance.m_xNetSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(GamerLeftEventHandler);
            instance.m_xNetSession.HostChanged += new EventHandler<HostChangedEventArgs>(HostChangedEventHandler);
        }

        /// <summary>
        /// Records the host, notifies the create-net screen and registers only local gamers. The
        /// PlayerIndex comes from the session's gamer count at join time: the first gamer, at count
        /// 1, gets PlayerIndex.One and the second gets Two. Every entry uses the current
        /// iControllerId, which Init sets to 0, and iGamersInSession grows only for local gamers.
        /// </summary>
        public void GamerJoinedEventHandler(Object p_xSender, Microsoft.Xna.Framework.Net.GamerJoinedEventArgs p_xArg)
        {
            if (p_xArg.Gamer.IsHost == true)
            {
                xHost = p_xArg.Gamer;
            }

            //Notifys which players have joined.
            CreateNetState.PlayerJoined(p_xSender, p_xArg);

            if (p_xArg.Gamer.IsLocal == true)
            {
                instance.axLocalNetPlayers.Add(new LocalNetPlayer(instance.iControllerId, (PlayerIndex)(p_xArg.Gamer.Session.AllGamers.Count - 1), p_xArg.Gamer));
                instance.iGamersInSession++;
            }
        }

        /// <summary>
        /// Any departure, local or remote, sends the game back to the create-net screen: the
        /// restart state is created, the main menu released and CreateNetState rebuilt. Matching
        /// local players are then destroyed and dropped.
        /// </summary>
        public void GamerLeftEventHandler(Object p_xSender, Microsoft.Xna.Framework.Net.GamerLeftEventArgs p_xArg)
        {
            State.GetInstance().xRestartState.Create();
            State.GetInstance().xMainMenuState.Release(false);
            State.GetInstance().xGameState = State.GameState.CreateNet;
            State.GetInstance().xCreateNetState.Create();

            // Walks backwards so removing an entry does not shift entries still to be checked;
            // every entry with the leaving gamertag is removed.
            for (int i = NetworkMgr.GetInstance().axLocalNetPlayers.Count - 1; i >= 0; i--)
            {
                if (NetworkMgr.GetInstance().axLocalNetPlayers[i].GetGamertag() == p_xArg.Gamer.Gamertag)
                {
                    NetworkMgr.GetInstance().axLocalNetPlayers[i].Destroy();                    
                    NetworkMgr.GetInstance().axLocalNetPlayers.Remove(NetworkMgr.GetInstance().axLocalNetPlayers[i]);
                }                
            }
            if (p_xArg.Gamer.IsLocal == true)
                NetworkMgr.GetInstance().iGamersInSession--;
        }

        public void HostChangedEventHandler(Object p_xSender, Microsoft.Xna.Framework.Net.HostChangedEventArgs p_xArg)
        {
            // Keeps xHost current after host migration.
            this.xHost = p_xArg.NewHost;

            Boolean bIsHost = ((Microsoft.Xna.Framework.Net.NetworkSession)p_xSender).IsHost;
        }

        /// <summary>
        /// A tracked player counts only if its gamertag is also among the session's LocalGamers and
        /// its controller index matches. Returns the first match, or null when none matches or
        /// nothing is tracked. m_xNetSession must be set whenever axLocalNetPlayers is not empty.
        /// </summary>
        public static LocalNetworkGamer GetLNGByControllerId(int p_iInputControllerIdx)
        {
            for(int i = 0; i < NetworkMgr.GetInstance().axLocalNetPlayers.Count; i++)
            {
                for(int z = 0; z < NetworkMgr.GetInstance().m_xNetSession.LocalGamers.Count; z++)
                {
                    if (NetworkMgr.GetInstance().axLocalNetPlayers[i].GetGamertag() == NetworkMgr.GetInstance().m_xNetSession.LocalGamers[z].Gamertag)
                    {
                        if (NetworkMgr.GetInstance().axLocalNetPlayers[i].GetControllerIdx() == p_iInputControllerIdx)
                        {
                            return NetworkMgr.GetInstance().m_xNetSession.LocalGamers[z];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same matching as GetLNGByControllerId, but returns the tracked LocalNetPlayer instead of
        /// the session gamer.
        /// </summary>
        public static LocalNetPlayer GetNetPlayerByControllerId(int p_iInputControllerIdx)
        {
            for(int i = 0; i < NetworkMgr.GetInstance().axLocalNetPlayers.Count; i++)
            {
                for (int z = 0; z < NetworkMgr.GetInstance().m_xNetSession.LocalGamers.Count; z++)
                {
                    if (NetworkMgr.GetInstance().axLocalNetPlayers[i].GetGamertag() == NetworkMgr.GetInstance().m_xNetSession.LocalGamers[z].Gamertag)
                    {
                        if (NetworkMgr.GetInstance().axLocalNetPlayers[i].GetControllerIdx() == p_iInputControllerIdx)
                        {
                            return NetworkMgr.GetInstance().axLocalNetPlayers[i];
                        }
                    }
                }
            }
            return null;
        }
    }
}
