/*
 * Game state for sudden death: Create builds the shared SuddenDeath object, and Release tears it
 * down and can hand over to the end screen.
 */
using Xen;
using Xen.Camera;
using Xen.Ex.Graphics;
using Xen.Ex.Graphics2D;
using Xen.Input;
using Xen.Ex.Graphics.Content;

namespace LorroBex
{
    public class SuddenDeathState : State
    {
        static public SuddenDeath s_xSuddenDeath;

        public SuddenDeathState()
            : base()
        {
        }

        public override void Create()
        {
            base.Create();
            s_xSuddenDeath = new SuddenDeath();
        }


        public override void Release(bool p_bCreateNextState)
        {
            // The base is always told not to create a next state, because the hand-over to
            // EndScreen below is done here.
            base.Release(false);

            if (s_xSuddenDeath != null) { s_xSuddenDeath.Release(); s_xSuddenDeath = null; }

            if (p_bCreateNextState)
            {
                SetState(GameState.EndScreen, false);
                GetInstance().xEndScreenState.Create();
            }
        }

        public override void Update(UpdateState p_xState)
        {
            base.Update(p_xState);
        }
    }
}
