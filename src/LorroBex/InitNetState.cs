/*
 * Network menu that offers Create and Find buttons. Choosing one records the choice in a flag on
 * the shared InitNetState instance and destroys the state, and Release(true) then routes to the
 * create-session or find-session screen. B or Back on any of the four controllers calls
 * Release(true) with neither flag set, which routes to the Restart state. Update uses the button
 * manager directly, so Create must run before Update.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace LorroBex
{
    public class InitNetState : State
    {
        public bool bCreate;
        public bool bFind;

        private BtnMgr xBtnMgr;

        public InitNetState()
            : base()
        {

        }

        #region DERIEVED METHODS

        public override void Create()
        {
            base.Create();

            // Both flags are cleared through the shared instance on every entry, so a choice from
            // an earlier visit cannot steer the next Release.
            State.GetInstance().xInitNetState.bCreate = false;
            State.GetInstance().xInitNetState.bFind = false;

            xBtnMgr = new BtnMgr();
            cButton2D xButton1 = new cButton2D("Create", CreateNet);
            cButton2D xButton2 = new cButton2D("Find", FindNet);
            // Create sits at 30% and Find at 60% of the window width, both at half height.
            xButton1.SetPosition(Convert.ToInt32(cGame.s_WindowWidth * 0.3f),Convert.ToInt32(cGame.s_WindowHeight * 0.5f) );
            xButton2.SetPosition(new Vector2(cGame.s_WindowWidth * 0.600f, cGame.s_WindowHeight * 0.5f));
            xBtnMgr.Add(xButton1);
            xBtnMgr.Add(xButton2);
        }

        public override void Release(bool p_bCreateNextState)
        {
            base.Release(false);

            if (xBtnMgr != null)
            {
                xBtnMgr.Release();
                xBtnMgr = null;
            }

            // Only Release(true) picks a next state. With false, the buttons are freed and the
            // current state is left as is.
            if (p_bCreateNextState)
            {
                // Create takes precedence if both flags are set.
                if (this.bCreate)
                {
                    NetworkMgr.GetInstance().m_xNetState = NetworkMgr.NetState.CreateSession;
                    State.SetState(State.GameState.CreateNet, false);
                    State.GetInstance().xCreateNetState.Create();
                }
                else if (this.bFind)
                {
                    NetworkMgr.GetInstance().m_xNetState = NetworkMgr.NetState.SearchSession;
                    State.SetState(State.GameState.FindNet, false);
                    State.GetInstance().xFindNetState.Create();
                }
                else
                {
                    State.SetState(State.GameState.Restart, false);
                    State.GetInstance().xRestartState.Create();
                }
            }
        }

        //VIRTUAL
        public override void Update(Xen.UpdateState p_xState)
        {
            this.xBtnMgr.Update(p_xState);
            base.Update(p_xState);
        }

        public override void HandleInput(Xen.UpdateState p_xState)
        {
            base.HandleInput(p_xState);

            for (int iPlayer = 0; iPlayer < 4; ++iPlayer)
            {
                if (p_xState.PlayerInput[iPlayer].InputState.Buttons.B.OnReleased)
                {
                    this.Release(true);
                    break;
                }
                else if (p_xState.PlayerInput[iPlayer].InputState.Buttons.Back.OnReleased)
                {
                    this.Release(true);
                    break;
                }
            }
        }

        #endregion

        #region CALLBACKS

        /// <summary>
        /// Button callbacks receive the index of the controller that pressed the button. The flag
        /// is set before State.Destroy, and Release reads it to choose the next screen.
        /// </summary>
        public static void CreateNet(int p_iPlayer)
        {
            State.GetInstance().xInitNetState.bCreate = true;
            State.Destroy(State.GetInstance().xInitNetState, true);
            // The controller that chose Create is stored on NetworkMgr; FindNet does not record
            // it.
            NetworkMgr.GetInstance().iControllerId = p_iPlayer;
        }

        public static void FindNet(int p_iPlayer)
        {
            State.GetInstance().xInitNetState.bFind = true;
            State.Destroy(State.GetInstance().xInitNetState, true);
        }

        #endregion
    }
}
