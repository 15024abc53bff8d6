/*
 * Holds a level piece together with a position and an alignment, and releases the piece on
 * request.
 */
using Microsoft.Xna.Framework;

namespace LorroBex
{
    class cLevelPieceHolder
    {
        LevelAlignment m_xAlignment;
        cLevelPiece m_xLevelPiece;
        Vector3 m_vPosition;
    
        public cLevelPieceHolder()
        {
        
        }

        public void Init(cLevelPiece xLevelPiece, Vector3 vPosition)
        {
            m_xLevelPiece = xLevelPiece;
            m_vPosition = vPosition;
        }

        public void Release()
        {
            // Requires a piece set through Init or LevelPiece first; with none set, this call
            // throws.
            m_xLevelPiece.Release();
        }

        //Properties
        public LevelAlignment Alignment
        {
          get { return m_xAlignment; }
          set { m_xAlignment = value; }
        }

        public cLevelPiece LevelPiece
        {
          get { return this.m_xLevelPiece; }
          set { this.m_xLevelPiece = value; }
        }
    }
}
