/*
 * Counts elapsed seconds for a parent entity and, once more time has passed than the set duration,
 * calls a callback and asks the parent to destroy the component. Each Update adds the frame's
 * delta while the tick is at or below the duration. The callback therefore fires on the Update
 * after the limit is crossed, not on the frame that crosses it.
 */
namespace LorroBex
{
    #region Using Directives


    using Xen;
    using Xen.Ex;
    using Xen.Ex.Geometry;
    using Xen.Ex.Graphics;
    using Xen.Ex.Graphics2D;
    using Xen.Graphics;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;


    #endregion

    class TimerComponent : Component
    {

        private float m_fDuration;
        private float m_fTick;
        private bool m_bIsDone;
        public delegate void CallbackFunc();
        private CallbackFunc m_xCallbackFunc;


        public TimerComponent(Entity p_xParent, CallbackFunc p_xCallbackFunc, float p_fDuration)
            : base()
        {
            this.m_xType = ComponentType.Timer;
            this.m_xParent = p_xParent;
            this.m_xCallbackFunc = p_xCallbackFunc;

            this.m_fDuration = p_fDuration;
            this.m_fTick = 0.0f;
            this.m_bIsDone = false;
        }

        public override void Update(Entity xEntity, UpdateState p_xState)
        {
            // The test is strictly greater: with a duration of 0, the first Update only adds the
            // delta and the second one fires.
            if (this.m_fTick > m_fDuration)
            {
                this.m_bIsDone = true;
                this.m_xCallbackFunc();
                this.m_xParent.DestroyComponent(this);
            }
            else
            {
                this.m_fTick += p_xState.DeltaTimeSeconds;
            }
            base.Update(xEntity, p_xState);
        }

        public float TimerTick
        {
            get { return m_fTick; }
        }

        public float TimerDuration
        {
            get { return m_fDuration; }
        }

        public bool IsDone
        {
            get { return m_bIsDone; }
        }
    }
}
