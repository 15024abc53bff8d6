/*
 * Runs the pre-match lobby where each of the four player slots is set to human, computer or
 * inactive and placed in a left, middle or right column. Create builds the background, arrows and
 * four slot buttons. Update refreshes the trial flag, times out the info banner and moves the side
 * arrows. HandleInput reads every gamepad to shift columns, claim slots, start or leave. Slot
 * state lives only in the buttons: the label text marks the role and the X position marks the
 * team, and starting the match turns both into team, AI and controller settings before character
 * customization opens.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Xen;
using Xen.Ex.Graphics2D;
using Xen.Graphics;
using Xen.Input;
using Xen.Input.State;
using System.Collections.Generic;
using LorroBex;
#endregion

namespace LorroBex
{
    public class TeamOptionsState : State, Xen.IContentOwner
    {
        /// <summary>
        /// Seconds m_fInfoTick must reach before Update swaps a splash message back to the default
        /// Y prompt.
        /// </summary>
        private const float fINFO_STAYTIME = 4.0f;
        private BtnMgr m_xBtnMgr = null;

        /// <summary>
        /// Pad index whose Start or A began the match; Release forwards it to the character
        /// customization state.
        /// </summary>
        private int iPlayerPressedStart;
        /// <summary>
        /// Screen X of the three columns. A button's Position.X is compared to these with ==, so
        /// buttons must only ever sit at exactly one of them. SetTeamAndAI maps left to Red, right
        /// to Blue and middle to Free4All.
        /// </summary>
        private int iLeftPosX;
        private int iMiddlePosX;
        private int iRightPosX;
        private int iArrowLX;
        private int iArrowRX;
        /// <summary>
        /// The arrow Y is 44% of window height minus half the arrow height, which centres the
        /// arrows vertically on that line.
        /// </summary>
        private int iArrowY;
        /// <summary>
        /// Row Y positions at 34, 46, 58 and 70 percent of window height; at 720 pixels high they
        /// truncate to 244, 331, 417 and 504.
        /// </summary>
        private int iP1PosY;
        private int iP2PosY;
        private int iP3PosY;
        private int iP4PosY;
        
        private TexturedElement bgTex = null;
        private TexturedElement lArrowTex = null;
        private TexturedElement rArrowTex = null;
        private TexturedElement human1Tex = null;
        private TexturedElement human2Tex = null;
        private TexturedElement human3Tex = null;
        private TexturedElement human4Tex = null;
        private TexturedElement trialTex1 = null;
        private TexturedElement trialTex2 = null;

        /// <summary>
        /// Left-stick X from the previous frame, per pad. A stick move only counts when the stored
        /// value was not already past the 0.5 threshold, so holding the stick shifts a button one
        /// column rather than one column per frame.
        /// </summary>
        private float[] bPrevL;
        private float[] bPrevR;
        /// <summary>
        /// Set by Back or B so Release takes the restart branch instead of only tearing down.
        /// </summary>
        private bool bBack = false;
        private cText m_xInfo = null;
        /// <summary>
        /// Seconds the current message has shown; InfoSplash and Update reset it to zero.
        /// </summary>
        private float m_fInfoTick = 0.0f;

        /// <summary>
        /// Slot index that Create makes human. Values 0 to 3 pick buttons 1 to 4; any other value
        /// leaves all four as Computer. It is static, so its value is shared and outlives Release.
        /// </summary>
        public static int iPlayerStarted = 0;

        public TeamOptionsState()
        {
            // One entry per pad, indexed the same way as the PlayerInput loop in HandleInput.
            bPrevL = new float[4];
            bPrevR = new float[4];
        }

        /// <summary>
        /// Fills the textures of the elements Create allocates, so it depends on those fields no
        /// longer being null when it runs.
        /// </summary>
        public void LoadContent(Xen.ContentState state)
        {
            bgTex.Texture = state.Load<Texture2D>("Texture2D/TDM_or_Free4All/bg");
            lArrowTex.Texture = state.Load<Texture2D>("Texture2D/TDM_or_Free4All/Arrows/Arrow_Left");
            rArrowTex.Texture = state.Load<Texture2D>("Texture2D/TDM_or_Free4All/Arrows/Arrow_Right");
            human1Tex.Texture = state.Load<Texture2D>("Texture2D/TDM_or_Free4All/Human/Blue2");
            human2Tex.Texture = state.Load<Texture2D>("Texture2D/TDM_or_Free4All/Human/Red2");
            human3Tex.Texture = state.Load<Texture2D>("Texture2D/TDM_or_Free4All/Human/Green2");
            human4Tex.Texture = state.Load<Texture2D>("Texture2D/TDM_or_Free4All/Human/Yellow2");
            trialTex1.Texture = state.Load<Texture2D>("Texture2D/TDM_or_Free4All/TSS-LeftPanel-Locked");
            trialTex2.Texture = state.Load<Texture2D>("Texture2D/TDM_or_Free4All/TSS-RightPanel-Locked");
        }

        public void UnloadContent(Xen.ContentRegister content, Xen.DrawState state)
        {
        }

        public override void Create()
        {
            base.Create();

            // Every slot starts with AI off; SetTeamAndAI turns it back on for slots still marked
            // Computer when the match starts.
            for (int i = 0; i < 4; i++)
            {
                AIComponent xAi = (AIComponent)cGame.m_axPlayerList[i].GetComponent(ComponentType.AIComponent);
                xAi.bEnabled = false;
            }

            bBack = false;

            bgTex = new TexturedElement(new Vector2(cGame.s_WindowWidth, cGame.s_WindowHeight));
            bgTex.Position = new Vector2(0.0f, 0.0f);
            float s = cGame.s_WindowWidth / cGame.s_WindowHeight;

            lArrowTex = new TexturedElement(new Vector2(10.0f, 10.0f));
            lArrowTex.AlphaBlendState = AlphaBlendState.Alpha;

            rArrowTex = new TexturedElement(new Vector2(10.0f, 10.0f));
            rArrowTex.AlphaBlendState = AlphaBlendState.Alpha;

            human1Tex = new TexturedElement(new Vector2(10.0f, 10.0f));
            human1Tex.AlphaBlendState = AlphaBlendState.Alpha;

            human2Tex = new TexturedElement(new Vector2(10.0f, 10.0f));
            human2Tex.AlphaBlendState = AlphaBlendState.Alpha;

            human3Tex = new TexturedElement(new Vector2(10.0f, 10.0f));
            human3Tex.AlphaBlendState = AlphaBlendState.Alpha;

            human4Tex = new TexturedElement(new Vector2(10.0f, 10.0f));
            human4Tex.AlphaBlendState = AlphaBlendState.Alpha;

            // Trial panels start at zero size; their real size is set below once their textures
            // are loaded.
            trialTex1 = new TexturedElement(Vector2.Zero);
            trialTex1.AlphaBlendState = AlphaBlendState.Alpha;
            trialTex2 = new TexturedElement(Vector2.Zero);
            trialTex2.AlphaBlendState = AlphaBlendState.Alpha;

            // LoadContent assigns every texture used here. All size math below reads Texture.Width
            // and Height, so it depends on the textures being in place after this registration and
            // has to stay after it.
            cGame.s_xContentRegister.Add(this);

            // Panels scale by the window size against a 1280 by 720 reference; at 1920 wide the
            // horizontal factor is 1.5.
            trialTex1.Size = new Vector2(trialTex1.Texture.Width * cGame.s_WindowWidth / 1280.0f, trialTex1.Texture.Width * cGame.s_WindowHeight / 720.0f);
            trialTex2.Size = new Vector2(trialTex2.Texture.Width * cGame.s_WindowWidth / 1280.0f, trialTex2.Texture.Width * cGame.s_WindowHeight / 720.0f);
            trialTex1.Position = new Vector2(24.0f, 40.0f);
            trialTex2.Position = new Vector2(748.0f + 1.0f, 40.0f);

            // Scale factor reused for the arrows and buttons, tied to window height. At 720 it is
            // about 1.769, so a 64-pixel arrow texture would be drawn about 113 pixels wide.
            s = cGame.s_WindowHeight * 0.002457f;
            lArrowTex.Size = new Vector2(lArrowTex.Texture.Width * s, lArrowTex.Texture.Height * s);
            // Right arrow X at 63% of width, which is 806 on a 1280-wide window.
            iArrowRX = (int)(cGame.s_WindowWidth * 0.63f);
            iArrowY = (int)(cGame.s_WindowHeight * 0.44f - lArrowTex.Size.Y * 0.5f);
            lArrowTex.Position = new Vector2(iArrowLX, iArrowY);

            rArrowTex.Size = new Vector2(rArrowTex.Texture.Width * s, rArrowTex.Texture.Height * s);
            // Left arrow X at 34.5% of width, which is 441 on a 1280-wide window.
            iArrowLX = (int)(cGame.s_WindowWidth * 0.345f);
            rArrowTex.Position = new Vector2(iArrowRX, iArrowY);

            // Only the background is added here; arrows or trial panels are added at the end
            // depending on trial mode. This class never adds the human textures to the draw
            // target, since they serve only as button images.
            cGame.s_xDrawTargetScreenGui.Add(bgTex);

            // Each label doubles as the slot's role. "PlayerN", with N the slot number 1 to 4,
            // means a human on pad N-1; "Computer" means an AI and "Inactive" an empty slot. Every
            // role check in this class compares against these exact strings.
            cButton2D btnPlayer1 = new cButton2D("Player1", new cButton2D.Callback(TogglePlayerOrAI));
            btnPlayer1.SetTextVisibility(false);
            cButton2D btnPlayer2 = new cButton2D("Player2", new cButton2D.Callback(TogglePlayerOrAI));
            btnPlayer2.SetTextVisibility(false);
            cButton2D btnPlayer3 = new cButton2D("Player3", new cButton2D.Callback(TogglePlayerOrAI));
            btnPlayer3.SetTextVisibility(false);
            cButton2D btnPlayer4 = new cButton2D("Player4", new cButton2D.Callback(TogglePlayerOrAI));
            btnPlayer4.SetTextVisibility(false);
            // All four buttons get the same box: the first human texture scaled by a quarter of s,
            // about 0.44 of its pixel size at 720 high.
            btnPlayer1.SetSize((int)(human1Tex.Texture.Width * s * 0.25f), (int)(human1Tex.Texture.Height * s * 0.25f));
            btnPlayer2.SetSize((int)(human1Tex.Texture.Width * s * 0.25f), (int)(human1Tex.Texture.Height * s * 0.25f));
            btnPlayer3.SetSize((int)(human1Tex.Texture.Width * s * 0.25f), (int)(human1Tex.Texture.Height * s * 0.25f));
            btnPlayer4.SetSize((int)(human1Tex.Texture.Width * s * 0.25f), (int)(human1Tex.Texture.Height * s * 0.25f));
            // Idle and hover use the same texture, so hovering does not change the image.
            btnPlayer1.IdleTex = human1Tex.Texture;
            btnPlayer1.HoverTex = human1Tex.Texture;
            btnPlayer2.IdleTex = human2Tex.Texture;
            btnPlayer2.HoverTex = human2Tex.Texture;
            btnPlayer3.IdleTex = human3Tex.Texture;
            btnPlayer3.HoverTex = human3Tex.Texture;
            btnPlayer4.IdleTex = human4Tex.Texture;
            btnPlayer4.HoverTex = human4Tex.Texture;
            // The Computer label is shown while a human's label is hidden. m_bOverlayInactive is
            // only set true by TogglePlayerOrAI for Inactive.
            btnPlayer1.Text = "Computer";
            btnPlayer1.m_xText.SetVisible(true);
            btnPlayer1.m_bOverlayInactive = false;
            btnPlayer2.Text = "Computer";
            btnPlayer2.m_xText.SetVisible(true);
            btnPlayer2.m_bOverlayInactive = false;
            btnPlayer3.Text = "Computer";
            btnPlayer3.m_xText.SetVisible(true);
            btnPlayer3.m_bOverlayInactive = false;
            btnPlayer4.Text = "Computer";
            btnPlayer4.m_xText.SetVisible(true);
            btnPlayer4.m_bOverlayInactive = false;

            // Only the slot matching iPlayerStarted becomes human; for example, iPlayerStarted 2
            // gives button 3 the text "Player3".
            if (iPlayerStarted == 0)
            {
                btnPlayer1.Text = "Player" + (iPlayerStarted + 1).ToString();
                btnPlayer1.m_xText.SetVisible(false);
                btnPlayer1.m_bOverlayInactive = false;
            }
            else if (iPlayerStarted == 1)
            {
                btnPlayer2.Text = "Player" + (iPlayerStarted + 1).ToString();
                btnPlayer2.m_xText.SetVisible(false);
                btnPlayer2.m_bOverlayInactive = false;
            }
            else if (iPlayerStarted == 2)
            {
                btnPlayer3.Text = "Player" + (iPlayerStarted + 1).ToString();
                btnPlayer3.m_xText.SetVisible(false);
                btnPlayer3.m_bOverlayInactive = false;
            }
            else if (iPlayerStarted == 3)
            {
                btnPlayer4.Text = "Player" + (iPlayerStarted + 1).ToString();
                btnPlayer4.m_xText.SetVisible(false);
                btnPlayer4.m_bOverlayInactive = false;
            }
            
            // All buttons share one size, so the first button's width is used to place the middle
            // column.
            int iWidthBtn, iHeightBtn;
            btnPlayer1.GetSize(out iWidthBtn, out iHeightBtn);

            iLeftPosX = (int)(cGame.s_WindowWidth * 0.19f); 
            iMiddlePosX = Globals.GetXForGui(1, 3, iWidthBtn);
            iRightPosX = (int)(cGame.s_WindowWidth * 0.76f);
            iP1PosY = (int)(cGame.s_WindowHeight * 0.34f);
            iP2PosY = (int)(cGame.s_WindowHeight * 0.46f);
            iP3PosY = (int)(cGame.s_WindowHeight * 0.58f);
            iP4PosY = (int)(cGame.s_WindowHeight * 0.70f);

            // Every slot begins in the middle column, i.e. free-for-all, until a pad moves it.
            btnPlayer1.SetPosition(iMiddlePosX, iP1PosY);
            btnPlayer2.SetPosition(iMiddlePosX, iP2PosY);
            btnPlayer3.SetPosition(iMiddlePosX, iP3PosY);
            btnPlayer4.SetPosition(iMiddlePosX, iP4PosY);

            
            // The first two arguments pair each D-pad direction with the matching left-stick
            // direction; the third, Y, is the button named in the prompt text.
            m_xBtnMgr = new BtnMgr(BtnMgr.BTNS.DOWN | BtnMgr.BTNS.LEFTSTICKDOWN, BtnMgr.BTNS.UP | BtnMgr.BTNS.LEFTSTICKUP, BtnMgr.BTNS.Y);
            // Add order fixes the index: s_axBtns[i] is slot i, which HandleInput, SetTeamAndAI
            // and TogglePlayerOrAI match to pad i and to the label "Player" + (i + 1).
            m_xBtnMgr.Add(btnPlayer1);
            m_xBtnMgr.Add(btnPlayer2);
            m_xBtnMgr.Add(btnPlayer3);
            m_xBtnMgr.Add(btnPlayer4);

            m_xInfo = new cText();
            m_xInfo.Color = Color.BurlyWood;
            m_xInfo.Text = "Press 'Y' to toggle A.I./Human/Inactive";
            // Centred horizontally from its measured width. The same formula is repeated wherever
            // the text changes, because the width changes with it.
            m_xInfo.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xInfo.Size.X * 0.5f, cGame.s_WindowHeight * -0.06f);

            // The full version shows the column arrows. Trial shows the locked panels instead, and
            // HandleInput ignores column moves in trial, so every slot stays free-for-all.
            if (!cGame.s_bTrial)
            {
                cGame.s_xDrawTargetScreenGui.Add(lArrowTex);
                cGame.s_xDrawTargetScreenGui.Add(rArrowTex);
            }
            else
            {
                cGame.s_xDrawTargetScreenGui.Add(trialTex1);
                cGame.s_xDrawTargetScreenGui.Add(trialTex2);
            }
            
        }

        /// <summary>
        /// The base is released with false whatever the argument; the parameter decides only this
        /// state's follow-up. With true, team and AI settings are written from the buttons and
        /// character customization opens for the pad that pressed. With bBack set, the restart
        /// state is created instead.
        /// </summary>
        public override void Release(bool p_bCreateNextState)
        {
            base.Release(false);
            if (bgTex != null)
            {
                cGame.s_xDrawTargetScreenGui.Remove(bgTex);
                bgTex = null;
            }
            if (lArrowTex != null)
            {
                cGame.s_xDrawTargetScreenGui.Remove(lArrowTex);
                lArrowTex = null;
            }
            if (rArrowTex != null)
            {
                cGame.s_xDrawTargetScreenGui.Remove(rArrowTex);
                rArrowTex = null;
            }
            if (m_xInfo != null)
            {
                m_xInfo.Release();
                m_xInfo = null;
            }
            if (trialTex1 != null)
            {
                cGame.s_xDrawTargetScreenGui.Remove(trialTex1);
                trialTex1 = null;
            }
            if (trialTex2 != null)
            {
                cGame.s_xDrawTargetScreenGui.Remove(trialTex2);
                trialTex2 = null;
            }

            if (p_bCreateNextState)
            {
                SetTeamAndAI();
                State.SetState(State.GameState.CharacterCustomize, false);
                State.GetInstance().xCharacterCustomizeState.Create(iPlayerPressedStart, false);
            }
            else if (bBack)
            {
                bBack = false;
                State.SetState(State.GameState.Restart, false);
                State.GetInstance().xRestartState.Create();
            }
            // Must stay after SetTeamAndAI, which still reads button labels and positions through
            // m_xBtnMgr.
            if (m_xBtnMgr != null)
            {
                m_xBtnMgr.Release();
                m_xBtnMgr = null;
            }
        }

        public override void Update(Xen.UpdateState p_xState)
        {
            try
            {
                // The trial flag is re-read every frame. If the query throws, the exception is
                // swallowed and the previous s_bTrial value stays.
                cGame.s_bTrial = Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;
            }
            catch (Exception exp)
            {
                exp.GetType();
            }
            base.Update(p_xState);

            if (m_xInfo != null)
            {
                // The timer runs only while the text is visible. After fINFO_STAYTIME seconds the
                // splash is replaced by the default prompt and re-centred; the text itself stays
                // visible.
                if (m_xInfo.GetVisible() == true)
                {
                    m_fInfoTick += p_xState.DeltaTimeSeconds;
                    if (m_fInfoTick >= fINFO_STAYTIME)
                    {
                        m_fInfoTick = 0.0f;
                        m_xInfo.Text = "Press 'Y' to toggle A.I./Human/Inactive";
                        m_xInfo.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xInfo.Size.X * 0.5f, cGame.s_WindowHeight * -0.06f);
                    }
                }
            }

            if (m_xBtnMgr != null)
            {
                // The manager moves the hover index first, so the arrows below follow this frame's
                // selection.
                m_xBtnMgr.Update(p_xState);

                cButton2D xBtn = m_xBtnMgr.s_axBtns[m_xBtnMgr.iHoverIdx];
                // The arrows show which way the hovered button can still move. In the left column
                // only the right arrow shows, placed at the left arrow's X. In the right column
                // only the left arrow shows, at the right arrow's X. In the middle both show at
                // their own X.
                if (xBtn.Position.X == iLeftPosX)
                {
                    rArrowTex.Position = new Vector2(iArrowLX, iArrowY);
                    rArrowTex.Visible = true;
                    lArrowTex.Visible = false;
                }
                else if (xBtn.Position.X == iRightPosX)
                {
                    lArrowTex.Position = new Vector2(iArrowRX, iArrowY);
                    lArrowTex.Visible = true;
                    rArrowTex.Visible = false;
                }
                else
                {
                    lArrowTex.Position = new Vector2(iArrowLX, iArrowY);
                    rArrowTex.Position = new Vector2(iArrowRX, iArrowY);
                    lArrowTex.Visible = true;
                    rArrowTex.Visible = true;
                }
            }
        }

        /// <summary>
        /// Pads 0 to 3 are checked in order, and each break ends the scan for this frame. After a
        /// handled D-pad move, slot claim or state change, later pads wait until the next update.
        /// The pad index i is also the slot index tested for Start and A.
        /// </summary>
        public override void HandleInput(Xen.UpdateState p_xState)
        {
            for (int i = 0; i < 4; i++) //GAMEPAD
            {
                // Release sets m_xBtnMgr to null, so this stops the scan once the state has been
                // torn down.
                if (m_xBtnMgr == null || m_xBtnMgr.s_axBtns.Count == 0)
                {
                    break;
                }

                // Column moves apply to whichever button is hovered, no matter which pad moves it.
                cButton2D xBtn = m_xBtnMgr.s_axBtns[m_xBtnMgr.iHoverIdx];
                if (cGame.s_bTrial == false)
                {
                
                    // A left push counts only on the frame X crosses below -0.5 from above it,
                    // stepping right to middle to left; a button already on the left stays put.
                    if (bPrevL[i] > -0.5f)
                    {
                        if (p_xState.PlayerInput[i].InputState.ThumbSticks.LeftStick.X < -0.5f)
                        {
                            if (xBtn.Position.X == iRightPosX)
                            {
                                xBtn.SetPosX(iMiddlePosX);
                            }
                            else if (xBtn.Position.X == iMiddlePosX)
                            {
                                xBtn.SetPosX(iLeftPosX);
                            }
                        }
                    }
                    // Mirror of the left case: crossing above 0.5 steps left to middle to right.
                    if (bPrevR[i] < 0.5f)
                    {
                        if (p_xState.PlayerInput[i].InputState.ThumbSticks.LeftStick.X > 0.5f)
                        {
                            if (xBtn.Position.X == iLeftPosX)
                            {
                                xBtn.SetPosX(iMiddlePosX);
                            }
                            else if (xBtn.Position.X == iMiddlePosX)
                            {
                                xBtn.SetPosX(iRightPosX);
                            }
                        }
                    }
                    // Both arrays hold the same raw X. L is tested against -0.5 and R against 0.5,
                    // so each direction fires once per push.
                    bPrevL[i] = p_xState.PlayerInput[i].InputState.ThumbSticks.LeftStick.X;
                    bPrevR[i] = p_xState.PlayerInput[i].InputState.ThumbSticks.LeftStick.X;
                

                    // The D-pad moves one column on release and ends the scan; OnReleased is
                    // already edge-triggered, so no stored history is needed.
                    if (p_xState.PlayerInput[i].InputState.Buttons.DpadLeft.OnReleased)
                    {
                        if (xBtn.Position.X == iRightPosX)
                        {
                            xBtn.SetPosX(iMiddlePosX);
                        }
                        else if (xBtn.Position.X == iMiddlePosX)
                        {
                            xBtn.SetPosX(iLeftPosX);
                        }
                        break;
                    }
                    if (p_xState.PlayerInput[i].InputState.Buttons.DpadRight.OnReleased)
                    {
                        if (xBtn.Position.X == iLeftPosX)
                        {
                            xBtn.SetPosX(iMiddlePosX);
                        }
                        else if (xBtn.Position.X == iMiddlePosX)
                        {
                            xBtn.SetPosX(iRightPosX);
                        }
                        break;
                    }
                }

                // Start from a pad whose own slot is not yet its human claims that slot. The first
                // human can always join; further ones join only outside trial.
                if (p_xState.PlayerInput[i].InputState.Buttons.Start.OnReleased && m_xBtnMgr.s_axBtns[i].Text != "Player" + (i + 1).ToString())
                {
                    if (m_xBtnMgr.s_axBtns[i].Text != "Player" + (i + 1).ToString())
                    {
                        // Counts slots whose label matches their own "PlayerN"; for example,
                        // "Player1", "Computer", "Player3", "Inactive" gives 2.
                        int iCountPlayers = 0;
                        for (int j = 0; j < 4; j++)
                        {
                            if (m_xBtnMgr.s_axBtns[j].Text == "Player" + (j + 1).ToString())
                            {
                                iCountPlayers++;
                            }
                        }

                        if (iCountPlayers == 0)
                        {
                            m_xBtnMgr.s_axBtns[i].Text = "Player" + (i + 1).ToString();
                            m_xBtnMgr.s_axBtns[i].m_xText.SetVisible(false);
                            m_xBtnMgr.s_axBtns[i].m_bOverlayInactive = false;
                        }
                        else
                        {
                            if (cGame.s_bTrial == false)
                            {
                                m_xBtnMgr.s_axBtns[i].Text = "Player" + (i + 1).ToString();
                                m_xBtnMgr.s_axBtns[i].m_xText.SetVisible(false);
                                m_xBtnMgr.s_axBtns[i].m_bOverlayInactive = false;
                            }
                            else
                            {
                                InfoSplash("Multiplayer not available in trial version");
                            }
                        }
                        // Breaking here means a join press never also starts the match in the same
                        // frame.
                        break;
                    }
                }
                else if (p_xState.PlayerInput[i].InputState.Buttons.Start.OnReleased || p_xState.PlayerInput[i].InputState.Buttons.A.OnReleased)
                {
                    // Start from a pad that is already human, or A from any pad, tries to start.
                    // First, any human slot whose pad is disconnected reverts to Computer with a
                    // message, and the start is dropped for this frame so the change is seen
                    // before the next press.
                    bool fTryMulti = false;

                    for (int j = 0; j < 4; j++)
                    {
                        if (m_xBtnMgr.s_axBtns[j].Text == "Player" + (j + 1).ToString())
                        {
                            GamePadState gs;
                            p_xState.GetGamePadState(j, out gs);
                            if (gs.IsConnected == false)
                            {
                                m_xBtnMgr.s_axBtns[j].Text = "Computer";
                                m_xBtnMgr.s_axBtns[j].m_xText.SetVisible(true);
                                m_xBtnMgr.s_axBtns[j].m_bOverlayInactive = false;

                                InfoSplash("Player " + (j + 1).ToString() + " have no controller. Changed to a bot.");
                                fTryMulti = true;
                            }
                        }
                    }

                    if (fTryMulti == true)
                    {
                        break;
                    }

                    // A press from a pad that is not human joins when at least one human exists
                    // (in trial it shows the message instead), and the start is skipped. With no
                    // humans at all, the press falls through to the start checks without claiming
                    // the slot.
                    if (m_xBtnMgr.s_axBtns[i].Text != "Player" + (i + 1).ToString())
                    {
                        int iCountPlayers = 0;
                        for (int j = 0; j < 4; j++)
                        {
                            if (m_xBtnMgr.s_axBtns[j].Text == "Player" + (j + 1).ToString())
                            {
                                iCountPlayers++;
                            }
                        }

                        if (iCountPlayers != 0)
                        {
                            if (cGame.s_bTrial == false)
                            {
                                m_xBtnMgr.s_axBtns[i].Text = "Player" + (i + 1).ToString();
                                m_xBtnMgr.s_axBtns[i].m_xText.SetVisible(false);
                                m_xBtnMgr.s_axBtns[i].m_bOverlayInactive = false;
                            }
                            else
                            {
                                InfoSplash("Multiplayer not available in trial version");
                            }
                            break;
                        }
                    }

                    // At least two non-inactive slots are required: three Inactive leaves one and
                    // is refused.
                    int iInactiveCount = 0;
                    for (int j = 0; j < 4; ++j)
                    {
                        if (m_xBtnMgr.s_axBtns[j].Text == "Inactive")
                        {
                            iInactiveCount++;
                        }
                    }

                    if (iInactiveCount < 3)
                    {
                        // Recorded before Release, which forwards it to character customization.
                        iPlayerPressedStart = i;
                        // Starting needs more than one side. All-left or all-right, ignoring
                        // Inactive slots, is refused; a free-for-all passes.
                        if (IsAllSameTeam() == false)
                        {
                            Release(true);
                            break;
                        }
                        else
                        {
                            this.InfoSplash("Can not have all on the same team.");
                        }
                    }
                    else
                    {
                        this.InfoSplash("Can not play alone.");
                    }
                }
                else if (p_xState.PlayerInput[i].InputState.Buttons.Back.OnReleased || p_xState.PlayerInput[i].InputState.Buttons.B.OnReleased)
                {
                    // Back or B leaves for the restart state; bBack tells Release which branch to
                    // take.
                    bBack = true;
                    Release(false);
                    break;
                }
            }

            base.HandleInput(p_xState);
        }
        /// <summary>
        /// Shows a message for fINFO_STAYTIME seconds: resets the timer, centres the text by its
        /// new width and makes it visible. Update later restores the prompt.
        /// </summary>
        private void InfoSplash(String p_sInfoText)
        {
            m_fInfoTick = 0.0f;
            this.m_xInfo.Text = p_sInfoText;
            this.m_xInfo.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xInfo.Size.X * 0.5f, cGame.s_WindowHeight * -0.06f);
            this.m_xInfo.SetVisible(true);
        }
        /// <summary>
        /// Returns true when every slot is Inactive or in the left column, or else every slot is
        /// Inactive or in the right column. Left, left, Inactive, left ends the first pass at slot
        /// 3 with true. Left, middle, and so on breaks the first pass at slot 1 and the second at
        /// slot 0, giving false. Four middle slots also give false.
        /// </summary>
        private bool IsAllSameTeam()
        {

            for (int i = 0; i < 4; i++)
            {
                if (m_xBtnMgr.s_axBtns[i].Position.X == iLeftPosX)
                {
                    if (i == 3)
                    {
                        return true;
                    }
                    continue;
                }
                if (m_xBtnMgr.s_axBtns[i].Text == "Inactive")
                {
                    if (i == 3)
                    {
                        return true;
                    }
                    continue;
                }

                // The first slot that is neither in this column nor Inactive ends the pass;
                // reaching slot 3 means every slot matched.
                break;
            }

            for (int i = 0; i < 4; i++)
            {
                if (m_xBtnMgr.s_axBtns[i].Position.X == iRightPosX)
                {
                    if (i == 3)
                    {
                        return true;
                    }
                    continue;
                }
                if (m_xBtnMgr.s_axBtns[i].Text == "Inactive")
                {
                    if (i == 3)
                    {
                        return true;
                    }
                    continue;
                }

                break;
            }



            return false;
        }

        /// <summary>
        /// Writes the lobby into game state: the team-game flag, then team, AI and controller flags
        /// for each slot.
        /// </summary>
        private void SetTeamAndAI()
        {
            TeamOptionsState state = GetInstance().xTeamOptionsState;
            BtnMgr m_xBtnMgr = state.m_xBtnMgr;
            // Counts slots outside the middle, and more than one makes it a team game. One slot on
            // the left with three in the middle gives 1, so bTeamGame is false, although that slot
            // is still given team Red below.
            int iCountTeam = 0;

            for (int i = 0; i < 4; i++)
            {
                if (m_xBtnMgr.s_axBtns[i].Position.X != iMiddlePosX)
                {
                    iCountTeam++;
                }
            }

            if (iCountTeam > 1)
            {
                GetInstance().xMainMenuState.bTeamGame = true;
            }
            else
            {
                GetInstance().xMainMenuState.bTeamGame = false;
            }

            for (int i = 0; i < 4; i++)
            {
                // Inactive slots get team None and skip the AI and controller settings.
                if (m_xBtnMgr.s_axBtns[i].Text == "Inactive")
                {
                    cGame.m_axPlayerList[i].m_eTeam = Player.eTeamType.None;
                    continue;
                }
                
                // A human slot gets AI off and its pad marked in State.s_bControllerActive, which
                // this method only ever sets to true. Every other active slot gets AI on.
                if (m_xBtnMgr.s_axBtns[i].Text == "Player" + (i + 1).ToString())
                {
                    AIComponent xAi = (AIComponent)cGame.m_axPlayerList[i].GetComponent(ComponentType.AIComponent);
                    xAi.bEnabled = false;
                    State.s_bControllerActive[i] = true;
                }
                else
                {
                    AIComponent xAi = (AIComponent)cGame.m_axPlayerList[i].GetComponent(ComponentType.AIComponent);
                    xAi.bEnabled = true;
                }

                if (m_xBtnMgr.s_axBtns[i].Position.X == iLeftPosX)
                {
                    cGame.m_axPlayerList[i].m_eTeam = Player.eTeamType.Red;
                }
                else if (m_xBtnMgr.s_axBtns[i].Position.X == iRightPosX)
                {
                    cGame.m_axPlayerList[i].m_eTeam = Player.eTeamType.Blue;
                }
                else
                {
                    cGame.m_axPlayerList[i].m_eTeam = Player.eTeamType.Free4All;
                }
            }
        }

        /// <summary>
        /// Button callback that cycles the hovered slot, not necessarily the caller's own: Player
        /// to Computer to Inactive. From Inactive or any other label it becomes human only when the
        /// hovered index equals p_iPlayerIdx, otherwise Computer. Being static, it reaches the
        /// lobby through State.GetInstance().xTeamOptionsState and takes the hover index from that
        /// instance's manager.
        /// </summary>
        public static void TogglePlayerOrAI(int p_iPlayerIdx)
        {
            int iHoverIdx = State.GetInstance().xTeamOptionsState.m_xBtnMgr.iHoverIdx;
            if (State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].Text == "Player" + (iHoverIdx + 1).ToString())
            {
                State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].Text = "Computer";
                State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_xText.SetVisible(true);
                State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_bOverlayInactive = false;
            }
            else if (State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].Text == "Computer")
            {
                State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].Text = "Inactive";
                State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_xText.SetVisible(true);
                State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_bOverlayInactive = true;
            }
            else if (iHoverIdx == p_iPlayerIdx)
            {
                // In trial the slot turns human only if no human exists yet; otherwise it shows
                // the trial message and becomes Computer.
                if (cGame.s_bTrial == true)
                {
                    int iCountPlayers = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        if (State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[j].Text == "Player" + (j + 1).ToString())
                        {
                            iCountPlayers++;
                        }
                    }

                    if (iCountPlayers == 0)
                    {
                        State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].Text = "Player" + (iHoverIdx + 1).ToString();
                        State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_xText.SetVisible(false);
                        State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_bOverlayInactive = false;
                    }
                    else
                    {
                        State.GetInstance().xTeamOptionsState.InfoSplash("Multiplayer not available in trial version");
                        State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].Text = "Computer";
                        State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_xText.SetVisible(true);
                        State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_bOverlayInactive = false;
                    }
                }
                else
                {
                    State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].Text = "Player" + (iHoverIdx + 1).ToString();
                    State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_xText.SetVisible(false);
                    State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_bOverlayInactive = false;
                }
            }
            else
            {
                State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].Text = "Computer";
                State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_xText.SetVisible(true);
                State.GetInstance().xTeamOptionsState.m_xBtnMgr.s_axBtns[iHoverIdx].m_bOverlayInactive = false;
            }
        }
    }
}
