/*
 * Runs the game application on the Xen framework. It shares the running instance, camera, draw
 * targets, fonts, content registers and the four-slot player array through static fields that the
 * rest of the game reads. Start-up runs the constructor, then Initialise (camera, registers, draw
 * targets), then LoadContent, which loads fonts and the pause texture and calls Init to create the
 * players, the state machine and the splash screen. Each Update pumps gamer services and audio,
 * handles Back (restart) and Start (pause toggle) from every controller, and runs AI, entities,
 * collisions and the current state only when the game is not paused. Frame draws the world and GUI
 * targets, then rebuilds temporary text elements from cText.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroBex
{
    public class cGame : Xen.Application
    {
        /// <summary>
        /// One static GameTime instance, handed to GamerServices.Update on every Update call.
        /// </summary>
        static Microsoft.Xna.Framework.GameTime gt = new Microsoft.Xna.Framework.GameTime();

        /// <summary>
        /// Sets both the size of m_axPlayerList and the bound of every per-player loop in this
        /// class.
        /// </summary>
        private const int MAX_PLAYERS = 4;

        public static cGame Game;
        public static Xen.Input.IInput s_xInput;
        public static Microsoft.Xna.Framework.Content.ContentManager g_xContentMgr;
        private int screen_height = 720;
        private int screen_width = 1280;

        public static Xen.Camera.Camera3D s_xCamera;

        /// <summary>
        /// Publishes this instance and its UpdateManager through statics before anything else runs.
        /// The player array is allocated here, but its four slots stay null until Init fills them.
        /// </summary>
        public cGame()
        {
            Game = this;
            s_xUpdateMgr = this.UpdateManager;
            m_axPlayerList = new Player[MAX_PLAYERS]; // there is a max of 4 players
            State.s_xGame = this;
        }

        public static Xen.ContentRegister s_xContentRegister;
        public static Player[] m_axPlayerList;
        public static Xen.ContentRegister s_xGlobalContentRegister;

        public static Xen.UpdateManager s_xUpdateMgr;
        public static Xen.Graphics.DrawTargetScreen s_xDrawTargetScreen;
        public static Xen.Graphics.DrawTargetScreen s_xDrawTargetScreenGui;
        Xen.Graphics.DrawTargetScreen drawTargetText;

        public static float s_WindowWidth, s_WindowHeight;
        public static Microsoft.Xna.Framework.Graphics.SpriteFont s_xFontPlayerData;    
        public static Microsoft.Xna.Framework.Graphics.SpriteFont s_xFontHeadlines;        
        public static Microsoft.Xna.Framework.Graphics.SpriteFont s_xFontRoundStart;
        public static Microsoft.Xna.Framework.Graphics.SpriteFont s_xConsolasBold14;
        public static Microsoft.Xna.Framework.Graphics.SpriteFont s_xConsolasBold34;
        public static Microsoft.Xna.Framework.Graphics.SpriteFont s_xConsolasBold72;
        public static Microsoft.Xna.Framework.Graphics.GraphicsDevice s_xGD;

        private cText m_xExitToMainMenu;

        /// <summary>
        /// Read only by Init, to decide whether the splash screen is created at start-up.
        /// </summary>
        static private string s_sStateName = "SplashScreen";
        public static bool s_bShowEntitiesCount = false;
        public static bool s_bTrial = false;
        static private bool s_bShowStatisticsDisplay = false;

		public static bool s_bP1ControlsAllInGamePlay = false;
        public static bool s_bControlAll = false;
		public static bool bPlayIntroVideo = true;
        public static bool devcam = false;
		static private bool screen_Fullscreen = false;
		static private bool preferMultiSampling = true;


        /// <summary>
        /// Pause flag. PauseGame and UnpauseGame return early when it already holds the requested
        /// value, so repeated calls do nothing. While it is true, Update skips everything after the
        /// pause handling.
        /// </summary>
        public static bool s_bPauseEnable = false;
        public static Xen.Ex.Material.MaterialLightCollection s_xLightCollection = new Xen.Ex.Material.MaterialLightCollection(true);
        public static bool s_xQuit = false; 
       

        //debug
        Xen.Ex.Graphics2D.Statistics.DrawStatisticsDisplay stats;

        public static Xen.Ex.Graphics2D.TexturedElement s_xPauseScreen;

        public static string s_sDebugString = "";

        /// <summary>
        /// Disposes the current content register and creates a fresh one rooted at "Content", then
        /// releases timed entities. It must run after Initialise, because s_xContentRegister is
        /// dereferenced before it is replaced.
        /// </summary>
        public void NewContentRegister()
        {
            s_xContentRegister.Dispose();
            s_xContentRegister = new Xen.ContentRegister(this);
            s_xContentRegister.RootDirectory = "Content";

			Entity.ReleaseTimedEntities();
        }

        /// <summary>
        /// The statistics display is created first, because LoadContent sets its font and the GUI
        /// target adds it at the end of this method. Both steps use the same flag, so stats is
        /// non-null whenever they run.
        /// </summary>
        protected override void Initialise()
        {
            if (s_bShowStatisticsDisplay)
            {
                stats = new Xen.Ex.Graphics2D.Statistics.DrawStatisticsDisplay(UpdateManager);
            }

            // Intialise a bunch of objects
            s_xQuit = false;

            if (!devcam)
            {
                // The camera has a 65 degree field of view, a near plane of 1 and a far plane of
                // 15000. Its aspect ratio comes from the fixed screen size: 1280 / 720 ≈ 1.78.
                // When devcam is set, no camera is created here, and the draw targets below
                // receive whatever s_xCamera already holds.
                Xen.Camera.Camera3D cam = new Xen.Camera.Camera3D(new Xen.Camera.Projection(Microsoft.Xna.Framework.MathHelper.ToRadians(65), 1, 15000, ((float)screen_width / (float)screen_height)));
                s_xCamera = cam;
                CameraHandler.init();
            }

            s_xContentRegister = new Xen.ContentRegister(this);

            s_xGlobalContentRegister = new Xen.ContentRegister(this);
            // Adds the application itself to the global register as a content owner; LoadContent
            // below receives the ContentState that loads its fonts and textures.
            s_xGlobalContentRegister.Add(this);

            // The main target clears to black. The GUI target and the text target do not clear
            // colour, so they draw on top of what the main target produced.
            s_xDrawTargetScreen = new Xen.Graphics.DrawTargetScreen(s_xCamera);
            s_xDrawTargetScreen.ClearBuffer.ClearColour = Microsoft.Xna.Framework.Color.Black;

            s_xDrawTargetScreenGui = new Xen.Graphics.DrawTargetScreen(s_xCamera);
            s_xDrawTargetScreenGui.ClearBuffer.ClearColourEnabled = false;

            // The pause overlay is sized to the window dimensions stored by
            // SetupGraphicsDeviceManager. It is only added to the GUI target while the game is
            // paused.
            s_xPauseScreen = new Xen.Ex.Graphics2D.TexturedElement(new Microsoft.Xna.Framework.Vector2(s_WindowWidth, s_WindowHeight));

            drawTargetText = new Xen.Graphics.DrawTargetScreen(s_xCamera);
            drawTargetText.ClearBuffer.ClearColourEnabled = false;

            // Starts a new, empty list of collider components, used by
            // ColliderComponent.CheckCollisionAll.
            LorroBex.ColliderComponent.m_axColliderComponents = new List<LorroBex.ColliderComponent>();
            
            if (s_bShowStatisticsDisplay)
            {
                s_xDrawTargetScreenGui.Add(stats);
            }
        }

        /// <summary>
        /// Only sets a flag. Update calls Shutdown when it reaches the flag check, and that check
        /// comes after the pause return, so nothing quits while the game is paused.
        /// </summary>
        public static void QuitGame()
        {
            s_xQuit = true;

        }

        protected override bool ApplicationRequiresGamerServices
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Called from LoadContent, after the fonts have loaded. It sets up the text system with
        /// the graphics device, hooks focus loss to pausing, fills all four player slots, and then
        /// initialises the state machine.
        /// </summary>
        private void Init()
        {
            s_xGD = GamerServices.Game.GraphicsDevice;
            cText.Init(s_xGD); 
            Microsoft.Xna.Framework.GamerServices.GamerServicesDispatcher.WindowHandle = Window.Handle;

            // Deactivate
            GamerServices.Game.Deactivated += new EventHandler<EventArgs>(Game_Deactivated);

            // These slots must be filled before anything indexes m_axPlayerList, including
            // LocalNetPlayer, the restart loop in Update and GetNrOfPlayingPlayers.
            m_axPlayerList[0] = new Player(Microsoft.Xna.Framework.PlayerIndex.One);
            m_axPlayerList[1] = new Player(Microsoft.Xna.Framework.PlayerIndex.Two);
            m_axPlayerList[2] = new Player(Microsoft.Xna.Framework.PlayerIndex.Three);
            m_axPlayerList[3] = new Player(Microsoft.Xna.Framework.PlayerIndex.Four);

            LorroBex.State.Init();

            // The splash screen is only created while the starting state name is "SplashScreen"
            // and the intro flag is set.
            if (s_sStateName == "SplashScreen" && bPlayIntroVideo)
            {
                new SplashScreen("Texture2D/Splash");
            }
        }

        /// <summary>
        /// When the game loses focus, this handler will pause the game if it is in gameplay.
        /// </summary>
        void Game_Deactivated(object sender, EventArgs e)
        {
            // Focus loss pauses the game only during gameplay; PauseGame itself also ignores the
            // call if the game is already paused.
            if (State.GetGameState() == State.GameState.GamePlay)  // if-statement is for when the game is started, but DO NOT REMOVE!
            {
                PauseGame();
            }
        }

        /// <summary>
        /// Loads six fonts and the pause texture, initialises globals, then calls Init. The exit
        /// text is built last, hidden.
        /// </summary>
        protected override void LoadContent(Xen.ContentState state)
        {             
            s_xConsolasBold14 = state.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("ConsolasBold14");
            s_xConsolasBold34 = state.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("ConsolasBold34");
            s_xConsolasBold72 = state.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("ConsolasBold72");
            s_xFontPlayerData = state.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("PlayerData");
            s_xFontHeadlines = state.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Headlines");
            s_xFontRoundStart = state.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("RoundStart");
            
            if (s_bShowStatisticsDisplay)
            {
                // Reuses the ConsolasBold14 font for the statistics display; stats exists only
                // when the same flag was set in Initialise.
                stats.Font = state.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("ConsolasBold14");
            }

            s_xPauseScreen.Texture = state.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Texture2D/Pause32");

            LorroBex.Globals.InitGlobals();

            // start the game
            Init();

            m_xExitToMainMenu = new cText();
            m_xExitToMainMenu.Text = "Press Start To Resume.\n Press Back to go back to main-menu";
            // The text is centred at half the screen size, with the Y value negated. For 1280 x
            // 720 this gives (640, -360).
            m_xExitToMainMenu.Position = new Microsoft.Xna.Framework.Vector2(screen_width * 0.5f, screen_height * 0.5f * -1);
            m_xExitToMainMenu.SetVisible(false);
        }

        /// <summary>
        /// The base setup runs first and the fixed sizes are applied afterwards, so they override
        /// it. The chained assignment stores the same 720 and 1280 in s_WindowHeight and
        /// s_WindowWidth for later use, such as the pause overlay size.
        /// </summary>
        protected override void SetupGraphicsDeviceManager(Microsoft.Xna.Framework.GraphicsDeviceManager graphics, ref Microsoft.Xna.Framework.Graphics.RenderTargetUsage presentation)
        {
            base.SetupGraphicsDeviceManager(graphics, ref presentation);
                        
            s_WindowHeight = graphics.PreferredBackBufferHeight = screen_height;
            s_WindowWidth = graphics.PreferredBackBufferWidth = screen_width;
            graphics.IsFullScreen = screen_Fullscreen;
            graphics.PreferMultiSampling = preferMultiSampling;		
        }

        protected override void InitialisePlayerInput(Xen.Input.PlayerInputCollection playerInput)
        {

            // When player one uses keyboard and mouse, the mouse is not pulled back to the window
            // centre.
            if (playerInput[Microsoft.Xna.Framework.PlayerIndex.One].ControlInput == Xen.Input.ControlInput.KeyboardMouse)
            {
                playerInput[Microsoft.Xna.Framework.PlayerIndex.One].InputMapper.CentreMouseToWindow = false;
            }

            // Keyboard layout for player one: WASD drives the left stick, Enter is Start, C/V/F/G
            // are A/B/X/Y, R/T are the shoulders and E/Y are the triggers.
            playerInput[0].KeyboardMouseControlMapping.LeftStickLeft = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.A;
            playerInput[0].KeyboardMouseControlMapping.LeftStickRight = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.D;
            playerInput[0].KeyboardMouseControlMapping.LeftStickForward = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.W;
            playerInput[0].KeyboardMouseControlMapping.LeftStickBackward = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.S;
            playerInput[0].KeyboardMouseControlMapping.Start = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.Enter;
            playerInput[0].KeyboardMouseControlMapping.A = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.C;
            playerInput[0].KeyboardMouseControlMapping.B = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.V;
            playerInput[0].KeyboardMouseControlMapping.X = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.F;
            playerInput[0].KeyboardMouseControlMapping.Y = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.G;
            playerInput[0].KeyboardMouseControlMapping.LeftShoulder = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.R;
            playerInput[0].KeyboardMouseControlMapping.RightShoulder = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.T;
            playerInput[0].KeyboardMouseControlMapping.LeftTrigger = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.E;
            playerInput[0].KeyboardMouseControlMapping.RightTrigger = (Xen.Input.Mapping.KeyboardMouseControlMap)Microsoft.Xna.Framework.Input.Keys.Y;
        }

        

        /// <summary>
        /// Saves the animation playback speed before pausing animations, stops all audio and shows
        /// the overlay. Setting bDrawAll to false hides ordinary texts in Frame, but texts marked
        /// bSpecialDraw are still drawn.
        /// </summary>
        public void PauseGame()
        {
            if (s_bPauseEnable)
            {
                return;
            }

            s_bPauseEnable = true;
            Entity.SaveAnimationPlaybackSpeed();
            Entity.PauseAnimations(true);
            LorroBex.cAudioManager.GetInstance().PauseAll();
            s_xDrawTargetScreenGui.Add(s_xPauseScreen);
            cText.bDrawAll = false;
        }

        /// <summary>
        /// Reverses PauseGame: animations resume, audio resumes, the overlay is removed from the
        /// GUI target and ordinary texts are drawn again.
        /// </summary>
        public void UnpauseGame()
        {
            if (!s_bPauseEnable)
            {
                return;
            }

            s_bPauseEnable = false;
            Entity.PauseAnimations(false);
            LorroBex.cAudioManager.GetInstance().ResumeAll();
            s_xDrawTargetScreenGui.Remove(s_xPauseScreen);
            cText.bDrawAll = true;
        }

        protected override void Update(Xen.UpdateState state)
        {
            // Gamer services and audio are updated on every call, before the guide and pause
            // checks, so they keep running while the game is paused or the guide is open.
            GamerServices.Update(gt);
            LorroBex.cAudioManager.GetInstance().Update();

            // While the system guide is visible, the rest of the update is skipped. If reading
            // Guide.IsVisible throws, the exception is swallowed and the update goes on as if the
            // guide were hidden.
            try
            {
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                {
                    return;
                }
            }
            catch (System.Exception)
            { 
                // oh well continue
            }

            for (int iP = 0; iP < MAX_PLAYERS; iP++)
            {
                Xen.Input.State.InputButtons xButtons = state.PlayerInput[iP].InputState.Buttons;
                Xen.Input.State.Button state_back = xButtons.Back;
                // Releasing Back on any of the four controllers restarts the game, but only during
                // gameplay or character customisation and not while the splash is showing.
                if (state_back.OnReleased && !LorroBex.SplashScreen.s_IsSplashShowing)
                {
                    if (State.GetGameState() == State.GameState.GamePlay || State.GetGameState() == State.GameState.CharacterCustomize)
                    {
                        try
                        {
                            // The game is unpaused first, so the overlay, audio and text
                            // visibility are restored before the round variables, audio and state
                            // are reset for the restart state.
                            UnpauseGame();
                            GamePlayState.ResetRoundVariables();
                            LorroBex.BonusText.s_bReset = true;
                            LorroBex.cAudioManager.GetInstance().StopAllImmediate();
                            State.SetState(State.GameState.Restart, false);
                            State.GetInstance().xRestartState.Create();
                            LorroBex.Vibration.VibrationOffAll();

                            // All four player slots are reset, whether or not they were playing.
                            // Any exception in this sequence is swallowed, so a partial restart
                            // goes unreported.
                            for (int i = 0; i < MAX_PLAYERS; i++)
                            {
                                m_axPlayerList[i].ResetAllValues();
                            }
                        }
                        catch (System.Exception)
                        {
                            // Something very bad if the game crashed here..
                        }
                    }
                }
            }

            // pause or resume the game
            if (LorroBex.State.GetGameState() == LorroBex.State.GameState.GamePlay)
            {
                // Only slots marked bPlaying can toggle the pause, and each Start release toggles
                // it once. If players one and two both release Start in the same frame, the first
                // call pauses and the second unpauses.
                for (int i = 0; i < MAX_PLAYERS; i++)
                {
                    if (m_axPlayerList[i].bPlaying)
                    {
                        if (state.PlayerInput[i].InputState.Buttons.Start.OnReleased)
                        {
                            if (!s_bPauseEnable)
                            {
                                cGame.Game.PauseGame();
                            }
                            else
                            {
                                cGame.Game.UnpauseGame();
                            }
                        }
                    }
                }
            }

            // While paused, AI, the quit check, entity updates, collision checks and the state
            // update are all skipped.
            if (s_bPauseEnable)
            {
                return;
            }

            // Order matters here: AI bypass runs first, then entities move, then collisions are
            // tested on the new positions, and the current state updates last.
            LorroBex.AIComponent.StateBypass(state);
         
            if (s_xQuit)
            {
               // There is no return after Shutdown, so entities, collisions and the current state
               // still update during this call.
               Shutdown();
            }

            Entity.UpdateAll(state);
            LorroBex.ColliderComponent.CheckCollisionAll();
            LorroBex.State.GetState().Update(state);
        }

        /// <summary>
        /// The world target is drawn first, then the GUI target over it, then the text target.
        /// </summary>
        protected override void Frame(Xen.FrameState state)
        {
            // Call draw on the main draw target
            s_xDrawTargetScreen.Draw(state);
            s_xDrawTargetScreenGui.Draw(state);

            //TextStuff
            List<Xen.Ex.Graphics2D.TextElement> ListToClear = new List<Xen.Ex.Graphics2D.TextElement>(); //to avoid disapering text...

            foreach (cText cText in cText.s_axTexts)
            {
                if (cText.Font != null)
                {
                    // The condition reads as bSpecialDraw || (bDraw && bDrawAll), because && binds
                    // tighter. While paused bDrawAll is false, so only special texts get an
                    // element.
                    if (cText.bSpecialDraw || cText.bDraw && cText.bDrawAll)
                    {
                        // A new text element is built from each visible cText on every frame. It
                        // is added to the text target only for this draw.
                        Xen.Ex.Graphics2D.TextElement s_xTextel = new Xen.Ex.Graphics2D.TextElement();
                        s_xTextel.AlphaBlendState = Xen.Graphics.AlphaBlendState.Additive;
                        s_xTextel.Font = cText.Font;
                        s_xTextel.Position = new Microsoft.Xna.Framework.Vector2(cText.Position.X, cText.Position.Y);
                        s_xTextel.Text.SetText(cText.Text);
                        s_xTextel.Colour = cText.Color;
                        ListToClear.Add(s_xTextel);
                        drawTargetText.Add(s_xTextel);
                    }
                }
            }
            drawTargetText.Draw(state);

            //never remove this!!, it will cause problems...
            for (int i = ListToClear.Count-1; i >= 0; i--)
            {                
                // Every element added this frame is removed again after drawing. This stops the
                // text target from piling up a copy of each text every frame.
                drawTargetText.Remove(ListToClear.ElementAt(i));                
            }
            ListToClear.Clear();
        }



        /// <summary>
        /// Counts slots whose player is marked playing and whose AI component is disabled. For
        /// example, with players one and two human and playing, player three playing with AI
        /// enabled and player four not playing, the result is 2. Each player must have an
        /// AIComponent, because the result of GetComponent is cast and dereferenced.
        /// </summary>
        public static int GetNrOfPlayingPlayers()
        {
            int i_nrOfPlayingPlayers=0;
            for (int i = 0; i < MAX_PLAYERS; i++)
            {
                if (!((AIComponent)m_axPlayerList[i].GetComponent(LorroBex.ComponentType.AIComponent)).bEnabled && m_axPlayerList[i].bPlaying)
                {
                    i_nrOfPlayingPlayers++;
                }
            }
            return i_nrOfPlayingPlayers;
        }
    }
}
