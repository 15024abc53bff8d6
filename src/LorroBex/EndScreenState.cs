/*
 * Runs the end-of-match screen. Create turns off the AI on the four entries of
 * cGame.m_axPlayerList and builds the shared Winner. Update hides each of those players' GUI
 * before the base update. Release frees the Winner and, when asked to, switches to the restart
 * state and creates it.
 */
using Microsoft.Xna.Framework.Input;

namespace LorroBex
{
    public class EndScreenState : State
    {
        //vars
        public static Winner s_xWinner;
        public EndScreenState()
        {
            
        }

        public override void Create()
        {
            base.Create();
            for (int i = 0; i < 4; i++)
            {
                ((AIComponent)cGame.m_axPlayerList[i].GetComponent(ComponentType.AIComponent)).bEnabled = false;
            }
            // Kept static so the Winner can be reached without a reference to this state; Release
            // nulls it again.
            s_xWinner = new Winner();
         }

        public override void Release( bool p_bCreateNextState )
        {
            // Passes false so the base class does not start a next state itself; the restart
            // transition below is done here instead.
            base.Release(false);

            if (s_xWinner != null)
            {
                s_xWinner.Release();
                s_xWinner = null;
            }

            if( p_bCreateNextState )
            {
                // The game state is switched first, then the restart state object it exposes is
                // created.
                State.SetState(GameState.Restart, false);
                State.GetInstance().xRestartState.Create();

            }
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            for (int i = 0; i < 4; i++)
            {
                ((PlayerGuiComponent)cGame.m_axPlayerList[i].GetComponent(ComponentType.PlayerGui)).Enabled = false;
            }
            base.Update(p_xState);
        }
    }
}
