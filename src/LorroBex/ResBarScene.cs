/*
 * Builds a per-player GUI column of resource bars for ability levels, with a translucent highlight
 * box drawn behind the active bar. Each new bar sits one bar height plus a gap lower in Y than the
 * previous one, and a new column starts when Y would fall below the gap. NextFrame and
 * PreviousFrame change the active ability's level on the player before stepping the bar's frame.
 * The scene registers itself for update and GUI drawing on construction, and Update reads the
 * active bar, so at least one bar must be added before the first update.
 */
using System.Collections.Generic;

using Xen;
using Xen.Ex.Graphics2D;
using Xen.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorroBex
{
    class ResBarScene : IUpdate, IDraw, ICullable
    {
        /// <summary>
        /// The initial background position is offset by 200 in X per player. Update overwrites it
        /// from the active bar, so it only matters before the first update.
        /// </summary>
        public ResBarScene( int p_iPlayerIdx )
        {
            bDraw = true;

            xResBarList = new List<cResourceBar>();
            m_iResBarCnt = 0;

            m_GapTweenResBars = 5;
            m_iPlayerIdx = p_iPlayerIdx;
            m_iActiveIdx = 0;

            backgroundContainer = new SolidColourElement(new Color(0, 0, 0, 100), new Vector2(0, 0));
            backgroundContainer.AlphaBlendState = AlphaBlendState.Alpha;
            backgroundContainer.Size = new Vector2(100, 100);
            backgroundContainer.Position = new Vector2(10 + 200 * p_iPlayerIdx - 2, 398);

            m_vSize = new Vector2(96, 32);

            cGame.s_xUpdateMgr.Add(this);
            cGame.s_xDrawTargetScreenGui.Add(this);
        }

        /// <summary>
        /// Creates a 96 by 32 bar at full percent with animation off. The first bar keeps its
        /// default position, and later bars are placed relative to the one before.
        /// </summary>
        public cResourceBar AddBar()
        {
            cResourceBar xRescourceBar = new cResourceBar();
            xRescourceBar.SetSize(m_vSize);
            xRescourceBar.SetPercent(1f);
            xRescourceBar.bAnimationEnabled = false;
            xResBarList.Add(xRescourceBar);

            if(m_iResBarCnt > 0)
            {
                float fx = xResBarList[m_iResBarCnt - 1].Position.X;
                float fy = xResBarList[m_iResBarCnt - 1].Position.Y - xResBarList[m_iResBarCnt - 1].Size.Y - m_GapTweenResBars;

                // When the next Y minus the gap would go below zero, a new column starts. E.g.
                // with the previous bar at (10, 40), size 96x32 and gap 5: fy = 40-32-5 = 3, and
                // 3-5 < 0, so the new bar goes to x 10+96+5 = 111 at the first bar's Y.
                if (fy - m_GapTweenResBars < 0)
                {
                    fx = fx + xResBarList[m_iResBarCnt - 1].Size.X + m_GapTweenResBars;
                    fy = xResBarList[0].Position.Y;
                }

                xResBarList[m_iResBarCnt].SetPosition(new Vector2(fx,fy));
            }
            
            // m_iResBarCnt tracks the list count here, so the bar returned is the one just added.
            m_iResBarCnt += 1;

            return xResBarList[m_iResBarCnt-1];
        }
         
        /// <summary>
        /// Replaces every texture of the bar at p_iIdx with the given list, in order, and rewinds
        /// it to frame 0.
        /// </summary>
        public void SetTextures( int p_iIdx, List<Texture2D> p_TextureList )
        {
            xResBarList[p_iIdx].RemoveAllTextures();

            for(int i = 0; i < p_TextureList.Count; ++i )
            {
                xResBarList[p_iIdx].AddTexture(p_TextureList[i]);
            }

            xResBarList[p_iIdx].SetFrame(0);
        }

        #region IUpdate Member

        public UpdateFrequency Update(UpdateState state)
        {
            // Moves the highlight box 2 below and left of the active bar and makes it 4 larger in
            // both dimensions, giving a 2-pixel border around it.
            backgroundContainer.Position = new Vector2(xResBarList[m_iActiveIdx].Position.X - 2, xResBarList[m_iActiveIdx].Position.Y - 2);
            backgroundContainer.Size = xResBarList[m_iActiveIdx].Size + (Vector2.One * 4);
            
            return UpdateFrequency.VideoRefreshRate;
        }

        #endregion

        #region IDraw Member

        /// <summary>
        /// Only the highlight background is drawn in this method; the bars are not drawn here.
        /// </summary>
        public void Draw(DrawState state)
        {
            if (!bDraw)
            {
                return;
            }

            backgroundContainer.Draw(state);

        }

        #endregion

        #region ICullable Member

        /// <summary>
        /// Always passes culling, so the highlight is never culled away.
        /// </summary>
        public bool CullTest(ICuller culler)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Clamps at the last bar instead of wrapping; with an empty list the index ends up at -1.
        /// </summary>
        public void NextActiveIdx()
        {
            m_iActiveIdx += 1;

            if (m_iActiveIdx > xResBarList.Count - 1)
            {
                m_iActiveIdx = xResBarList.Count - 1;
            }
        }

        /// <summary>
        /// Clamps at 0 instead of wrapping.
        /// </summary>
        public void PreviousActiveIdx()
        {
            m_iActiveIdx -= 1;

            if (m_iActiveIdx < 0)
            {
                m_iActiveIdx = 0;
            }
        }

        /// <summary>
        /// Asks the player's matching ability to move up a level, and advances the bar's frame only
        /// if that succeeds. Returns whether the frame moved. Shield always refuses, and any
        /// ability type without a branch here advances the frame without a level check.
        /// </summary>
        public bool NextFrame()
        {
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
                xResBarList[m_iActiveIdx].NextFrame();
                return bReturn;
            }

            return bReturn;
        }

        /// <summary>
        /// Mirrors NextFrame: it steps the ability and the bar back one level, with the same Shield
        /// and fall-through rules.
        /// </summary>
        public bool PreviousFrame()
        {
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
                xResBarList[m_iActiveIdx].PreviousFrame();
                return bReturn;
            }

            return bReturn;
        }

        /// <summary>
        /// Clamps an out-of-range index to the nearest end and returns false when it had to; e.g. 5
        /// with 3 bars becomes 2 and returns false.
        /// </summary>
        public bool SetActive(int p_iActive)
        {
            bool bReturn = true;

            m_iActiveIdx = p_iActive;

            if (m_iActiveIdx > xResBarList.Count - 1)
            {
                m_iActiveIdx = xResBarList.Count - 1;
                bReturn = false;
            }
            else if (m_iActiveIdx < 0)
            {
                m_iActiveIdx = 0;
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// Sets the active bar's frame directly, without changing any ability level.
        /// </summary>
        public void SetFrame(int p_iFrame)
        {
            xResBarList[m_iActiveIdx].SetFrame(p_iFrame);
        }

        /// <summary>
        /// Shows or hides every bar and the highlight box together.
        /// </summary>
        public void Visible(bool p_bVisible)
        {
            for (int i = 0; i < xResBarList.Count; ++i)
            {
                xResBarList[i].bDraw = p_bVisible;
            }

            bDraw = p_bVisible;
        }

        /// <summary>
        /// Unregisters from the update and GUI draw managers before clearing, then releases the
        /// bars from last to first and drops the list. The scene cannot be used after this.
        /// </summary>
        public void Release()
        {
            cGame.s_xUpdateMgr.Remove(this);
            cGame.s_xDrawTargetScreenGui.Remove(this);

            backgroundContainer = null;

            for (int i = xResBarList.Count - 1; i >= 0; --i)
            {
                xResBarList[i].Release();
                xResBarList[i] = null;
                xResBarList.RemoveAt(i);
            }

            xResBarList = null;
        }

        public int m_iResBarCnt;
        public List<cResourceBar> xResBarList;
        /// <summary>
        /// The gap between stacked bars and also between columns.
        /// </summary>
        int m_GapTweenResBars;
        int m_iPlayerIdx;
        int m_iActiveIdx;
        Vector2 m_vSize;
        public bool bDraw;

        SolidColourElement backgroundContainer;
    }
}
