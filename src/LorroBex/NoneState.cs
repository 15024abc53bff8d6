/*
 * Placeholder state for GameState.None. Every override is empty, so while it is current, Update
 * runs neither the camera update, input polling nor queued state release.
 */
using Xen;
using Microsoft.Xna.Framework;
using Xen.Graphics;

namespace LorroBex
{
    public class NoneState : State
    {
        public NoneState()
            : base()
        {
        }

        public override void Create()
        {
         
        }

        public override void Release(bool p_bReleasePrevious)
        {
           
        }

        public override void Update(Xen.UpdateState p_xState)
        {
     
        }

        public override void HandleInput(Xen.UpdateState p_xState)
        {
          
        }
    }
}
