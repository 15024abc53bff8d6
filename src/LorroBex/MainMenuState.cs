/*
 * Builds the main menu screen: a full-screen background plus four image buttons (Start Game,
 * Tutorial, Credits, Quit) stacked in the centre and driven by a BtnMgr. Create lays everything
 * out from a 1280x720 reference, and LoadContent fills in the textures. Update refreshes the trial
 * flag each frame, then lets the button manager route presses to the static callbacks. The
 * callbacks record the pressing player and either start the game or create Tutorial, Credits or
 * Quit objects held in static fields, and Update stops processing buttons while any of those is
 * held. The fourth button switches between Quit and Purchase images depending on trial mode, and
 * Release tears the menu down and can move on to team options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Xen.Ex.Graphics2D;
using Xen;

namespace LorroBex
{
    public class MainMenuState : State, IContentOwner 
    {
        /// <summary>
        /// Ten-second constant paired with the tick below; Create resets the tick to zero.
        /// </summary>
        const float m_fNoInputTime = 10f;
        float m_fNoInputTick;

        /// <summary>
        /// Index of the player whose press fired the most recent menu callback; the static
        /// callbacks write it through the instance returned by GetInstance.
        /// </summary>
        int m_iPlayerIdx;
        public static MainMenu xMainMenu;
        BtnMgr xBtnMgr;
        public bool bTeamGame;
        public static Tutorial s_xTutorial;
        public static Credits s_xCredits;
        public static Quit s_xQuit;
        TexturedElement m_xMenu;
        /// <summary>
        /// Holders for the Purchase (P) and Quit (Q) button images; they are not added to a draw
        /// target here, and SetPurchase and SetQuit copy their textures onto the fourth button.
        /// </summary>
        TexturedElement m_xPIdle;
        TexturedElement m_xPHover;
        TexturedElement m_xPUsed;
        TexturedElement m_xQIdle; //"Quit"
        TexturedElement m_xQHover;//"Quit"
        TexturedElement m_xQUsed; //"Quit"
        cButton2D m_xBtnStart;
        cButton2D m_xBtnTutorial;
        cButton2D m_xBtnCredits;
        cButton2D m_xBtnQuit;



        public MainMenuState() : base() { }
        public override void Create()
        {
            base.Create();

            m_fNoInputTick = 0;
            bTeamGame = false;
          
            // menu

            m_xMenu = new TexturedElement(new Vector2(cGame.s_WindowWidth, cGame.s_WindowHeight));

            cGame.s_xDrawTargetScreenGui.Add(m_xMenu);
            // Three flag groups: down and right directions including the left stick, up and left
            // directions including the left stick, and the A and Start buttons.
            xBtnMgr = new BtnMgr(
                BtnMgr.BTNS.DOWN | BtnMgr.BTNS.RIGHT | BtnMgr.BTNS.LEFTSTICKRIGHT | BtnMgr.BTNS.LEFTSTICKDOWN,
                BtnMgr.BTNS.UP | BtnMgr.BTNS.LEFT | BtnMgr.BTNS.LEFTSTICKLEFT | BtnMgr.BTNS.LEFTSTICKUP,
                BtnMgr.BTNS.A | BtnMgr.BTNS.START
                );

           
            m_xBtnStart = new cButton2D("Start Game", StartGame);
            m_xBtnTutorial = new cButton2D("Tutorial", Tutorial);
            m_xBtnCredits = new cButton2D("Credits", Credits);
            m_xBtnQuit = new cButton2D("Quit", QuitGame);
            // Widths and heights are scaled from a 1280x720 layout; for example, at 1920x1080 a
            // 225x34 element becomes 337.5x51.
            m_xPIdle = new TexturedElement(new Vector2((225*cGame.s_WindowWidth/1280f), 34f * cGame.s_WindowHeight / 720f));
            m_xPHover = new TexturedElement(new Vector2((225 * cGame.s_WindowWidth / 1280f), 34f * cGame.s_WindowHeight / 720f));
            m_xPUsed = new TexturedElement(new Vector2((225 * cGame.s_WindowWidth / 1280f), 34f * cGame.s_WindowHeight / 720f));
            m_xQIdle = new TexturedElement(new Vector2((95 * cGame.s_WindowWidth / 1280f), 34f * cGame.s_WindowHeight / 720f));
            m_xQHover = new TexturedElement(new Vector2((95 * cGame.s_WindowWidth / 1280f), 34f * cGame.s_WindowHeight / 720f));
            m_xQUsed = new TexturedElement(new Vector2((95 * cGame.s_WindowWidth / 1280f), 34f * cGame.s_WindowHeight / 720f));

            float fWidth = cGame.s_WindowWidth;
            float fHeight = cGame.s_WindowHeight;
            m_xBtnStart.SetSize(new Vector2((225 * cGame.s_WindowWidth / 1280f), 34f*cGame.s_WindowHeight/720f));
            m_xBtnTutorial.SetSize(new Vector2((197 * cGame.s_WindowWidth / 1280f), 34f * cGame.s_WindowHeight / 720f));
            m_xBtnCredits.SetSize(new Vector2((156 * cGame.s_WindowWidth / 1280f), 34f * cGame.s_WindowHeight / 720f));
            m_xBtnQuit.SetSize(new Vector2((95 * cGame.s_WindowWidth / 1280f), 34f * cGame.s_WindowHeight / 720f));

            // Each button is centred horizontally and placed at 64%, 70%, 76% and 82% of screen
            // height; at 1280x720, Start is 225 wide, so X = 640 - 112.5, truncated to 527, and Y
            // = 460.
            m_xBtnStart.SetPosition((int)((fWidth * 0.5f) - (m_xBtnStart.GetSize().X * 0.5f)), (int)((fHeight * 0.64f)));
            m_xBtnTutorial.SetPosition((int)((fWidth * 0.5f) - (m_xBtnTutorial.GetSize().X * 0.5f)), (int)(fHeight * 0.7f));
            m_xBtnCredits.SetPosition((int)((fWidth * 0.5f) - (m_xBtnCredits.GetSize().X * 0.5f)), (int)(fHeight * 0.76f));
            m_xBtnQuit.SetPosition((int)((fWidth * 0.5f) - (m_xBtnQuit.GetSize().X * 0.5f)), (int)(fHeight * 0.82f));

            // The buttons show only their textures, with label text and the active background
            // turned off.
            m_xBtnStart.SetTextVisibility(false);
            m_xBtnTutorial.SetTextVisibility(false);
            m_xBtnCredits.SetTextVisibility(false);
            m_xBtnQuit.SetTextVisibility(false);

            m_xBtnStart.m_bActiveBgShow = false;
            m_xBtnTutorial.m_bActiveBgShow = false;
            m_xBtnCredits.m_bActiveBgShow = false;
            m_xBtnQuit.m_bActiveBgShow = false;

            // Registering for content makes LoadContent supply the textures that SetPurchase and
            // SetQuit later read.
            cGame.s_xContentRegister.Add(this);

            // Picks the fourth button's look; both calls return early while the manager holds no
            // buttons, and Update repeats the choice every frame.
            if (cGame.s_bTrial == true)
            {
                SetPurchase();
            }
            else
            {
                SetQuit();
            }

            xBtnMgr.Add(m_xBtnStart);
            xBtnMgr.Add(m_xBtnTutorial);
            xBtnMgr.Add(m_xBtnCredits);
            xBtnMgr.Add(m_xBtnQuit);

            // Sets menu presence for every signed-in gamer; any exception is ignored.
            try
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    gamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
                }

            }
            catch (Exception exc) { }
            
            // Stops rumble on entering the menu; failures are ignored.
            try
            {
                Vibration.VibrationOffAll();
            }
            catch (Exception exc) { }
        }
        /// <summary>
        /// Loads the background and the unmarked, marked and pressed images for Start, Tutorial and
        /// Credits; the fourth button's images go to the P and Q holders rather than to the button
        /// itself.
        /// </summary>
        public void LoadContent(ContentState state)
        {
            m_xMenu.Texture = state.Load<Texture2D>("Texture2D/MainMenu2");
            m_xBtnStart.IdleTex = state.Load<Texture2D>("Texture2D/MainMenuButtons/PlayGame/Unmarked");
            m_xBtnStart.HoverTex = state.Load<Texture2D>("Texture2D/MainMenuButtons/PlayGame/Marked");
            m_xBtnStart.UsedTex = state.Load<Texture2D>("Texture2D/MainMenuButtons/PlayGame/Pressed");

            m_xBtnTutorial.IdleTex = state.Load<Texture2D>("Texture2D/MainMenuButtons/Tutorial/Unmarked");
            m_xBtnTutorial.HoverTex = state.Load<Texture2D>("Texture2D/MainMenuButtons/Tutorial/Marked");
            m_xBtnTutorial.UsedTex = state.Load<Texture2D>("Texture2D/MainMenuButtons/Tutorial/Pressed");

            m_xBtnCredits.IdleTex = state.Load<Texture2D>("Texture2D/MainMenuButtons/Credits/Unmarked");
            m_xBtnCredits.HoverTex = state.Load<Texture2D>("Texture2D/MainMenuButtons/Credits/Marked");
            m_xBtnCredits.UsedTex = state.Load<Texture2D>("Texture2D/MainMenuButtons/Credits/Pressed");

            m_xPIdle.Texture = state.Load<Texture2D>("Texture2D/MainMenuButtons/Purchase/Unmarked");
            m_xPHover.Texture = state.Load<Texture2D>("Texture2D/MainMenuButtons/Purchase/Marked");
            m_xPUsed.Texture = state.Load<Texture2D>("Texture2D/MainMenuButtons/Purchase/Pressed");

            m_xQIdle.Texture = state.Load<Texture2D>("Texture2D/MainMenuButtons/Quit/Unmarked");
            m_xQHover.Texture = state.Load<Texture2D>("Texture2D/MainMenuButtons/Quit/Marked");
            m_xQUsed.Texture = state.Load<Texture2D>("Texture2D/MainMenuButtons/Quit/Pressed");
        }
        public void UnloadContent(ContentRegister content, DrawState state) { }
        /// <summary>
        /// Always calls the base with false, whatever the argument. It then removes the background,
        /// releases the button manager and any open overlay, and drops the image holders. With
        /// p_bCreateNextState true, it marks a team game, switches to TeamOptions, creates that
        /// state and returns without touching xMainMenu; otherwise xMainMenu is released and
        /// cleared.
        /// </summary>
        public override void Release(bool p_bCreateNextState)
        {
            base.Release(false);
            cGame.s_xDrawTargetScreenGui.Remove(m_xMenu);

            if (xBtnMgr != null)
            {
                xBtnMgr.Release();
                xBtnMgr = null;
            }
            if (s_xTutorial != null)
            {
                s_xTutorial.Release();
                s_xTutorial = null;
            }
            if (s_xCredits != null)
            {
                s_xCredits.Release();
                s_xCredits = null;
            }
            if (s_xQuit != null)
            {
                s_xQuit.Release();
                s_xQuit = null;
            }

            m_xPIdle = null;
            m_xPHover = null;
            m_xPUsed = null;
            m_xQIdle = null;
            m_xQHover = null;
            m_xQUsed = null;

            if (p_bCreateNextState == true)
            { 
                bTeamGame = true;
                SetState(GameState.TeamOptions, false);
                GetInstance().xTeamOptionsState.Create();
                return;
            }
            if (xMainMenu != null)
                {
                    xMainMenu.Release();
                    xMainMenu = null;
                }
            return;
        }
        /// <summary>
        /// Refreshes trial status from Guide.IsTrialMode each frame; if that call throws, the
        /// previous value stays.
        /// </summary>
        public override void Update(UpdateState p_xState)
        {
         
            try
            {
                cGame.s_bTrial = Guide.IsTrialMode;
            }
            catch
            {
              
            }
            
            // While a tutorial, credits or quit object is held, the menu neither processes buttons
            // nor calls base.Update.
            if (s_xTutorial != null)
                return;
            if (s_xCredits != null)
                return;
            if (s_xQuit != null)
                return;


            if (xBtnMgr != null)
            {
                xBtnMgr.Update(p_xState);
            }

            // Re-applied every frame so the fourth button follows trial status, for example
            // switching from Purchase to Quit once trial mode ends.
            if (cGame.s_bTrial == true)
            {
                SetPurchase();
            }
            else
            { 
                SetQuit();
            }

            base.Update(p_xState);
        }
        public override void HandleInput(UpdateState p_xState)
        {
            base.HandleInput(p_xState);
        }
        /// <summary>
        /// Turns the fourth button into a Purchase button by copying the purchase textures and
        /// resizing it to the purchase texture's width scaled from 1280. For example, a 200-pixel
        /// texture at a 1920 width gives 300, centred at X = 960 - 150 = 810 and 82% of the way
        /// down.
        /// </summary>
        public void SetPurchase()
        {
            // Does nothing when the manager is gone or empty, which includes any call after
            // Release.
            if (xBtnMgr == null || xBtnMgr.s_axBtns.Count == 0) return;
            m_xBtnQuit.IdleTex = m_xPIdle.Texture;
            m_xBtnQuit.HoverTex = m_xPHover.Texture;
            m_xBtnQuit.UsedTex = m_xPUsed.Texture;
            float fWidth = m_xPIdle.Texture.Width*cGame.s_WindowWidth/1280f;
            m_xBtnQuit.SetSize(new Vector2(fWidth, 34f * cGame.s_WindowHeight / 720f));
            m_xBtnQuit.SetPosition((int)((cGame.s_WindowWidth * 0.5f) - (fWidth * 0.5f)), (int)(cGame.s_WindowHeight * 0.82f));
        }
        /// <summary>
        /// Same steps as SetPurchase, but with the quit textures and the quit texture's width.
        /// </summary>
        public void SetQuit()
        {
            if (xBtnMgr == null || xBtnMgr.s_axBtns.Count == 0) return;
            m_xBtnQuit.IdleTex = m_xQIdle.Texture;
            m_xBtnQuit.HoverTex = m_xQHover.Texture;
            m_xBtnQuit.UsedTex = m_xQUsed.Texture;
            float fWidth = m_xQIdle.Texture.Width*cGame.s_WindowWidth/1280f;
            m_xBtnQuit.SetSize(new Vector2(fWidth, 34f * cGame.s_WindowHeight / 720f));
            m_xBtnQuit.SetPosition((int)((cGame.s_WindowWidth * 0.5f) - (fWidth * 0.5f)), (int)(cGame.s_WindowHeight * 0.82f));
        }
        /// <summary>
        /// Start Game callback: records the player, passes it to TeamOptionsState as the starting
        /// player and destroys this state with true.
        /// </summary>
        public static void StartGame(int p_iPlayer) 
        {
            GetInstance().xMainMenuState.m_iPlayerIdx = p_iPlayer;
           
            TeamOptionsState.iPlayerStarted = p_iPlayer;
            Destroy(GetInstance().xMainMenuState, true);   
        }
        /// <summary>
        /// Opening the tutorial only sets s_xTutorial; Update then pauses menu input while it is
        /// held.
        /// </summary>
        public static void Tutorial(int p_iPlayer)
        {
            GetInstance().xMainMenuState.m_iPlayerIdx = p_iPlayer;
            s_xTutorial = new Tutorial();
        }

        /// <summary>
        /// Stores the credits object with the pressing player; menu input pauses while it is held.
        /// </summary>
        public static void Credits(int p_iPlayer)
        {
            GetInstance().xMainMenuState.m_iPlayerIdx = p_iPlayer;
            s_xCredits = new Credits(p_iPlayer);
        }
        /// <summary>
        /// In trial mode the fourth button purchases instead. Otherwise Quit.s_bJustClosed consumes
        /// one press: when set, the press only clears it and no Quit object is created.
        /// </summary>
        public static void QuitGame(int p_iPlayer)
        {
            if (cGame.s_bTrial == true)
            {
                PurchaseGame(p_iPlayer);
                return;
            }

            if (Quit.s_bJustClosed == false)
            {
                GetInstance().xMainMenuState.m_iPlayerIdx = p_iPlayer;
                s_xQuit = new Quit(p_iPlayer);
            }
            else
            {
                Quit.s_bJustClosed = false;
            }
        }
        /// <summary>
        /// Opens the marketplace for the pressing player when the guide is hidden, trial is on and
        /// someone is signed in. With nobody signed in, it opens sign-in for one pane in
        /// online-only mode. If trial is already off, the button just reverts to Quit. In trial
        /// with the guide visible nothing happens, and any exception is swallowed.
        /// </summary>
        public static void PurchaseGame(int p_iPlayer)
        {
            GetInstance().xMainMenuState.m_iPlayerIdx = p_iPlayer;
            try
            {
                if (Guide.IsVisible == false && cGame.s_bTrial == true && Gamer.SignedInGamers.Count > 0)
                {
                    // The int index is cast to PlayerIndex, so 0 means PlayerIndex.One.
                    Guide.ShowMarketplace((PlayerIndex)p_iPlayer);
                }
                else if (Guide.IsVisible == false && cGame.s_bTrial == true && Gamer.SignedInGamers.Count < 1)
                {
                    Guide.ShowSignIn(1, true);
                }
                else if (cGame.s_bTrial == false)
                {
                    GetInstance().xMainMenuState.SetQuit();
                }
            }
            catch
            {
            }
        }
    }
}
