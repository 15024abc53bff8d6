/*
 * Base class for the game's screen states, and a static registry holding one object per concrete
 * state. Init builds the singleton once with every state object. GetState maps the current
 * GameState value to its object, and SetState switches the value, optionally releasing the
 * outgoing state first. The base Update drives the camera, polls input and then performs any
 * release queued through Destroy. This lets a state ask to be torn down without releasing itself
 * mid-call. HandleInput keeps a shared flag saying whether any of the four pads gave input this
 * frame.
 */
using Xen;

namespace LorroBex
{
    public class State
    {
        /// <summary>
        /// Size has no state object, so GetState returns null while it is the current value.
        /// </summary>
        public enum GameState
        {
            None = 0,
            MainMenu,
            TeamOptions,
            CharacterCustomize,
            GamePlay,
            ScoreBoard,
            SuddenDeath,
            Restart,
            Size,
            GamePlaySetting,
            LoadScreen,
            EndScreen,
            InitNet,
            CreateNet,
            FindNet
        };

        /// <summary>
        /// Sizes both the controller flag array and the input polling loop.
        /// </summary>
        private const int MAX_PLAYERS = 4;

        public static cGame s_xGame;

        public State.GameState xGameState;

        /// <summary>
        /// Indexed 0 to 3 by controller slot.
        /// </summary>
        public static bool[] s_bControllerActive = new bool[MAX_PLAYERS] {false, false, false, false};
        /// <summary>
        /// Recomputed by HandleInput on every base Update.
        /// </summary>
        public static bool s_bAnyInputFromControllerThisFrame = false;

        private static State m_xInstance;

        public NoneState xNoneState;
        public MainMenuState xMainMenuState;
        public CharacterCustomizeState xCharacterCustomizeState;
        public GamePlaySettingState xGamePlaySettingState;
        public LoadScreenState xLoadScreenState;
        public GamePlayState xGamePlayState;
        public ScoreBoardState xScoreBoardState;
        public EndScreenState xEndScreenState;
        public RestartState xRestartState;
        public InitNetState xInitNetState;
        public CreateNetState xCreateNetState;
        public FindNetState xFindNetState;
        public SuddenDeathState xSuddenDeathState;
        public TeamOptionsState xTeamOptionsState;
        public Entity m_xBGM;
        public Entity xBGMSD;

        public static bool s_bShowStompCount;
        public State() { }

        public static void Init()
        {
            // Repeat calls return early, so controller flags and state objects are only reset the
            // first time.
            if (m_xInstance != null)
                return;

            //Controllers Going Inactive 
            s_bControllerActive[0] = false;
            s_bControllerActive[1] = false;
            s_bControllerActive[2] = false;
            s_bControllerActive[3] = false;

            // Every concrete state object is built here, up front, and reused for every later
            // switch.
            m_xInstance = new State();
            m_xInstance.xGameState = GameState.None;
            m_xInstance.xNoneState = new NoneState();
            m_xInstance.xMainMenuState = new MainMenuState();
            m_xInstance.xCharacterCustomizeState = new CharacterCustomizeState();
            m_xInstance.xGamePlaySettingState = new GamePlaySettingState();
            m_xInstance.xLoadScreenState = new LoadScreenState();
            m_xInstance.xGamePlayState = new GamePlayState();
            m_xInstance.xScoreBoardState = new ScoreBoardState();
            m_xInstance.xEndScreenState = new EndScreenState();
            m_xInstance.xRestartState = new RestartState();
            m_xInstance.xInitNetState = new InitNetState();                         
            m_xInstance.xCreateNetState = new CreateNetState();                     
            m_xInstance.xFindNetState = new FindNetState();   
            m_xInstance.xSuddenDeathState = new SuddenDeathState();
            m_xInstance.xTeamOptionsState = new TeamOptionsState();
        }

        public static State GetInstance()
        {
            Init();

            return m_xInstance;
        }

        public static void SetState(State.GameState p_xGameState, bool p_bReleasePrevious)
        {
            // GetState reads m_xInstance directly, so Init or GetInstance must have run before
            // SetState, or this throws.
            if (GetState() != null)
            {
                // The outgoing state always gets Release(false), unlike the deferred Destroy path,
                // which forwards its own flag.
                if (p_bReleasePrevious)
                    GetState().Release(false);
            }

            // Only the enum value changes. The new state's Create is not called here.
            m_xInstance.xGameState = p_xGameState;
        }

        public static State GetState()
        {
            // Each GameState value maps to exactly one state field, so the order of the tests does
            // not matter.
            if (m_xInstance.xGameState == GameState.None)
                return m_xInstance.xNoneState;
            else if (m_xInstance.xGameState == GameState.MainMenu)
                return m_xInstance.xMainMenuState;
            else if (m_xInstance.xGameState == GameState.CharacterCustomize)
                return m_xInstance.xCharacterCustomizeState;
            else if (m_xInstance.xGameState == GameState.GamePlaySetting)
                return m_xInstance.xGamePlaySettingState;
            else if (m_xInstance.xGameState == GameState.LoadScreen)
                return m_xInstance.xLoadScreenState;
            else if (m_xInstance.xGameState == GameState.GamePlay)
                return m_xInstance.xGamePlayState;
            else if (m_xInstance.xGameState == GameState.ScoreBoard)
                return m_xInstance.xScoreBoardState;
            else if (m_xInstance.xGameState == GameState.SuddenDeath)
                return m_xInstance.xSuddenDeathState;
            else if (m_xInstance.xGameState == GameState.EndScreen)
                return m_xInstance.xEndScreenState;
            else if (m_xInstance.xGameState == GameState.Restart)
                return m_xInstance.xRestartState;
            else if (m_xInstance.xGameState == GameState.InitNet)
                return m_xInstance.xInitNetState;
            else if (m_xInstance.xGameState == GameState.CreateNet)
                return m_xInstance.xCreateNetState;
            else if (m_xInstance.xGameState == GameState.FindNet)
                return m_xInstance.xFindNetState;
            else if (m_xInstance.xGameState == GameState.TeamOptions)
                return m_xInstance.xTeamOptionsState;

            return null;
        }

        public static State.GameState GetGameState()
        {
            // Goes through GetInstance, so this is safe to call before Init.
            return GetInstance().xGameState;
        }

        public virtual void Create()
        {
        }

        public virtual void Update(Xen.UpdateState p_xState)
        {
            // Order matters: camera first, then input, then the queued release, so a release
            // requested during input handling happens later in the same frame.
            CameraHandler.Update(p_xState);
            HandleInput(p_xState);

            if (xToDestroy != null)
            {
                // The queue is cleared right after the release so it runs once, and the flag is
                // reset for the next request.
                xToDestroy.Release(bToDestroyCreateNext); xToDestroy = null;
                bToDestroyCreateNext = false;
            }
        }

        public virtual void HandleInput(Xen.UpdateState p_xState)
        {
            for (int i = 0; i < MAX_PLAYERS; i++)
            {
                // Buttons count only on the frame they are pressed. Triggers count at half pull or
                // more, and any non-zero stick axis counts.
                if (p_xState.PlayerInput[i].InputState.Buttons.A.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.B.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.Back.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.DpadDown.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.DpadLeft.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.DpadRight.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.DpadUp.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.LeftShoulder.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.LeftStickClick.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.RightShoulder.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.RightStickClick.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.Start.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.X.OnPressed
                    || p_xState.PlayerInput[i].InputState.Buttons.Y.OnPressed
                    || p_xState.PlayerInput[i].InputState.Triggers.LeftTrigger >= 0.5
                    || p_xState.PlayerInput[i].InputState.Triggers.RightTrigger >= 0.5
                    || p_xState.PlayerInput[i].InputState.ThumbSticks.LeftStick.X != 0
                    || p_xState.PlayerInput[i].InputState.ThumbSticks.LeftStick.Y != 0
                    || p_xState.PlayerInput[i].InputState.ThumbSticks.RightStick.X != 0
                    || p_xState.PlayerInput[i].InputState.ThumbSticks.RightStick.Y != 0)
                {
                    // The loop stops at the first active controller: if pad 3 presses A, the loop
                    // breaks at i = 2 with the flag true. Only when no pad gives input does the
                    // last else leave it false.
                    s_bAnyInputFromControllerThisFrame = true;
                    break;
                }
                else
                {
                    s_bAnyInputFromControllerThisFrame = false;
                }
            }
        }

        public virtual void Release(bool p_bCreateNextState)
        {
        }

        /// <summary>
        /// A single slot: a second Destroy before the next Update overwrites the first request.
        /// </summary>
        public static State xToDestroy;
        public static bool bToDestroyCreateNext;

        public static void Destroy(State p_xState, bool p_bCreateNextState)
        {
            // Only queues the request. The base Update performs the release.
            xToDestroy = p_xState; bToDestroyCreateNext = p_bCreateNextState;
        }
    }
}
