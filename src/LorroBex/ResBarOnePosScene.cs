/*
 * Keeps a list of one player's resource bars, all at one shared position, and tracks which bar is
 * active. On construction it registers itself with the update manager and the screen GUI. Update
 * then fits a translucent dark panel 2 pixels around the active bar, and Draw renders that panel
 * while bDraw is set. NextFrame and PreviousFrame change the level of the ability named by the
 * active bar's type on that player's ability component, and they move the bar's frame only when
 * the level change is accepted. Visibility helpers show every bar or only the active one, and
 * Release unregisters the scene and releases every bar.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xen;
using Xen.Ex.Graphics2D;
using Xen.Graphics;

namespace LorroBex
{
    public class ResBarOnePosScene : IUpdate, IDraw, ICullable
    {
        /// <summary>
        /// SetSizeAll and SetPositionAll loop up to m_iResBarCnt, which only AddBar increments, so
        /// bars added straight to this list are skipped by them.
        /// </summary>
        public List<cResourceBar> xResBarList;
        public int m_iResBarCnt;

        /// <summary>
        /// Index into cGame.m_axPlayerList, used to reach this player's abilities.
        /// </summary>
        private int m_iPlayerIdx;

        /// <summary>
        /// Next/Previous and SetActive clamp this index to the list; the ActiveIdx setter assigns
        /// without any check.
        /// </summary>
        private int m_iActiveIdx;

        private Vector2 m_vSize;
        private Vector2 m_vPosition;

        private SolidColourElement backgroundContainer;

        public bool bDraw;

        // --------------------------------

        public ResBarOnePosScene(int p_iPlayerIdx)
        {
            bDraw                               = true;
            xResBarList                         = new List<cResourceBar>();
            m_iResBarCnt                        = 0;

            m_iPlayerIdx                        = p_iPlayerIdx;
            m_iActiveIdx                        = 0;

            // Black with alpha 100 of 255, so the panel darkens what lies under it.
            backgroundContainer                 = new SolidColourElement(new Color(0, 0, 0, 100), new Vector2(0,0));
            backgroundContainer.AlphaBlendState = AlphaBlendState.Alpha;

            backgroundContainer.Size            = new Vector2(100,100);
            // Initial spot offsets players by 200 pixels (player 1 at x 208, y 398); the first
            // Update overwrites it.
            backgroundContainer.Position        = new Vector2(10 + 200 * p_iPlayerIdx - 2, 398);

            //size of container
            m_vSize                             = new Vector2(96, 32);
            // Default size and position applied by AddBar to every new bar.
            m_vPosition                         = new Vector2(100, 100);

            // Update and Draw run only after this registration; Release removes both.
            cGame.s_xUpdateMgr.Add(this);
            cGame.s_xDrawTargetScreenGui.Add(this);
        }

        // --------------------------------

        public cResourceBar AddBar()
        {
            // Each new bar is full, unanimated and at the shared position, so the bars sit on top
            // of one another.
            cResourceBar bar = new cResourceBar();
            
            // set size
            bar.SetSize(m_vSize);

            bar.SetPercent(1.0f);
            bar.bAnimationEnabled = false;
            bar.SetPosition(m_vPosition);

            xResBarList.Add(bar);

            m_iResBarCnt++;
            // Returns the bar just added, which is the last list entry.
            return xResBarList[m_iResBarCnt - 1];
        }

        // --------------------------------

        public void
            SetTextures(int p_iIdx, List<Texture2D> p_TextureList)
        {
            // Replaces the bar's textures completely and then resets it to frame 0.
            xResBarList[p_iIdx].RemoveAllTextures();

            for (int i = 0; i < p_TextureList.Count; ++i)
            {
                xResBarList[p_iIdx].AddTexture(p_TextureList[i]);
            }

            xResBarList[p_iIdx].SetFrame(0);
        }

        // --------------------------------

        public UpdateFrequency Update(UpdateState state)
        {
            // The active bar is read unguarded, so at least one bar must exist before the first
            // update. After Release the null panel skips this.
            if(backgroundContainer != null)
            {
                // The panel is 4 pixels larger than the bar: a bar at (100,100) sized 96x32 gives
                // a panel at (98,98) sized 100x36.
                backgroundContainer.Position = new Vector2(xResBarList[m_iActiveIdx].Position.X - 2, xResBarList[m_iActiveIdx].Position.Y - 2);
                backgroundContainer.Size     = xResBarList[m_iActiveIdx].Size + Vector2.One * 4;
            }
            
            return UpdateFrequency.FullUpdate60hz;
        }

        // --------------------------------

        public void Draw(DrawState state)
        {
            // draw background panel
            if (!bDraw)
                return;

            // Only the background panel is drawn here; the bars are not drawn by this method.
            backgroundContainer.Draw(state);
        }


        // --------------------------------

        public bool CullTest(ICuller culler)
        {
            // Reporting true on every test means the panel is never culled.
            return true;
        }

        // --------------------------------

        public void NextActiveIdx()
        {
            // Clamps at the last bar. On an empty list the clamp yields -1.
            ++m_iActiveIdx;

            if (m_iActiveIdx > xResBarList.Count - 1)
            {
                m_iActiveIdx = xResBarList.Count - 1;
            }
        }

        // --------------------------------

        public void PreviousActiveIdx()
        {
            // Clamps at the first bar.
            --m_iActiveIdx;

            if (m_iActiveIdx < 0)
            {
                m_iActiveIdx = 0;
            }
        }

        // --------------------------------

        public bool NextFrame()
        {
            // The bar's ability type picks which ability to level. A type outside these five
            // leaves bReturn true, so the bar advances with no level change.
            bool bReturn = true;

            if (xResBarList[m_iActiveIdx].xAbilityType == cResourceBar.AbilityType.Missile)
            {

                if (!cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Missile.NextLevel())
                    bReturn = false;
            }
            else if (xResBarList[m_iActiveIdx].xAbilityType == cResourceBar.AbilityType.RemoteMine)
            {

                if (!cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.RemoteMine.NextLevel())
                    bReturn = false;
            }
            else if (xResBarList[m_iActiveIdx].xAbilityType == cResourceBar.AbilityType.Shield)
            {
                if (!cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Shield.NextLevel())
                    bReturn = false;
            }
            else if (xResBarList[m_iActiveIdx].xAbilityType == cResourceBar.AbilityType.Melee)
            {
                if (!cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Melee.NextLevel())
                    bReturn = false;
            }
            else if (xResBarList[m_iActiveIdx].xAbilityType == cResourceBar.AbilityType.Dash)
            {
                if (!cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Dash.NextLevel())
                    bReturn = false;
            }

            if (bReturn)
            {
                // The bar frame advances only when the ability accepted the new level. This keeps
                // frame and level in step; for example, a Shield already at max returns false and
                // the bar stays put.
                xResBarList[m_iActiveIdx].NextFrame();
                return bReturn;
            }

            return bReturn;
        }

        // --------------------------------

        public bool PreviousFrame()
        {
            // Mirrors NextFrame, stepping the matching ability down a level.
            bool bReturn = true;

            if (xResBarList[m_iActiveIdx].xAbilityType == cResourceBar.AbilityType.Missile)
            {
                if (!cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Missile.PreviousLevel())
                    bReturn = false;
            }
            else if (xResBarList[m_iActiveIdx].xAbilityType == cResourceBar.AbilityType.RemoteMine)
            {
                if (!cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.RemoteMine.PreviousLevel())
                    bReturn = false;
            }
            else if (xResBarList[m_iActiveIdx].xAbilityType == cResourceBar.AbilityType.Shield)
            {
                if (!cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Shield.PreviousLevel())
                    bReturn = false;
            }
            else if (xResBarList[m_iActiveIdx].xAbilityType == cResourceBar.AbilityType.Melee)
            {
                if (!cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Melee.PreviousLevel())
                    bReturn = false;
            }
            else if (xResBarList[m_iActiveIdx].xAbilityType == cResourceBar.AbilityType.Dash)
            {
                if (!cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Dash.PreviousLevel())
                    bReturn = false;
            }

            if (bReturn)
            {
                // The bar steps back only when the ability accepted the lower level.
                xResBarList[m_iActiveIdx].PreviousFrame();
                return bReturn;
            }

            return bReturn;
        }

        // --------------------------------

        public bool SetActive(int p_iActive)
        {
            // Out-of-range requests are clamped and reported with false. On an empty list even 0
            // becomes -1.
            bool bRetVal    = true;
            m_iActiveIdx    = p_iActive;

            if (m_iActiveIdx > xResBarList.Count - 1)
            {
                m_iActiveIdx = xResBarList.Count - 1;
                bRetVal = false;
            }
            else if (m_iActiveIdx < 0)
            {
                m_iActiveIdx = 0;
                bRetVal = false;
            }

            return bRetVal;
        }

        // --------------------------------

        public void SetFrame(int p_iFrame)
        {
            // Passes the frame to the active bar; the active index must point at an existing bar.
            xResBarList[m_iActiveIdx].SetFrame(p_iFrame);
        }

        // --------------------------------

        public int GetFrame()
        {
            return xResBarList[m_iActiveIdx].GetFrame();
        }

        // --------------------------------

        public void Visible(bool p_bVisible)
        {
            // The list is null after Release, so the call does nothing then.
            if (xResBarList == null)
                return;

            for (int i = 0; i < xResBarList.Count; ++i)
            {
                xResBarList[i].bDraw = p_bVisible;
            }

            // bDraw also controls the background panel in Draw.
            bDraw = p_bVisible;
        }

        // --------------------------------

        public void SetSizeAll(Vector2 p_vSize)
        {
            for (int i = 0; i < m_iResBarCnt; ++i)
            {
                xResBarList[i].SetSize(p_vSize);
            }
        }

        // --------------------------------

        public void SetPositionAll(Vector2 p_vPosition)
        {
            // Every bar gets the same position, keeping them stacked in one spot.
            for (int i = 0; i < m_iResBarCnt; ++i)
            {
                xResBarList[i].SetPosition(p_vPosition);
            }
        }

        // --------------------------------

        public void ActiveVisible()
        {
            if (xResBarList == null)
                return;

            // Hides everything and then shows only the active bar. Because Visible(false) also
            // clears bDraw, the background panel stays hidden.
            Visible(false);
            xResBarList[m_iActiveIdx].bDraw = true;
        }
        // --------------------------------

        public void Release()
        {
            // Unregistering first stops Update and Draw from touching the bars during teardown.
            cGame.s_xUpdateMgr.Remove(this);
            cGame.s_xDrawTargetScreenGui.Remove(this);

            backgroundContainer = null;
            if (xResBarList != null)
            {
                // Going backwards means RemoveAt never shifts an entry that has not yet been
                // visited.
                for (int i = xResBarList.Count - 1; i >= 0; --i)
                {
                    xResBarList[i].Release();
                    xResBarList[i] = null;

                    xResBarList.RemoveAt(i);
                }

                xResBarList = null;
            }
        }

        // --------------------------------

        public int ActiveIdx
        {
            get { return m_iActiveIdx; }
            // The setter stores the value without clamping, unlike SetActive.
            set { m_iActiveIdx = value; }
        }
    }
}
