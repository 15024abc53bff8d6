/*
 * Shows a menu that slides into place and then lets the player pick how many rounds to play. The
 * constructor builds a headline, the option labels and a glow frame, works out their screen
 * layout, and attaches transform and move components so the entity glides from its start position
 * to its stop position. While the entity moves, the widgets stay hidden, and the move component's
 * done flag reveals them in Update. Once movement has stopped, the public left and right release
 * flags step the selected index. The glow then follows the selected option. Release frees every
 * widget before the base entity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xen;
using Xen.Ex.Graphics2D;

namespace LorroBex
{
    public class GamePlaySettingMenu : Entity, IContentOwner
    {
        /// <summary>
        /// Only this many options exist, so only the first two round labels below are assigned ("3"
        /// and "5" rounds). The later assignments are skipped.
        /// </summary>
        const int iROUNDS_OPTIONS    = 2;
        /// <summary>
        /// Frame drawn over the selected option; it moves to the entry of m_avActivePosition for
        /// the current index.
        /// </summary>
        private cResourceBar         m_xActiveGlow;
        private cText                m_xHeadlineText;
        private cText[]              m_axRoundsText;

        /// <summary>
        /// Top-left corner for the glow over each option; filled once in the constructor.
        /// </summary>
        private Vector2[]            m_avActivePosition;
        private Vector2              m_vActiveSize;
        /// <summary>
        /// Selected option; Update keeps it within 0..iROUNDS_OPTIONS-1.
        /// </summary>
        private int                  m_iActiveIdx;

        /// <summary>
        /// The menu starts 1000 units higher on Y than vSTOP_POS and the move component carries it
        /// down.
        /// </summary>
        Vector3 vSTART_POS = new Vector3(1500, 3000, 1200);
        Vector3 vSTOP_POS  = new Vector3(1500, 2000, 1200);
        
        /// <summary>
        /// Set by the caller and read on every Update; nothing in this class clears them, so a flag
        /// left true keeps stepping the selection each frame.
        /// </summary>
        public bool BtnLeftOnRelease;
        public bool BtnRightOnRelease;

        // --------------------------------
        
        public GamePlaySettingMenu()
        {
            m_xActiveGlow       = new cResourceBar();
            m_xHeadlineText     = new cText();
            m_axRoundsText      = new cText[iROUNDS_OPTIONS];

            m_avActivePosition  = new Vector2[iROUNDS_OPTIONS];
            m_vActiveSize       = Vector2.Zero;

            for(int i = 0; i < iROUNDS_OPTIONS; ++i)
            {
                m_axRoundsText[i] = new cText();

                m_avActivePosition[i] = Vector2.Zero;
            }
        
            // Registering with the content register is what causes LoadContent to run and supply
            // the glow texture.
            cGame.s_xContentRegister.Add(this);
            AddComponent(new TransformComponent(this, vSTART_POS));
            AddComponent(new MoveComponent(this, 4.5f));

            Transform.Scale = new Vector3(9f, 7f, 3f);

            // Starts the slide to the stop position; Update relies on this move to know when to
            // show the widgets.
            Move.MoveTo(vSTOP_POS, true, true);

            BtnLeftOnRelease    = false;
            BtnRightOnRelease   = false;
            m_iActiveIdx        = 0;
            

            // -------------------

            m_xHeadlineText.Text = "Rounds to play?";
            // Centres the headline horizontally using its measured width, which is why Text is set
            // first; the Y is negative, a convention the option labels share.
            m_xHeadlineText.Position = new Vector2(0.5f * cGame.s_WindowWidth - m_xHeadlineText.Size.X * 0.5f, -0.1f * cGame.s_WindowHeight);

            // Each guarded assignment fills the next slot and stops once the array is full, so
            // surplus labels are skipped instead of overrunning the array.
            int iTextIdx = 0;

            if (iTextIdx < iROUNDS_OPTIONS) m_axRoundsText[iTextIdx++].Text = "Play 3 Rounds!";
            if (iTextIdx < iROUNDS_OPTIONS) m_axRoundsText[iTextIdx++].Text = "Play 5 Rounds!";
            if (iTextIdx < iROUNDS_OPTIONS) m_axRoundsText[iTextIdx++].Text = "Play 7 Rounds!";
            if (iTextIdx < iROUNDS_OPTIONS) m_axRoundsText[iTextIdx++].Text = "Play 12 Rounds!";


            // -------------------

            float fScreenWidth = cGame.s_WindowWidth / 2f;
            // These hold half the window width and half the window height; each option owns one
            // half-width column.
            float fScreenHeight = cGame.s_WindowHeight * 0.5f;

            // calculate appropriate text pos
            for(int i = 0; i < iROUNDS_OPTIONS; ++i)
            {
                // The glow size is the same on every pass: 90% of a column wide and half the
                // window tall.
                m_vActiveSize          = new Vector2(fScreenWidth * 0.9f, fScreenHeight);            

	            // Centres the glow in column i. At 1280x720 the column is 640 and the size is
	            // 576x360, giving X 640-320-288=32 for option 0 and 1280-320-288=672 for option 1,
	            // with Y 360-180=180.
	            m_avActivePosition[i].X   = fScreenWidth * (i + 1) - fScreenWidth * 0.5f - m_vActiveSize.X * 0.5f;
                m_avActivePosition[i].Y   = fScreenHeight - m_vActiveSize.Y * 0.5f;

                // Centres each label in its column using its own measured size; the Y is the
                // negated vertical centre.
                m_axRoundsText[i].Position = new Vector2(fScreenWidth * (i + 1) - fScreenWidth * 0.5f - m_axRoundsText[i].Size.X * 0.5f, 
			                                             -(fScreenHeight - m_axRoundsText[i].Size.Y * 0.5f));
            }

            // set position
            m_xActiveGlow.SetPosition(m_avActivePosition[0]);
            // The glow starts over option 0, which matches m_iActiveIdx being 0.
            m_xActiveGlow.SetSize(m_vActiveSize);

            // Widgets stay hidden until the slide-in finishes; Update turns them on.
            SetVisibleGui(false);
        }

        public void LoadContent(Xen.ContentState state)
        {
            // Active Glow
            m_xActiveGlow.RemoveAllTextures();
            // Clearing first keeps a repeated load from stacking a second copy of the texture on
            // the bar.
            m_xActiveGlow.AddTexture(state.Load<Texture2D>("Texture2D/Menu/GamePlaySettingMenu/RoundsFrameActive"));
        }

        public void UnloadContent(Xen.ContentRegister content, Xen.DrawState state) { }
        /// <summary>
        /// Switches the draw flag of the glow, the headline and every option label together.
        /// </summary>
        private void SetVisibleGui(bool p_bValue)
        {
            m_xActiveGlow.bDraw         = p_bValue;
            m_xHeadlineText.bDraw       = p_bValue;

            for (int i = 0; i < iROUNDS_OPTIONS; ++i)
            {
                m_axRoundsText[i].bDraw = p_bValue;
            }
        }
        // --------------------------------

        public override void Update(UpdateState p_xState)
        {
            base.Update(p_xState);

            // Reveals the GUI when the move component reports that the MoveTo has finished.
            if (m_xMove.bMoveToOnMoveToDone)    
            {
                SetVisibleGui(true);
            }                        

            // Input is ignored while the menu is still moving. If both flags are set, left wins
            // because of the else-if.
            if (!m_xMove.m_bMoveToActive)
            {
                if (BtnLeftOnRelease)
                {
                    if (m_iActiveIdx > 0)
                    {
                        m_iActiveIdx--;
                    }

                    // The position is reapplied even when the index is already at 0, which is
                    // harmless.
                    m_xActiveGlow.SetPosition(m_avActivePosition[m_iActiveIdx]);
                }
                else if (BtnRightOnRelease)
                {
                    // Clamps at the last option, so pressing right on the final entry leaves it
                    // selected.
                    if (m_iActiveIdx < iROUNDS_OPTIONS - 1)
                    {
                        m_iActiveIdx++;
                    }

                    m_xActiveGlow.SetPosition(m_avActivePosition[m_iActiveIdx]);
                }
            }
        }

        // --------------------------------

        public override void Release()
        {
            // Each widget is released and its reference dropped; base.Release runs last so the
            // entity is torn down after its parts.
            m_xActiveGlow.Release();
            m_xActiveGlow = null;

            m_xHeadlineText.Release();
            m_xHeadlineText = null;

            // Releases the labels from last to first and nulls each slot before the array itself
            // is dropped.
            for(int i = m_axRoundsText.Length-1; i >= 0; --i)
            {
                m_axRoundsText[i].Release();
                m_axRoundsText[i] = null;
            }

            m_axRoundsText = null;

           

            base.Release();
        }

    }
}
