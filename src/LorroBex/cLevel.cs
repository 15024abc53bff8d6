/*
 * Builds and owns the grid of floor pieces for a round. init lays out width × height pieces 750
 * units apart, flags the four corner pieces, sets the four player spawn corners and the
 * world-bounds centre, and creates the grabber and stomper for the same grid size. The piece grid
 * and spawn points are static, so CheckIfGroundBound and other classes read them without an
 * instance, and Release clears them for all readers. init must run before Release, which uses what
 * init creates.
 */
using System.Collections.Generic;
using System.Linq;
using Xen;
using Xen.Graphics;
using Xen.Ex.Graphics;
using Microsoft.Xna.Framework;

namespace LorroBex
{
    class cLevel
    {
        /// <summary>
        /// Spacing in world units between neighbouring pieces.
        /// </summary>
        private const int i_size = 750;
        private const int i_space = 0;

        private List<List<cLevelPieceHolder>> m_axLevelPieces;
        
        public LevelMisc m_xLevelMisc;
        
        private LevelInfo m_xLevelInfo;
        
        public cLevelPieceGrabber m_levelPieceGrabber;
        public cLevelPieceStomper m_levelPieceStomper;

        public int iNrOfLevelPieces;
        
        public static WorldBounds s_xWorldBounds;
        public static Vector3[] m_iPlayerSpawn;
        public static cLevelPiece[][] g_xLevelPieces;

        public cLevel(LevelInfo xLevelInfo)
        {
            m_xLevelInfo = xLevelInfo;
            cGame.s_xLightCollection.LightingEnabled = true;
            cGame.s_xLightCollection.AmbientLightColour = new Color(143, 225, 152).ToVector3();
        }

        public void init()
        {
            // Spawn points at X 0 or 3000 and Z 0 or 2250, with Y left at 0; the camera's battle
            // mode reads them through this static field.
            m_iPlayerSpawn = new Vector3[4];
            m_iPlayerSpawn[0].X = 0;
            m_iPlayerSpawn[0].Z = 0;

            m_iPlayerSpawn[1].X = 3000;
            m_iPlayerSpawn[1].Z = 0;

            m_iPlayerSpawn[2].X = 0;
            m_iPlayerSpawn[2].Z = 2250;

            m_iPlayerSpawn[3].X = 3000;
            m_iPlayerSpawn[3].Z = 2250;
            
            iNrOfLevelPieces = m_xLevelInfo.fWidth * m_xLevelInfo.fHeight;
            // Integer arithmetic; because 750 is even, width × 750 / 2 is exact, e.g. a width of 4
            // puts the centre at X 1500.
            s_xWorldBounds.vCenter = new Vector3(m_xLevelInfo.fWidth * i_size / 2, 0, m_xLevelInfo.fHeight * i_size / 2);

            m_levelPieceGrabber = new cLevelPieceGrabber();
            m_levelPieceGrabber.Init(m_xLevelInfo.fWidth, m_xLevelInfo.fHeight);

            m_levelPieceStomper = new cLevelPieceStomper();
            m_levelPieceStomper.Init(m_xLevelInfo.fWidth, m_xLevelInfo.fHeight);

            // Indexed [column][row]; piece (c, r) sits at X = c × 750 and Z = r × 750, and that
            // start point is kept in m_vOriginalPosition.
            g_xLevelPieces = new cLevelPiece[m_xLevelInfo.fWidth][];

            for (int iCol = 0; iCol < m_xLevelInfo.fWidth; iCol++)
            {
                g_xLevelPieces[iCol] = new cLevelPiece[m_xLevelInfo.fHeight];
                for (int iRow = 0; iRow < m_xLevelInfo.fHeight; iRow++)
                {
                    g_xLevelPieces[iCol][iRow] = new cLevelPiece();

                    g_xLevelPieces[iCol][iRow].Transform.SetX(iCol * i_size);
                    g_xLevelPieces[iCol][iRow].Transform.SetZ(iRow * i_size);
                    g_xLevelPieces[iCol][iRow].m_vOriginalPosition = g_xLevelPieces[iCol][iRow].Transform.Position;
                    g_xLevelPieces[iCol][iRow].SetBoundingBox();

                    // The four corner cells are flagged not grabbable and start with IsGrabbed
                    // set.
                    if ((iCol == 0 && iRow == 0) ||
                        (iCol == m_xLevelInfo.fWidth - 1 && iRow == 0) ||
                        (iCol == 0 && iRow == m_xLevelInfo.fHeight - 1) ||
                        (iCol == m_xLevelInfo.fWidth - 1 && iRow == m_xLevelInfo.fHeight - 1))
                    {
                        g_xLevelPieces[iCol][iRow].m_bNotGrabbable = true;
                        g_xLevelPieces[iCol][iRow].IsGrabbed = true;
                    }
                }
            }

            m_xLevelMisc = new LevelMisc();
        }

        /// <summary>
        /// Classifies a cell against the centred block of fCenterWidth × fCenterHeight cells.
        /// Columns are tested first, so corner cells report Left or Right, and cells inside the
        /// block return Error. For example, width 5 with centre 3 gives a margin of (5 - 3) / 2 =
        /// 1, so column 0 is Left and column 4 is Right. With an odd margin, integer division puts
        /// the extra column on the right.
        /// </summary>
        public LevelAlignment GetLevelAlignment(int iCol, int iRow)
        {
            if (iCol < (m_xLevelInfo.fWidth - m_xLevelInfo.fCenterWidth) / 2) return LevelAlignment.Left;
            if (iCol >= (m_xLevelInfo.fWidth - m_xLevelInfo.fCenterWidth) / 2 + m_xLevelInfo.fCenterWidth) return LevelAlignment.Right;
            if (iRow < (m_xLevelInfo.fHeight - m_xLevelInfo.fCenterHeight) / 2) return LevelAlignment.Top;
            if (iRow >= (m_xLevelInfo.fHeight - m_xLevelInfo.fCenterHeight) / 2 + m_xLevelInfo.fCenterHeight) return LevelAlignment.Bottom;
            return LevelAlignment.Error;
        }


        /// <summary>
        /// Returns true at the first piece whose collision box holds the point, as judged by
        /// Collision.CheckPointWithinAndAboveBounds. Pieces without a Collider are skipped, and a
        /// missing grid gives false.
        /// </summary>
        public static bool CheckIfGroundBound(Vector3 vPoint)
        {
            bool bGround = false;
            if (g_xLevelPieces != null)
            {
                foreach (cLevelPiece[] pieces in g_xLevelPieces)
                {
                    foreach (cLevelPiece piece in pieces)
                    {

                        if (piece.Collider != null)
                        {
                            bGround = Collision.CheckPointWithinAndAboveBounds(vPoint, piece.Collider.CollBox.Min, piece.Collider.CollBox.Max);
                        }

                        if (bGround) return bGround;
                    }
                }
            }

            return bGround;
        }

        /// <summary>
        /// init must have run first, since m_xLevelMisc and g_xLevelPieces are used here without a
        /// null check.
        /// </summary>
        public void Release()
        {
            if (m_levelPieceGrabber != null) m_levelPieceGrabber.Release();
            if (m_levelPieceStomper != null) m_levelPieceStomper.Release();
            m_xLevelMisc.Release();

            m_levelPieceGrabber = null;
            m_levelPieceStomper = null;
            m_xLevelMisc = null;
            
            // Walks the grid backwards, releasing each piece's steam machine before the piece and
            // then nulling every slot. Because the grid is static, this empties it for all
            // readers, and CheckIfGroundBound returns false afterwards.
            for (int iCol = g_xLevelPieces.Length - 1; iCol >= 0; iCol--)
            {
                for (int iRow = g_xLevelPieces[iCol].Length - 1; iRow >= 0; iRow--)
                {
                    if (g_xLevelPieces[iCol][iRow].m_xSteamMachine != null)
                    {
                        g_xLevelPieces[iCol][iRow].m_xSteamMachine.Release();
                    }
                    g_xLevelPieces[iCol][iRow].Release();
                    g_xLevelPieces[iCol][iRow] = null;
                }
                g_xLevelPieces[iCol] = null;
            }
            g_xLevelPieces = null;
            // Removes from the end so that RemoveAt never shifts entries still to be visited.
            if (m_axLevelPieces != null)
            {
                for (int iCol = m_axLevelPieces.Count - 1; iCol >= 0; iCol--)
                {
                    for (int iRow = m_axLevelPieces[iCol].Count - 1; iRow >= 0; iRow--)
                    {
                        m_axLevelPieces[iCol][iRow].Release();
                        m_axLevelPieces[iCol][iRow] = null;
                        m_axLevelPieces[iCol].RemoveAt(iRow);
                        
                    }
                    m_axLevelPieces[iCol] = null;
                    m_axLevelPieces.RemoveAt(iCol);
                }
                m_axLevelPieces = null;
            }


        }
    }
}
