/*
 * Runs the lobby screen shown after a network session is created. It lists each gamer who joins as
 * a row of text, marks players ready when they press A, and moves on to character customization
 * once the session reports everyone ready. B or Back on any of the first four controllers leaves
 * the lobby, disposes the session and returns to the network menu. The joined-gamer rows live in a
 * static list shared across instances; the PlayerJoined handler fills it and ReleaseTextArray
 * empties it when the state is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace LorroBex
{
    public class CreateNetState : State
    {

        /// <summary>
        /// One six-element text array per joined gamer, in join order. The list length also decides
        /// the vertical row given to the next gamer.
        /// </summary>
        public static List<cText[]> m_xListWithTextArray = new List<cText[]>();

        /// <summary>
        /// Number of controllers polled for input, and the divisor for row height.
        /// </summary>
        public static int iPlayers = 4;
        /// <summary>
        /// Number of text items per row (three labels, three values), and the divisor for column
        /// width.
        /// </summary>
        public static int iProperties = 6;

        public CreateNetState()
            : base()
        {
            
        }

        #region DERIEVED METHODS

        public override void Create()
        {
            base.Create();

            // With no signed-in gamer, the lobby backs out at once. Back sets the net state to
            // SignedIn, so the SignIn assignment must come after it to take effect.
            if (Gamer.SignedInGamers.Count < 1)
            {
                //No gamer signed in so navigate back and require sign in
                Back();
                NetworkMgr.GetInstance().m_xNetState = NetworkMgr.NetState.SignIn;
            }
        }

        public override void Release(bool p_bCreateNextState)
        {
            // p_bCreateNextState is ignored here; the caller chooses the next state. Both this
            // state's rows and FindNetState's rows are cleared.
            base.Release(false);
            ReleaseTextArray();
            FindNetState.ReleaseTextArray();
        }

        public static void ReleaseTextArray()
        {
            if (m_xListWithTextArray != null)
            {
                // Every cText in every row is released before the list is emptied.
                for (int i = m_xListWithTextArray.Count - 1; i >= 0; --i)
                {
                    for (int j = m_xListWithTextArray.ElementAt(i).Length - 1; j >= 0; --j)
                    {
                        m_xListWithTextArray.ElementAt(i).ElementAt(j).Release();
                    }
                }
                m_xListWithTextArray.Clear();
            }
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);
        }

        public override void HandleInput(Xen.UpdateState p_xState)
        {
            base.HandleInput(p_xState);
            // Controller index used to pick the player for character customization. If no A press
            // happens this frame it stays 0, and when several controllers press A in one frame the
            // highest index wins.
            int iPlayer = 0;

            for (int i = 0; i < iPlayers; ++i)
            {
                // The first controller that releases B or Back ends the loop after Back has
                // released this state. Because Back also nulls the session, the ready check below
                // then does nothing.
                if (p_xState.PlayerInput[i].InputState.Buttons.B.OnReleased)
                {
                    Back();
                    break;
                }
                else if (p_xState.PlayerInput[i].InputState.Buttons.Back.OnReleased)
                {
                    Back();
                    break;
                }
                else if (NetworkMgr.GetInstance().m_xNetSession != null)
                {
                    // A only counts once a session exists; it marks the gamer on that controller
                    // as ready.
                    if (p_xState.PlayerInput[i].InputState.Buttons.A.OnReleased)
                    {
                        NetworkMgr.GetLNGByControllerId(i).IsReady = true;
                        iPlayer = i;
                    }
                }
            }
            // This state is released before the switch, and the player index passed to
            // customization comes from the controller stored in iPlayer.
            if (NetworkMgr.GetInstance().m_xNetSession != null && NetworkMgr.GetInstance().m_xNetSession.IsEveryoneReady == true)
            {   //If all players press A go to next state
                this.Release(false);
                State.SetState(State.GameState.CharacterCustomize, false);
                State.GetInstance().xCharacterCustomizeState.Create((int)NetworkMgr.GetNetPlayerByControllerId(iPlayer).GetPlayerIdx(), false);
            }
        }

        #endregion

        /// <summary>
        /// Leaves the lobby in this order: release this state, switch to and create the InitNet
        /// menu, reset the net state to SignedIn, then dispose and clear the session so later
        /// checks see no session.
        /// </summary>
        private void Back()
        {
            this.Release(false);
            State.SetState(State.GameState.InitNet, false);
            State.GetInstance().xInitNetState.Create();
            NetworkMgr.GetInstance().m_xNetState = NetworkMgr.NetState.SignedIn;
            if (NetworkMgr.GetInstance().m_xNetSession != null)
            {
                NetworkMgr.GetInstance().m_xNetSession.Dispose();
                NetworkMgr.GetInstance().m_xNetSession = null;
            }
        }

        /// <summary>
        /// Handler for the session's gamer-joined event; it adds a row for the new gamer.
        /// </summary>
        public static void PlayerJoined(object p_xSender, GamerJoinedEventArgs p_xArg)
        {
            DisplayGamerJoined(p_xArg.Gamer);
        }

        public static void DisplayGamerJoined(NetworkGamer p_xArg)
        {
            cText[] xTextArray = new cText[iProperties];

            for (int j = 0; j < xTextArray.Length; ++j)
            {
                xTextArray[j] = new cText();
            }
            // Layout example for a 1280x720 window: xIncrement is 213, the first gamer gets
            // yDecrement -720/4*1 = -180, and the second gets -360.
            int xIncrement = (int)cGame.s_WindowWidth / CreateNetState.iProperties;

            int iCount = 1;
            iCount += m_xListWithTextArray.Count;
            int yDecrement = -(int)cGame.s_WindowHeight / CreateNetState.iPlayers * iCount;
            int i = 0;
            xTextArray[i].Text = "Tag: ";

            // Each position is assigned through xTextArray[i++], and the index is evaluated before
            // the right side, so inside the expression i already points one past the current item.
            // As a result the labels land at 1, 3 and 5 column widths (213, 639 and 1065 for a
            // 1280-wide window).
            xTextArray[i++].Position = new Vector2(xIncrement, yDecrement);

            xTextArray[i].Text = p_xArg.Gamertag;
            // Each value sits right after its label, offset by the label's Size.X, which is read
            // after the label's Text was set.
            xTextArray[i++].Position = new Vector2(xIncrement + xTextArray[i - 2].Size.X, yDecrement);

            xTextArray[i].Text = "Connection: ";
            xTextArray[i++].Position = new Vector2(xIncrement * (i), yDecrement);

            // Round-trip time, shown in whole milliseconds.
            xTextArray[i].Text = p_xArg.RoundtripTime.TotalMilliseconds.ToString("0");
            xTextArray[i++].Position = new Vector2(xIncrement * (i - 1) + xTextArray[i - 2].Size.X, yDecrement);

            xTextArray[i].Text = "Region: ";

            xTextArray[i++].Position = new Vector2(xIncrement * (i), yDecrement);

            xTextArray[i].Text = p_xArg.GetProfile().Region.EnglishName;
            xTextArray[i++].Position = new Vector2(xIncrement * (i - 1) + xTextArray[i - 2].Size.X, yDecrement);

            m_xListWithTextArray.Add(xTextArray);
        }
    }
}
