/*
 * Cycles a set of gameplay tips on a strip at the foot of the screen, hiding it for a short pause
 * between tips. The constructor adds the object to the screen GUI draw list, fills the tip table
 * and starts on the first tip. Each Update first moves the show/pause timers and picks the next
 * tip, then, while a tip is showing, makes the text and its backing box visible and sizes both to
 * the current tip. Draw paints only the translucent box, and Release takes the object back out of
 * the draw list.
 */
using Microsoft.Xna.Framework;
using Xen;
using Xen.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LorroBex
{
	class GameTips : Entity, IDraw
	{
        /// <summary>
        /// Must equal the number of guarded assignments in the constructor; a larger value leaves
        /// trailing slots null, which would break the Length call and the measuring in Update if
        /// such an index were chosen.
        /// </summary>
        const int iTIPS_COUNT = 14;
        /// <summary>
        /// Seconds a tip stays up before the pause starts.
        /// </summary>
        const float fTIP_STAY_TIME = 7.0f;
        /// <summary>
        /// Seconds of blank pause between two tips.
        /// </summary>
        const float fNO_TIP_TIME = 1.0f;
        /// <summary>
        /// Scales the per-letter delay: for a 40-character tip, 7 / 40 * 0.000001 gives 0.000000175
        /// seconds, so the text shows after the first delay check.
        /// </summary>
        const float fPERCENT_OF_STAY_TIP_IS_WRITTEN = 0.000001f;

        /// <summary>
        /// Per-tip delay, recomputed each time a new tip is picked; starts at 0.0001.
        /// </summary>
        float m_fTipNextLetterTime;
        cText m_xCurrentTipsText;

        string[] m_asTips;

        /// <summary>
        /// Index into m_asTips; starts at 0 and afterwards counts down from 13 to 1.
        /// </summary>
        int m_iCurrentTip;
        float m_fTipStayTimeTick;
        
        float m_fNoTipStayTimeTick;

        /// <summary>
        /// True during the show phase and false during the pause.
        /// </summary>
        bool m_bTipIsShowing;

        int iCurrentTextLength;
        float m_fTipNextLetterTimeTick;

        public GameTips()
        {
            cGame.s_xDrawTargetScreenGui.Add(this);
            BaseParent = this;
			m_bIsActive = true;

            m_xCurrentTipsText = new cText();
            // The negative Y is kept as given; Update sets it again to -0.9 of the window height.
            m_xCurrentTipsText.Position = new Vector2(cGame.s_WindowWidth * 0.5f, cGame.s_WindowHeight * (-0.8f));
            m_xCurrentTipsText.Color = Color.Orange;
            m_xCurrentTipsText.bDraw = false;

            backgroundContainer = new Xen.Ex.Graphics2D.SolidColourElement(new Color(0, 0, 0, 200), new Vector2(40, 40));
            backgroundContainer.AlphaBlendState = AlphaBlendState.Alpha;
            backgroundContainer.Position = m_xCurrentTipsText.Position;
            m_bDrawContainer = false;

            // Overrides the position set above: with text Y at -0.8h this gives h - 0.8h - 2 =
            // 0.2h - 2.
            backgroundContainer.Position = new Vector2(cGame.s_WindowWidth * 0.25f, cGame.s_WindowHeight - m_xCurrentTipsText.Position.Y * -1 - 2);
            backgroundContainer.Size = new Vector2(cGame.s_WindowWidth * 0.75f, m_xCurrentTipsText.Size.Y + 10);

            m_fTipNextLetterTime = 0.0001f;
            m_fTipStayTimeTick = 0.0f;
            m_fNoTipStayTimeTick = 0.0f;
            m_fTipNextLetterTimeTick = 0.0f;

            m_bTipIsShowing = true;
            iCurrentTextLength = 0;

            m_asTips = new string[iTIPS_COUNT];
            // A single pass of this loop fills every slot, because each guarded line advances i
            // itself; when i reaches 14 the later guards are skipped and the loop ends.
            for (int i = 0; i < iTIPS_COUNT; ++i)
            {
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "Tips are shown in trial version";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "In between rounds you can upgrade your abilities";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "Press and hold down (RIGHT TRIGGER) to charge your BLASTER for a more powerful shot!";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "DASH (X BUTTON) will help you get out of tricky situations";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "MELEE (LEFT BUMPER) will both hurt and stun your opponent";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "The SHIELD (LEFT TRIGGER) will protect you from BLASTER shots";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "The GRENADE (RIGHT BUMPER) can be detonated remotely by pressing (RIGHT BUMPER) again";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "Watch your step, standing directly under the STOMPER will kill you!";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "SHOCK BOMB is the most powerful weapon in your arsenal, make use of it! (B BUTTON)";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "STEAM from STOMPER and STEAM MACHINES regenerate your HEALTH";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "LANNEFEN fuels your SHOCK BOMB (B BUTTON)";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "Charge LANNEFEN with (A BUTTON). But be careful, it drains your HEALTH";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "GREEN METER is HEALTH and PURPLE METER is LANNEFEN";
                if (i < iTIPS_COUNT)
                    m_asTips[i++] = "Player with most KILLS wins the round";
            }//end of for loop
            m_iCurrentTip = 0;
        }

        public override void HandleCollision(Entity p_xEntity)
        {
        }

        /// <summary>
        /// Always true, so the box is never culled.
        /// </summary>
        public bool CullTest(ICuller culler) { return true; }
        public void Draw(DrawState state)
        {
            // The box is drawn only after SetNextLetter has made the tip visible, and never during
            // the pause.
            if (!m_bDrawContainer)
                return;

            backgroundContainer.Draw(state);
        }

		public override void Update( UpdateState p_xState )
		{
            //Write next letter of tip.
            base.Update(p_xState);
            
            // In the pause, time only builds up and Update returns; once the pause is over, the
            // flag is set and the code goes on into the show block in the same frame.
            if (!m_bTipIsShowing)
            {
                if (m_fNoTipStayTimeTick >= fNO_TIP_TIME)
                {
                    m_bTipIsShowing = true;
                    m_fNoTipStayTimeTick = 0.0f;
                }
                else
                {
                    m_fNoTipStayTimeTick += p_xState.DeltaTimeSeconds;
                    return;
                }
            }
            else if (m_fTipStayTimeTick >= fTIP_STAY_TIME)
            {
                m_bTipIsShowing = false;
                m_fTipStayTimeTick = 0.0f;

                // A new tip is picked by stepping backwards; for example 0 goes to -1 and wraps to
                // 13, then 12 down to 1, and 1 goes to 0, which is turned into 13, so tip 0
                // appears only at start.
                int iLastTip = m_iCurrentTip;

                m_iCurrentTip--;

                if (m_iCurrentTip == iLastTip)
                    m_iCurrentTip--;

                if (m_iCurrentTip < 0)
                    m_iCurrentTip = (iTIPS_COUNT - 1);

                if (m_iCurrentTip == 0)
                    m_iCurrentTip = (iTIPS_COUNT - 1);

                // The delay divides by the tip's length, so a shorter tip gets a longer delay.
                m_fTipNextLetterTime = fTIP_STAY_TIME / m_asTips[m_iCurrentTip].Length * fPERCENT_OF_STAY_TIP_IS_WRITTEN;
                iCurrentTextLength = 0;

                // The text and box are hidden together and stay hidden until SetNextLetter runs
                // again.
                m_xCurrentTipsText.bDraw = false;
                m_bDrawContainer = false;
            }
            else
            {
                m_fTipStayTimeTick += p_xState.DeltaTimeSeconds;
            }

            if (m_bTipIsShowing)
            {
                // Whenever the delay has passed, the whole tip is written and made visible.
                if (m_fTipNextLetterTimeTick >= m_fTipNextLetterTime)
                {
                    m_fTipNextLetterTimeTick = 0.0f;
                    SetNextLetter();
                }
                else
                {
                    m_fTipNextLetterTimeTick += p_xState.DeltaTimeSeconds;
                }

                // The full tip is set for a moment so that Size measures it, and the text shown
                // before is put back after the layout.
                string sShownText;
                sShownText = m_xCurrentTipsText.Text;
                m_xCurrentTipsText.Text = m_asTips[m_iCurrentTip];

                m_xCurrentTipsText.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xCurrentTipsText.Size.X * 0.5f, cGame.s_WindowHeight * -0.9f);
                // The box sits 30 pixels left of the centred text and, with the width added below,
                // leaves 30 pixels of padding on each side and 5 pixels above and below the text.
                backgroundContainer.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xCurrentTipsText.Size.X * 0.5f - 30, cGame.s_WindowHeight - m_xCurrentTipsText.Position.Y * -1 - m_xCurrentTipsText.Size.Y - 2);
                backgroundContainer.Size = new Vector2(m_xCurrentTipsText.Size.X + 60, m_xCurrentTipsText.Size.Y + 10);
                m_xCurrentTipsText.Text = sShownText;
            }
		}

        private void SetNextLetter()
        {
            
            // Writes the whole tip string rather than one more character.
            m_xCurrentTipsText.Text = m_asTips[m_iCurrentTip];
            m_xCurrentTipsText.bDraw = true;
            m_bDrawContainer = true;
        }

        public override void Release()
        {
            // Taken out of the draw list first, so Draw is no longer called once the references
            // are cleared.
            cGame.s_xDrawTargetScreenGui.Remove(this);

            m_xCurrentTipsText.Release();
            m_xCurrentTipsText = null;

            backgroundContainer = null;

            base.Release();
        }
        private Xen.Ex.Graphics2D.SolidColourElement backgroundContainer;
        private bool m_bDrawContainer;
    }
}
