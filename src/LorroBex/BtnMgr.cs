/*
 * Drives a gamepad-navigated button menu for four player slots. Each Update polls every slot's
 * controller and moves one shared hover index through the live button list, wrapping at both ends.
 * It then fires the hovered button's use action for the first slot that releases the use binding.
 * OnReleased turns a set of BTNS flags into one released-this-frame test, and keeps per-slot
 * history arrays to detect left-stick edges. Add, DestroyAll and Destroy only record a request,
 * which Update applies after the button loop, so requests made from a button's callback take
 * effect after the loop has finished.
 */
using System.Collections.Generic;
using System;

namespace LorroBex
{
    public class BtnMgr
    {
        /// <summary>
        /// Default bindings: d-pad up or left moves the hover back, d-pad down or right moves it
        /// forward, and Start activates the hovered button.
        /// </summary>
        public BtnMgr()
        {
            m_ePrev = BTNS.UP | BTNS.LEFT;
            m_eNext = BTNS.DOWN | BTNS.RIGHT;
            m_eUse = BTNS.START;

            s_axBtns = new List<cButton2D>();
            s_axBtnsAdd = new List<cButton2D>();
            iHoverIdx = 0;
            bDestroyAll = false;
            bDestroy = false;
            Init();
        }

        /// <summary>
        /// The parameters come in the order next, previous, use, which differs from the field
        /// order; each may combine several BTNS flags with |.
        /// </summary>
        public BtnMgr(BTNS p_eNext,
                BTNS p_ePrev,
                BTNS p_eUse)
        {
            m_ePrev = p_ePrev;
            m_eNext = p_eNext;
            m_eUse = p_eUse;

            s_axBtns = new List<cButton2D>();
            s_axBtnsAdd = new List<cButton2D>();
            iHoverIdx = 0;
            bDestroyAll = false;
            bDestroy = false;
            Init();
        }

        /// <summary>
        /// Allocates the stick history with four slots, one for each player index 0 to 3 that
        /// Update polls; any other index passed to OnReleased is out of range.
        /// </summary>
        private void Init()
        {
            fPrevLeftL = new float[4];
            fPrevLeftR = new float[4];
            fPrevLeftU = new float[4];
            fPrevLeftD = new float[4];
            for (int i = 0; i < 4; i++ )
            {
                fPrevLeftL[i] = 0f;
                fPrevLeftR[i] = 0f;
                fPrevLeftU[i] = 0f;
                fPrevLeftD[i] = 0f;

                fPrevLeftL[i] = 0f;
                fPrevLeftR[i] = 0f;
                fPrevLeftU[i] = 0f;
                fPrevLeftD[i] = 0f;
            }
        }

        /// <summary>
        /// Each member is a distinct bit, so bindings can be combined; OnReleased tests each bit
        /// with (p_eBTNS &amp; flag) == flag.
        /// </summary>
        [Flags]
        public enum BTNS
        {
            NONE = 0,
            A = 0x00000002,
            B = 0x00000004,
            X = 0x00000008,
            Y = 0x00000010,
            START = 0x00000020,
            BACK = 0x00000040,
            UP = 0x00000080,
            DOWN = 0x00000100,
            LEFT = 0x00000200,
            RIGHT = 0x00000400,
            LEFTSHOULDER = 0x00000800,
            RIGHTSHOULDER = 0x00001000,
            LEFTTHUMB = 0x00002000,
            RIGHTTHUMB = 0x00004000,

            LEFTSTICKLEFT = 0x00008000,
            LEFTSTICKRIGHT = 0x00010000,
            LEFTSTICKUP = 0x00020000,
            LEFTSTICKDOWN = 0x00040000,
        }
        
        //-------------------------------------
        public List<cButton2D> s_axBtns;
        /// <summary>
        /// Buttons queued by Add. They join s_axBtns only at the end of the next Update, so they
        /// are not navigated or updated before then.
        /// </summary>
        public List<cButton2D> s_axBtnsAdd;

        /// <summary>
        /// Index into s_axBtns of the hovered button; ReleaseAll leaves it unchanged.
        /// </summary>
        public int iHoverIdx;

        private bool bDestroyAll, bDestroy;

        /// <summary>
        /// Last left-stick X (L, R) and Y (U, D) seen for each player slot; a stick direction
        /// counts once, on the frame it passes 0.5 in magnitude from a value that had not.
        /// </summary>
        private float[] fPrevLeftL;
        private float[] fPrevLeftR;
        private float[] fPrevLeftU;
        private float[] fPrevLeftD;
        private BTNS m_eNext, m_ePrev, m_eUse;

        /// <summary>
        /// Returns true if any binding in p_eBTNS was released this frame by player slot p_iIdx,
        /// and stops reading flags after the first match. Stick flags fire on the crossing frame.
        /// With a previous X of -0.2 and a current X of -0.7, LEFTSTICKLEFT is true. On the next
        /// frame the previous X is -0.7, so it stays false until the stick goes back above -0.5.
        /// </summary>
        public bool OnReleased(Xen.UpdateState p_xState, int p_iIdx, BTNS p_eBTNS, bool p_bNext)
        {
            bool bReleased = false;
            if (!bReleased && (p_eBTNS & BTNS.A) == BTNS.A)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.A.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.B) == BTNS.B)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.B.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.X) == BTNS.X)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.X.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.Y) == BTNS.Y)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.Y.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.START) == BTNS.START)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.Start.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.BACK) == BTNS.BACK)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.Back.OnReleased;

            if (!bReleased && (p_eBTNS & BTNS.LEFT) == BTNS.LEFT)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.DpadLeft.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.RIGHT) == BTNS.RIGHT)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.DpadRight.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.UP) == BTNS.UP)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.DpadUp.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.DOWN) == BTNS.DOWN)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.DpadDown.OnReleased;

            if (!bReleased && (p_eBTNS & BTNS.LEFTSHOULDER) == BTNS.LEFTSHOULDER)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.LeftShoulder.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.LEFTTHUMB) == BTNS.LEFTTHUMB)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.LeftStickClick.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.RIGHTSHOULDER) == BTNS.RIGHTSHOULDER)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.RightShoulder.OnReleased;
            if (!bReleased && (p_eBTNS & BTNS.RIGHTTHUMB) == BTNS.RIGHTTHUMB)
                bReleased = p_xState.PlayerInput[p_iIdx].InputState.Buttons.RightStickClick.OnReleased;

            if (!bReleased && (p_eBTNS & BTNS.LEFTSTICKLEFT) == BTNS.LEFTSTICKLEFT)
                if (fPrevLeftL[p_iIdx] > -0.5f)
                    bReleased = p_xState.PlayerInput[p_iIdx].InputState.ThumbSticks.LeftStick.X < -0.5f ? true : false;
            if (!bReleased && (p_eBTNS & BTNS.LEFTSTICKRIGHT) == BTNS.LEFTSTICKRIGHT)
                if (fPrevLeftR[p_iIdx] < 0.5f)
                    bReleased = p_xState.PlayerInput[p_iIdx].InputState.ThumbSticks.LeftStick.X > 0.5f ? true : false;

            if (!bReleased && (p_eBTNS & BTNS.LEFTSTICKUP) == BTNS.LEFTSTICKUP)
                if (fPrevLeftU[p_iIdx] < 0.5f)
                    bReleased = p_xState.PlayerInput[p_iIdx].InputState.ThumbSticks.LeftStick.Y > 0.5f ? true : false;
            if (!bReleased && (p_eBTNS & BTNS.LEFTSTICKDOWN) == BTNS.LEFTSTICKDOWN)
                if (fPrevLeftD[p_iIdx] > -0.5f)
                    bReleased = p_xState.PlayerInput[p_iIdx].InputState.ThumbSticks.LeftStick.Y < -0.5f ? true : false;

            // History is stored after the tests so the next call compares against this frame. L
            // and U update on every call; R and D update only when p_bNext is true, so they follow
            // the calls made for the next binding.
            fPrevLeftL[p_iIdx] = p_xState.PlayerInput[p_iIdx].InputState.ThumbSticks.LeftStick.X;
            if (p_bNext)
                fPrevLeftR[p_iIdx] = p_xState.PlayerInput[p_iIdx].InputState.ThumbSticks.LeftStick.X;
            fPrevLeftU[p_iIdx] = p_xState.PlayerInput[p_iIdx].InputState.ThumbSticks.LeftStick.Y;
            if (p_bNext)
                fPrevLeftD[p_iIdx] = p_xState.PlayerInput[p_iIdx].InputState.ThumbSticks.LeftStick.Y;


            return bReleased;
        }

        public void Update(Xen.UpdateState p_xState)
        {
            for (int i = 0; i < 4; i++)
            {
                // A previous release skips this slot's next check through continue. Wrapping below
                // zero jumps to the last button and stops polling the remaining slots: with three
                // buttons and index 0 the index becomes 2, and with an empty list it becomes -1.
                if (OnReleased(p_xState, i, m_ePrev, false))
                {
                    if (--iHoverIdx < 0)
                    {
                        iHoverIdx = s_axBtns.Count - 1;
                        break;
                    }
                    continue;
                }

                // Passing true keeps the right and down stick history current. Moving past the
                // last button wraps to 0 and stops polling; without a wrap, later slots can move
                // the index again in the same frame.
                if (OnReleased(p_xState, i, m_eNext, true) == true)
                {
                    if (++iHoverIdx > s_axBtns.Count - 1)
                    {
                        iHoverIdx = 0;
                        break;
                    }
                }
            }

            // Every button is reset to idle each frame and only the hovered one is set back to
            // hover, so the used texture from SetUsed lasts only until the next Update.
            for (int i = 0; i < s_axBtns.Count; ++i)
            {
                cButton2D btn = s_axBtns[i];
                btn.Update(p_xState);
                btn.SetIdle();
                if (iHoverIdx == i)
                {
                    btn.SetHover();

                    for (int iPlyr = 0; iPlyr < 4; iPlyr++)
                    {
                        // The use binding is polled only for the hovered button, and only the
                        // first slot that released it triggers the callback.
                        if (OnReleased(p_xState, iPlyr, m_eUse, false))
                        {
                            btn.SetUsed(iPlyr);
                            break;
                        }
                    }
                }
            }

            // Clearing runs before queued buttons are merged, so a callback that calls DestroyAll
            // and then Add leaves exactly the newly added buttons.
            if (bDestroyAll == true)
            {
                ReleaseAll();
                bDestroyAll = false;
            }

            if (s_axBtnsAdd.Count > 0)
            {
                for (int i = 0; i < s_axBtnsAdd.Count; ++i)
                {
                    s_axBtns.Add(s_axBtnsAdd[i]);
                }
                s_axBtnsAdd.Clear();
            }

            // The full Release runs last and discards both lists, including the buttons merged
            // just above.
            if (bDestroy == true)
            {
                Release();
                bDestroy = false;
            }
        }

        public void DestroyAll()
        {
            bDestroyAll = true;
        }

        public void ReleaseAll()
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited; the loop skips
            // null entries and Clear drops them.
            for (int i = s_axBtns.Count - 1; i >= 0; --i)
            {
                if (null != s_axBtns[i])
                {
                    s_axBtns[i].Release();
                    s_axBtns[i] = null;
                    s_axBtns.RemoveAt(i);
                }
            }
            s_axBtns.Clear();
        }

        public void Add(cButton2D p_xBtn)
        {
            s_axBtnsAdd.Add(p_xBtn);
        }

        public void Destroy()
        {
            bDestroy = true;
        }

        /// <summary>
        /// Releases live and queued buttons and sets both lists to null; the null checks make a
        /// second call do nothing.
        /// </summary>
        public void Release()
        {
            if (null != s_axBtns)
            {
                ReleaseAll();
                s_axBtns = null;
            }

            if (null != s_axBtnsAdd)
            {
                for (int i = s_axBtnsAdd.Count - 1; i >= 0; --i)
                {
                    if (null != s_axBtnsAdd[i])
                    {
                        s_axBtnsAdd[i].Release();
                        s_axBtnsAdd[i] = null;
                        s_axBtnsAdd.RemoveAt(i);
                    }
                }
                s_axBtnsAdd.Clear();
                s_axBtnsAdd = null;
            }
        }
    }
}
