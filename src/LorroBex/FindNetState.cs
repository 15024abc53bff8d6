/*
 * Runs the screen for finding and joining network sessions. Its texts, buttons and found sessions
 * live in static fields so the static callbacks NoGamesFound, GamesFound and JoinGame can update
 * the screen; Create must run before any of them, and Release clears them again. Pressing X
 * removes the buttons, shows "Searching..." and sets NetworkMgr's state to SearchSession;
 * GamesFound turns each session into a button labelled with its host gamertag plus a row showing
 * its round-trip time. JoinGame joins the session under the hovered button and switches to
 * CreateNet, or falls back to InitNet on failure.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using Xen;
using Xen.Ex.Graphics2D;
using Xen.Graphics;

namespace LorroBex
{
    public class FindNetState : State
    {
        #region - Members -
        #region - Static -
        public static cText[] m_axTextPlaying;
        public static cText m_xInfo;
        /// <summary>
        /// One four-column text array per listed session; only columns 2 and 3 receive text.
        /// </summary>
        public static List<cText[]> m_xListWithTextArray;
        /// <summary>
        /// Null from Create until GamesFound stores the latest results.
        /// </summary>
        public static AvailableNetworkSessionCollection s_xSessions;
        #endregion
        public static BtnMgr xBtnMgr;
        #endregion
        #region - Methods -
        public FindNetState()
        {
            
        }

        #region Override Methods
        public override void Create()
        {
            base.Create();

            m_xListWithTextArray = new List<cText[]>();
            m_xInfo = new cText();
            s_xSessions = null;

            xBtnMgr = new BtnMgr();

            // Text for when a userprofile acctivates a userprofile.
            m_axTextPlaying = new cText[4];
            for (int i = 0; i < 4; i++)
            {
                m_axTextPlaying[i] = new cText();
                m_axTextPlaying[i].Text = "Press \"A\" to join P" + (i + 1).ToString();
                // Every prompt sits at Y = -20; X comes from GetXForGui given the slot, the slot
                // count 4 and the text's width.
                m_axTextPlaying[i].Position = new Vector2(Globals.GetXForGui(i, 4, (int)m_axTextPlaying[i].Size.X), -20);
            }

        }
        public override void Release(bool p_bCreateNextState)
        {
            base.Release(false);

            if (xBtnMgr != null)
            {
                xBtnMgr.Release();
                xBtnMgr = null;
            }

            #region - Break Cue -
            // Usercard Text.
            if (m_axTextPlaying != null)
            {
                for (int i = m_axTextPlaying.Length - 1; i >= 0; i--)
                {
                    m_axTextPlaying[i].Release();
                    m_axTextPlaying[i] = null;
                }
                m_axTextPlaying = null;
            }

            ReleaseTextArray();

            if (m_xInfo != null)
            {
                m_xInfo.Release();
                m_xInfo = null;
            }
            #endregion
        }
        public override void Update(UpdateState p_xState)
        {
            xBtnMgr.Update(p_xState);
            base.Update(p_xState);
        }
        public override void HandleInput(UpdateState p_xState)
        {
            base.HandleInput(p_xState);

            // Check each player's input.
            for (int i = 0; i < 4; i++)
            {
                // Back and X stop the loop, so only the lowest-numbered player pressing them
                // counts that frame; for each player the else-if chain ranks Back over X, X over
                // A, and A over B.
                if (p_xState.PlayerInput[i].InputState.Buttons.Back.OnReleased )// Back to menu.
                {
                    Back();
                    break;
                }
                // Press X to search for sessions, A to join or B to leave.
                else if (p_xState.PlayerInput[i].InputState.Buttons.X.OnReleased)
                {
                    xBtnMgr.ReleaseAll();

                    FindNetState.m_xInfo.Text = "Searching...";
                    FindNetState.m_xInfo.Position = new Vector2(cGame.s_WindowWidth * 0.5f - FindNetState.m_xInfo.Size.X * 0.5f, cGame.s_WindowHeight * -0.5f);

                    // This only changes NetworkMgr's state; the screen starts no search itself.
                    NetworkMgr.GetInstance().m_xNetState = NetworkMgr.NetState.SearchSession;
                    break;
                }
                else if (p_xState.PlayerInput[i].InputState.Buttons.A.OnReleased)
                {
                    // The text changes width, so its position is recomputed to stay in its slot.
                    m_axTextPlaying[i].Text = "P" + (i + 1).ToString() + " Active";
                    m_axTextPlaying[i].Position = new Vector2(Globals.GetXForGui(i, 4, (int)m_axTextPlaying[i].Size.X), -20);
                }
                else if (p_xState.PlayerInput[i].InputState.Buttons.B.OnReleased)
                {
                    m_axTextPlaying[i].Text = "Press \"A\" to join P" + (i + 1).ToString();
                    m_axTextPlaying[i].Position = new Vector2(Globals.GetXForGui(i, 4, (int)m_axTextPlaying[i].Size.X), -20);
                }
            }
        }
        #endregion

        #region - Callback Methods -
        private void Back()
        {
            // Tears this state down, starts InitNet, drops to SignedIn and disposes any current
            // session.
            State.Destroy(State.GetInstance().xFindNetState, false);
            State.SetState(State.GameState.InitNet, false);
            State.GetInstance().xInitNetState.Create();
            NetworkMgr.GetInstance().m_xNetState = NetworkMgr.NetState.SignedIn;

            if (NetworkMgr.GetInstance().m_xNetSession != null)
            {
                NetworkMgr.GetInstance().m_xNetSession.Dispose();
                NetworkMgr.GetInstance().m_xNetSession = null;
            }
        }
        public static void NoGamesFound()
        {
            m_xInfo.Text = "No games found. Press 'X' to search again.";
            m_xInfo.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xInfo.Size.X * 0.5f, cGame.s_WindowHeight * -0.5f);
        }
        public static void GamesFound(AvailableNetworkSessionCollection p_xSessions)
        {
            ReleaseTextArray();
            m_xInfo.Text = "";
            
            s_xSessions = p_xSessions;

            int iNumSessions = p_xSessions.Count;
            int iNumCols = 4;
            // With a 1280-wide window, iWidth = 320, the first button goes to (310, 240), and each
            // later row moves down by the button height plus 10.
            int iWidth = (int)cGame.s_WindowWidth / iNumCols;
            int iYPos = -250;

            for (int i = 0; i < iNumSessions; i++)
            {
                cButton2D temp = new cButton2D(p_xSessions[i].HostGamertag, JoinGame);
                xBtnMgr.Add(temp);
                temp.SetPosition(iWidth - 10, (-iYPos) - 10);

                cText[] list = new cText[iNumCols];
                for (int j = 0; j < list.Length; j++)
                {
                    list[j] = new cText();
                }

                int iCol = 2;

                list[iCol].Text = "Connection: ";
                // The index is read before the right-hand side, so column 2 is placed with iCol
                // already 3, at X = 3 * iWidth (960 in the example).
                list[iCol++].Position = new Vector2(iWidth * iCol, iYPos);

                // Round-trip time in whole milliseconds; 45.6 ms shows as 46.
                list[iCol].Text = p_xSessions[i].QualityOfService.AverageRoundtripTime.TotalMilliseconds.ToString("0");
                // Index 3, then iCol becomes 4, so X = iWidth * 3 plus the width of the label in
                // column 2, putting the number right after it.
                list[iCol++].Position = new Vector2(iWidth * (iCol-1)+list[iCol-2].Size.X, iYPos);

                m_xListWithTextArray.Add(list);
                iYPos -= (int)temp.GetSize().Y + 10;
            }
        }

        public static void ReleaseTextArray()
        {
            if (m_xListWithTextArray != null)
            {
                for (int i = m_xListWithTextArray.Count - 1; i >= 0; i--)
                {
                    // Each text in each row is released, then the list is emptied so GamesFound
                    // can rebuild its rows from scratch.
                    for (int j = m_xListWithTextArray.ElementAt(i).Length - 1; j >= 0; j--)
                    {
                        m_xListWithTextArray.ElementAt(i).ElementAt(j).Release();
                    }
                }

                m_xListWithTextArray.Clear();
            }
        }

        public static void JoinGame(int p_iPlayer)
        {
            NetworkMgr.GetInstance().iControllerId = p_iPlayer;

            #region - Joins game session -
            bool bSuccess = false;
            for (int i = 0; i < s_xSessions.Count; i++)
            {
                for (int j = 0; j < xBtnMgr.s_axBtns.Count; j++)
                {
                    // A session is joined only when its host gamertag equals the text of the
                    // hovered button.
                    if (j == xBtnMgr.iHoverIdx && s_xSessions[i].HostGamertag == xBtnMgr.s_axBtns[j].Text)
                    {
                        try
                        {
                            // If NetworkSession.Join throws, the handler logs the message,
                            // releases this state, returns to InitNet with SignedIn and exits
                            // before the success branch.
                            NetworkMgr.GetInstance().m_xNetSession = NetworkSession.Join(s_xSessions[i]);
                            NetworkMgr.GetInstance().HookSessionEvents();
                            NetworkMgr.GetInstance().m_xNetState = NetworkMgr.NetState.InSession;
                            CreateNetState.ReleaseTextArray();
                            ReleaseTextArray();

                            // Every gamer already in the session is shown through CreateNetState's
                            // display.
                            for (int k = 0; k < NetworkMgr.GetInstance().m_xNetSession.AllGamers.Count; k++)
                            {
                                CreateNetState.DisplayGamerJoined(NetworkMgr.GetInstance().m_xNetSession.AllGamers[k]);
                            }
                            bSuccess = true;
                        }
                        catch (Exception e)
                        {
                            Log.ShowText("Error occured, check console.", 2);

                            Console.WriteLine(e.Message);
                            State.GetInstance().xFindNetState.Release(false);
                            State.SetState(State.GameState.InitNet, false);
                            State.GetInstance().xInitNetState.Create();
                            NetworkMgr.GetInstance().m_xNetState = NetworkMgr.NetState.SignedIn;
                            return;
                        }
                    }
                }
            }
            #endregion

            if (bSuccess == true)
            {
                State.Destroy(State.GetInstance().xFindNetState, false);
                State.SetState(State.GameState.CreateNet, false);
                State.GetInstance().xCreateNetState.Create();
            }

            // Release sets xBtnMgr to null, so it is checked before clearing the buttons.
            if (xBtnMgr != null)
                xBtnMgr.ReleaseAll();
        }
        #endregion
        #endregion
    }
}
