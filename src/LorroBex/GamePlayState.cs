/*
 * Runs one timed round of the match: Create sets up the level, players, round texts and music,
 * Update counts the round clock down, and Release or ScoreboardIsDown tears it all down. Round
 * progress lives in static fields that the scoreboard step and the next round read, and
 * ResetRoundVariables puts them back to round 1 of 2. When the clock reaches fRoundTime,
 * RoundUpdate either advances iRoundCount or marks the game finished, then switches to the
 * ScoreBoard state and creates it. The class reads and writes the four entries of
 * cGame.m_axPlayerList and the music entities held on State.GetInstance(), so those must exist
 * before Create runs.
 */
using System;
using Xen;
using Microsoft.Xna.Framework;
using Xen.Graphics;
using Microsoft.Xna.Framework.Input;
using Xen.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace LorroBex
{
	/// <summary>
	/// A State subclass that is also an IContentOwner, but both content methods are empty, so all
	/// of its setup happens in Create.
	/// </summary>
	public class GamePlayState : State, IContentOwner
	{
		//Record number of Rounds and indicator to see if played out. 
		public static Int32 iRoundLimit; 
		/// <summary>
		/// One-based number of the round being played. RoundUpdate compares it with iRoundLimit to
		/// decide whether the round that just ended was the last one.
		/// </summary>
		public static Int32 iRoundCount;
		public static bool bRoundDone;
		public static bool bGameDone;
		/// <summary>
		/// Length of a round in seconds. Every countdown threshold in RoundUpdate is measured back
		/// from this value.
		/// </summary>
		private float fRoundTime = 120f;
		public static bool bEnableTime = true;
		// Tip of the Day (Trial Version only)
		private GameTips m_xGameTips;
		
		//Timers for Rounds
		private float m_fRoundTimeTick;
		/// <summary>
		/// Set only when the final round ends, together with bRoundDone and bGameDone.
		/// </summary>
		public static bool bLastRound = false;
		
		//Content!
		private cLevel m_xLevel;
		private cText m_xRoundText;
		private cText m_xRoundTimeTickText;
        private cText m_xRoundStartText;


		//Disabler
		public bool bEnabled = false;
		/// <summary>
		/// The next whole second the countdown will display. Create seeds it and RoundUpdate lowers
		/// it by one each time a display is refreshed.
		/// </summary>
		private int iToStringFix;
		private bool bToStringFix;
		
		/// <summary>
		/// The constructor calls the static reset, so cGame.m_axPlayerList must already hold four
		/// players, each with an ability component.
		/// </summary>
		public GamePlayState()
		{
			bEnabled                                                                                                = true;
			ResetRoundVariables();
		}
		
		#region Content Methods
		public void LoadContent(ContentState state)
		{
		}
		public void UnloadContent(ContentRegister content, DrawState state)
		{
		}
		#endregion
		
		public override void Create()
		{
			base.Create();
			// Only players flagged as playing get their controls turned on; Release and
			// ScoreboardIsDown turn all four back off.
			for (int i = 0; i < 4; ++i)
			{
				if (cGame.m_axPlayerList[i].bPlaying)
				{
					//do not toggle control actions if the player is not playing, even if the
					//game was initialized properly for it to be using or viewing the controls.
					cGame.m_axPlayerList[i].Enabled = true; 
				}
			}
			
			bRoundDone = false;
			m_fRoundTimeTick = 0.0f;

			//setup new text for rounds 
			m_xRoundText = new cText();
			m_xRoundTimeTickText = new cText();
			// With the defaults after a reset, this reads "Round 1 of 2".
			m_xRoundText.Text = "Round " + iRoundCount.ToString() + " of " + iRoundLimit.ToString();
			// At creation the tick is 0, so this shows "Time left: 120" for the default round
			// length.
			m_xRoundTimeTickText.Text = "Time left: " + (Convert.ToInt16(fRoundTime- m_fRoundTimeTick)).ToString();
			// The text is centred on the screen: with a 1280-wide window and text 200 wide, x =
			// 640 - 100 = 540. The y value is a negative fraction of the window height.
			m_xRoundText.Position = new Vector2(cGame.s_WindowWidth * .50f - m_xRoundText.Size.X * .50f, cGame.s_WindowHeight * -.050f);
			// The timer text sits directly above the round text, its height plus 2 units higher.
			m_xRoundTimeTickText.Position = new Vector2(cGame.s_WindowWidth * .50f - m_xRoundTimeTickText.Size.X * .50f, m_xRoundText.Position.Y - m_xRoundText.Size.Y - 2);
			
			m_xRoundText.Color = new Color(1.0f,0.69f,0.35f);
			m_xRoundTimeTickText.Color = new Color(1.0f,0.69f,0.35f);

            m_xRoundStartText = new cText();
            m_xRoundStartText.Font = cGame.s_xFontRoundStart;
            m_xRoundStartText.Color = new Color(1.0f, 0.69f, 0.35f);


			//Level
			LevelInfo xLevelInfo;

			xLevelInfo.fWidth 		= 5;
			xLevelInfo.fHeight 		= 4;
			xLevelInfo.fCenterWidth = 3;
			xLevelInfo.fCenterHeight= 2;

			m_xLevel = new cLevel(xLevelInfo);
			m_xLevel.init();

			// All four slots get a start position whether or not they are playing; only the loop
			// below starts the players who are.
			cGame.m_axPlayerList[0].setStartPos();
			cGame.m_axPlayerList[1].setStartPos();
			cGame.m_axPlayerList[2].setStartPos();
			cGame.m_axPlayerList[3].setStartPos();

			for (int i = 0; i < 4; i++)
			{
				if( cGame.m_axPlayerList[i].bPlaying )
					cGame.m_axPlayerList[i].playerStart();
				
				//Now ring
				if ( cGame.m_axPlayerList[i].m_xPlayerRing != null )
				{
                    cGame.m_axPlayerList[i].m_xPlayerRing.Release();
                    cGame.m_axPlayerList[i].m_xPlayerRing = new PlayerRing(cGame.m_axPlayerList[i]);
					cGame.m_axPlayerList[i].m_xPlayerRing.SetTexColor(cGame.m_axPlayerList[i].xPlayerData.xColor);
				}
				if (cGame.m_axPlayerList[i].PlayerAbilityComponent != null)
            	{
               	 	// The shield entity is rebuilt from the stored shield data, after the previous
               	 	// entity, if any, has been released.
               	 	if (cGame.m_axPlayerList[i].PlayerAbilityComponent.Shield.m_xShieldEntity != null)
                    	cGame.m_axPlayerList[i].PlayerAbilityComponent.Shield.m_xShieldEntity.Release();

                	cGame.m_axPlayerList[i].PlayerAbilityComponent.Shield.m_xShieldEntity = new ShieldEntity(cGame.m_axPlayerList[i], cGame.m_axPlayerList[i].PlayerAbilityComponent.Shield.xShieldData);
            	}
			}
			//BGM
            State.GetInstance().m_xBGM = new Entity();
            State.GetInstance().m_xBGM.AddComponent(new AudioComponent(State.GetInstance().m_xBGM, false));
            State.GetInstance().m_xBGM.Audio.PlayCue("BGMLoop", true);

            State.GetInstance().xBGMSD = new Entity();
            State.GetInstance().xBGMSD.AddComponent(new AudioComponent(State.GetInstance().xBGMSD, false));

			// Places the audio listener 360 units to the negative x side of the world centre.
			cAudioManager.GetInstance().m_alListener.Position = cLevel.s_xWorldBounds.vCenter + new Vector3(-360,0,0);

            // Instantiate Game Tip Component (Trial ONLY)
            if (cGame.s_bTrial)
                m_xGameTips = new GameTips();


            // Exceptions from the gamer-services presence update are swallowed, so a failure there
            // cannot stop the round from being set up.
            try
            {
                foreach (SignedInGamer sg in Gamer.SignedInGamers)
                {
                    sg.Presence.PresenceMode = GamerPresenceMode.Paused;
                }
            }
            catch (Exception)
            {
            }

            // The big start banner reads "FINAL ROUND" on the last round and "ROUND n" otherwise,
            // centred like the other texts.
            if (iRoundCount == iRoundLimit)
            {
                //final round
                m_xRoundStartText.Text = "FINAL ROUND";
                m_xRoundStartText.Position = new Vector2(cGame.s_WindowWidth * .50f - m_xRoundStartText.Size.X * .50f, cGame.s_WindowHeight * -.40f);

            }
            else
            {
                m_xRoundStartText.Text = "ROUND " + iRoundCount;
                m_xRoundStartText.Position = new Vector2(cGame.s_WindowWidth * .50f - m_xRoundStartText.Size.X * .50f, cGame.s_WindowHeight * -.40f);
                
            }


            //Round
            m_xRoundText.Position = new Vector2(cGame.s_WindowWidth * .50f - m_xRoundText.Size.X * .50f, cGame.s_WindowHeight * -.050f);
            // The round texts are placed again at the end of Create, using the same formulas as
            // above.
            m_xRoundTimeTickText.Position = new Vector2(cGame.s_WindowWidth * .50f - m_xRoundTimeTickText.Size.X * .50f, m_xRoundText.Position.Y - m_xRoundText.Size.Y - 2);

            // With the default 120-second round this seeds the countdown at 119: the first
            // displayed second below the 120 shown at creation.
            iToStringFix = ((int)fRoundTime) - 1;

		}
		

		
		/// <summary>
		/// Turns off every player's controls and releases each object this state created. Fields
		/// are nulled after release, so calling it again skips objects that are already gone.
		/// </summary>
		public override void Release(bool p_bCreateNextState)
		{
			base.Release(false);
		
			//Disable normal functionality in controls
			for (var index = 0; index < 4; index++)
			{
				cGame.m_axPlayerList[index].Enabled = false;
			}
			
			//Level Content Destruction:
			if(m_xLevel != null)
			{
				m_xLevel.Release();
				m_xLevel = null;
			}
			if (m_xRoundText != null)
			{
				m_xRoundText.Release();
				m_xRoundText = null;
			}
			if (m_xRoundTimeTickText != null)
			{
				m_xRoundTimeTickText.Release();
				m_xRoundTimeTickText = null;
			}
			if (m_xRoundStartText != null)
			{
				m_xRoundStartText.Release();
				m_xRoundStartText = null;
			}
			if(m_xGameTips != null)
			{
				m_xGameTips.Release();
				m_xGameTips = null;
			}

            if (State.GetInstance().m_xBGM != null)
            {
                State.GetInstance().m_xBGM.Release();
                State.GetInstance().m_xBGM = null;
            }

            if (State.GetInstance().xBGMSD != null)
            {
                State.GetInstance().xBGMSD.Release();
                State.GetInstance().xBGMSD = null;
            }

            // Removes all lights from the shared light collection, including lights that the level
            // added.
            if (cGame.s_xLightCollection != null)
            {
                cGame.s_xLightCollection.RemoveAllLights();
			}
		}
		
		
        /// <summary>
        ///     The update method simply defers the update to the base state handler.
        /// </summary>
        /// <param name="p_xState"></param>
        public override void Update( UpdateState p_xState )
        {
			// The base update runs before the round clock, so RoundUpdate sees this frame's
			// base-state changes.
			base.Update ( p_xState );
			RoundUpdate(p_xState);
        }
		/// <summary>
        ///     Pauses the game when an active controller disconnects and updates the players' button input.
        /// </summary>
        /// <param name="p_xState"></param>
		public override void HandleInput(UpdateState p_xState)
		{
			base.HandleInput(p_xState);
			// Only controllers marked active are checked. The first one found disconnected is
			// marked inactive and pauses the game, and the loop stops there, so one call pauses at
			// most once.
			for (int i = 0; i < 4; i++)
			{
				if ( s_bControllerActive[i] == true )
				{
					GamePadState xState = new GamePadState();
					p_xState.GetGamePadState(i, out xState);
					if (xState.IsConnected == false)
					{
						s_bControllerActive[i] = false;
						cGame.Game.PauseGame();
						break;
					}
				}
			}
			// Passes the state's bEnabled flag to every existing player's button layout, then
			// updates that layout with this frame's input.
			for(int i = 0; i < 4; i++)
			{
				
				if ( cGame.m_axPlayerList[i] != null )
				{
					cGame.m_axPlayerList[i].BtnLayout.bEnabled = bEnabled;
					cGame.m_axPlayerList[i].BtnLayout.Update(cGame.m_axPlayerList[i], p_xState);
				}
			}
			
		}
		
		/// <summary>
		/// Puts the match back to its start: round 1 of a two-round limit, all flags cleared and
		/// every controller marked inactive. It also rebuilds each player's data, and the value
		/// that remains is the one returned by GetAbilityLevels.
		/// </summary>
		public static void ResetRoundVariables()
		{
			bRoundDone                                                                                              = false;
			bGameDone                                                                                               = false;
			bLastRound                                                                                              = false;
			iRoundLimit                                                                                             = 2;
			iRoundCount                                                                                             = 1;			
			
			for (int i = 0; i < 4; i++) 
			{  
                //required to be false
                s_bControllerActive[i]                                                                              = false;

				cGame.m_axPlayerList[i].xPlayerData                                                                 = new PlayerData();
                
				cGame.m_axPlayerList[i].xPlayerData.iAbilityPoints                                                  = Player.iAbilityStartPoints;
				
				//Start rounds to be equally balanced
				cGame.m_axPlayerList[i].xPlayerData                                                                 = cGame.m_axPlayerList[i].PlayerAbilityComponent.GetAbilityLevels();

			}
			
		}
		
		/// <summary>
		/// Advances the round clock once per update and drives the on-screen countdown. It does
		/// nothing while the texts are gone, for example after ScoreboardIsDown, or while
		/// bEnableTime is false.
		/// </summary>
		private void RoundUpdate(UpdateState p_xState)
		{
			if (m_xRoundText == null || m_xRoundTimeTickText == null || !bEnableTime)
				return;

			// The round has run out. The tick is reset, the texts are hidden and first blood is
			// re-armed, then control passes to the scoreboard. The early return means the tick is
			// not advanced on this frame.
			if (m_fRoundTimeTick >= fRoundTime)
			{
				m_fRoundTimeTick = 0.0f;

				m_xRoundText.bDraw = false;
				m_xRoundTimeTickText.bDraw = false;
				m_xRoundStartText.bDraw = false;
				
                //reactivate first blood
                Player.s_xFirstBlood = false;

                // With the default limit of 2, the end of round 1 raises iRoundCount to 2. The end
                // of round 2 matches the limit and marks the whole game done.
                if (iRoundCount == iRoundLimit)
                {
                    bRoundDone = true;
                    bGameDone = true;
                    bLastRound = true;
                    State.SetState(State.GameState.ScoreBoard, false);
                    State.GetInstance().xScoreBoardState.Create();

                }
                else
                {
                    // Movement values are reset only for players who are playing, and only between
                    // rounds.
                    for (int i = 0; i < 4; i++)
                    {
                        if (cGame.m_axPlayerList[i].bPlaying == true)
                        {
                            cGame.m_axPlayerList[i].Move.ResetAllValues();
                        }
                    }
                    //Game In Progress - No Root CHangE!
                    bRoundDone = true;
                    iRoundCount++;
                    State.SetState(State.GameState.ScoreBoard, false);
                    State.GetInstance().xScoreBoardState.Create();
                }
                
				return;
			}
			else
			{
				m_xRoundText.bDraw = true;
				m_xRoundTimeTickText.bDraw = true;
                m_xRoundStartText.bDraw = true;
				bToStringFix = false;
				// This refreshes the timer text once per whole second. At tick 1.01, (int)(120 -
				// 1.01) = 118 is below 119, so the text shows 119 and the counter drops to 118.
				// The next refresh happens once the tick passes 2.
				if(((int)(fRoundTime - m_fRoundTimeTick) < iToStringFix))
				{
					m_xRoundTimeTickText.Text 	= "Time left: " + (iToStringFix).ToString();
					bToStringFix = true;
				}
				// The "ROUND n" banner is visible only for the first three seconds of the round.
				if (m_fRoundTimeTick >= 3.0f)
				{
					m_xRoundStartText.bDraw = false;
				}
                // In the last five seconds the banner comes back and shows the same whole-second
                // countdown in its large font, re-centred for each new number.
                if (m_fRoundTimeTick >= fRoundTime - 5.0f)
                {
                    m_xRoundStartText.bDraw = true;

                    if (fRoundTime - m_fRoundTimeTick < iToStringFix)
                    {
                        m_xRoundStartText.Text = iToStringFix.ToString();
                        m_xRoundStartText.Position = new Vector2(cGame.s_WindowWidth * .50f - m_xRoundStartText.Size.X * .50f, cGame.s_WindowHeight * -.40f);
                        bToStringFix = true;
                    }
                }
                // The counter is lowered at most once per frame, even when both the timer text and
                // the banner were refreshed.
                if (bToStringFix)
                    iToStringFix--;
				// From six seconds before the end, each update asks the music entity to play the
				// countdown cue.
				if (m_fRoundTimeTick >= (fRoundTime - 6.0f))
				{
					State.GetInstance().m_xBGM.Audio.PlayCue("BGMCountdown", false);
				}
				//countdown! Moved to scoreboard. but activator here

			}
			// The tick grows by real elapsed seconds, so the round length does not depend on frame
			// rate.
			m_fRoundTimeTick											+= p_xState.DeltaTimeSeconds;
		}
		/// <summary>
		/// Tears down the round HUD, the tips, and the level's two light drones when the scoreboard
		/// comes down, and disables all player controls. The level itself is kept.
		/// </summary>
		public void ScoreboardIsDown()
		{
			m_xRoundText.bDraw 											= false;
			m_xRoundTimeTickText.bDraw 									= false;
			if (m_xRoundText != null)
			{
				m_xRoundText.Release();
				m_xRoundText = null;
			}
			if (m_xRoundTimeTickText != null)
			{
				m_xRoundTimeTickText.Release();
				m_xRoundTimeTickText = null;
			}
			if (m_xRoundStartText != null)
			{
				m_xRoundStartText.Release();
				m_xRoundStartText = null;
			}
			if(m_xGameTips != null)
			{
				m_xGameTips.Destroy();
				m_xGameTips = null;
			}
			if(m_xLevel.m_xLevelMisc.lightDrone1 != null)
			{
				m_xLevel.m_xLevelMisc.lightDrone1.Destroy();
			}
			if(m_xLevel.m_xLevelMisc.lightDrone2 != null)
			{
				m_xLevel.m_xLevelMisc.lightDrone2.Destroy();
			}

			//Disable normal functionality in controls
			for (var index = 0; index < 4; index++)
			{
				cGame.m_axPlayerList[index].Enabled = false;
			}
		}
		
	}
}
