/*
 * A per-player join and setup menu for up to four slots: each instance drives a rotating 3D Tribox
 * mesh whose state steps through None, Character, Ability, BtnLayout and Ready, plus 2D GUI panels
 * laid out as fractions of the window for its slot. The constructor picks a colour, builds and
 * positions the panels, registers for LoadContent and slides the mesh to its stop position. Each
 * Update reads the Btn* flags set by the caller, turns the box, raises or lowers ability levels
 * against a point budget, and writes the results back into cGame.m_axPlayerList. UpdVisible then
 * shows only the panels for the current state. The static flags are shared by all four instances.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xen;
using Xen.Ex.Graphics2D;
using Xen.Graphics;

namespace LorroBex
{
	public class CharacterScene : Entity, IContentOwner
	{
		/// <summary>
		/// Only the X and Z of the vector built from the start Y are carried into m_vStopPosition;
		/// the stop Y replaces it.
		/// </summary>
		const float fSTART_POS_Y = 500f;
		const float fSTOP_POS_Y = -25f;
		/// <summary>
		/// Shared by all instances and reset to false by every constructor. While true, Update
		/// skips all input and only refreshes visibility, and the Ready face shows "Ready" instead
		/// of "Waiting...".
		/// </summary>
		public static bool bAllReady = false;
		/// <summary>
		/// Set outside this class; until it is true, Update hides every panel and returns before
		/// reading any input.
		/// </summary>
		public static bool bCustomizeSceneCameraDone = false;
		private Vector3 m_vStopPosition;
		
		/// <summary>
		/// Spent by one when a NextLevel call returns true, refunded by one when a PreviousLevel
		/// call returns true, and copied into the player's xPlayerData at the end of every full
		/// Update.
		/// </summary>
		public int m_iAbilityPoints;
		//********************************************************************
		private int m_iPlayerIdx = 0;//varje CharacterScene per spelare har 1 för varje spelare (4tot) för att använda index i spelarlistan
		/// <summary>
		/// When true, only the Ability and Ready faces can be reached. The constructor clears it if
		/// the player was not playing.
		/// </summary>
		private bool m_bBetweenRounds = false;//om det ska visas fler element då man byter karaktär
		/// <summary>
		/// Static, so team-game scenes share it: the first one whose team is neither Red nor Blue
		/// takes green and later ones take yellow. Release resets it.
		/// </summary>
		private static bool bGreenUsed = false;
		//********************************************************************
		public enum TriActiveState:int
		{
			None,
			Character,
			Ability,
			BtnLayout,
			Ready,
			// last
			Size
		}
		//********************************************************************
		public ResBarOnePosScene xCharacterResBarScene;
		public ResBarOnePosScene xBtnLayoutResBarScene;
		public ResBarOnePosScene xReadyResBarScene;
		//********************************************************************
		//********************************************************************static textures!!
		private System.Collections.Generic.List<Texture2D> m_TexCharacter;
		private System.Collections.Generic.List<Texture2D> m_TexBtnLayout;
		private System.Collections.Generic.List<Texture2D> m_TexReady;

		private cResourceBar m_xPlayerActiveBar;// i botten (grafen)
		private Texture2D m_xTexPlayerActive;
		private cText m_xPlayerActiveText;// i botten ("Character", "Choose skills")
		private cText[] m_xAbilityInfoText;
		private cText[] m_xAbilityInfoLabelText;
		private cText m_xAbilityPointsText;
		private SpriteFont m_xFont;
		
		//********************************************************************
		// set this
		public bool BtnSpinTriBoxNext;
		public bool BtnSpinTriBoxPrevious;
		public bool BtnGuiObjectNext;
		public bool BtnGuiObjectPrevious;
		public bool BtnGuiPropertyNext;
		public bool BtnGuiPropertyPrevious;
		public bool BtnReady;
		//********************************************************************
		public Color xColor;
		public bool bPlayerActive;
		//********************************************************************
		private Vector2 m_vSizeActiveLight;
		//********************************************************************
		public TriActiveState xTriActiveState = TriActiveState.None;
		/// <summary>
		/// Update advances the state only while its int value is below this bound. With 4, the
		/// state can step up to Ready; with 3, the last step is from Ability.
		/// </summary>
		private int m_iTriActiveStateMax;//endast för decrementera, inte för att inkrementera
		/// <summary>
		/// Update steps back only while the state is above this bound. With 2, the player cannot
		/// leave Ability towards BtnLayout or None.
		/// </summary>
		private int m_iTriActiveStateMin;
		/// <summary>
		/// Index of the selected skill, kept in 0..4 by Update: 0 melee, 1 missile, 2 shield, 3
		/// dash, 4 remote mine.
		/// </summary>
		private int m_iActiveSkill = 0;
		//********************************************************************
		//synliga tillgängliga skillnivåer
		private TexturedElement m_TexMissile;
		private TexturedElement m_TexMelee;
		private TexturedElement m_TexRemoteMine;
		private TexturedElement m_TexShield;
		private TexturedElement m_TexDash;
		/// <summary>
		/// Element i stands for level i+2. m_ax2To5 gets four elements and m_ax2To10 nine, both
		/// filled in LoadContent.
		/// </summary>
		private System.Collections.Generic.List<TexturedElement> m_ax2To5;
		private System.Collections.Generic.List<TexturedElement> m_ax2To10;
		//
		private TexturedElement m_xTrial; // TheQuad med texture för std SkillInfo (gul frame)
		
		//********************************************************************
		//********************************************************************
		public CharacterScene(int p_iPlayerIdx, bool p_bBetweenRounds)
		{
			BaseParent = this;//får ingen translation?
			m_xStringID = "CharacterScene";
			m_iPlayerIdx = p_iPlayerIdx;
			bPlayerActive = false;
			m_bBetweenRounds = p_bBetweenRounds;
			bAllReady = false;
			// Allocate
			m_TexCharacter = new System.Collections.Generic.List<Texture2D>();
			m_TexBtnLayout = new System.Collections.Generic.List<Texture2D>();
			m_TexReady = new System.Collections.Generic.List<Texture2D>();
			m_xPlayerActiveBar = new cResourceBar();
			m_xPlayerActiveText = new cText();
			m_xAbilityInfoText = new cText[4];
			m_xAbilityInfoLabelText = new cText[4];
			//********************************************************************
			// synliga tillgängliga skilllevels
			float fPlayerFreeWidth = cGame.s_WindowWidth * 0.17f;
			float fPlayerFreeHeight = cGame.s_WindowHeight * 0.477f;
			float fPlayerPos_X = 0f;
			float fPlayerPos_Y = 0f;
			fPlayerPos_Y = cGame.s_WindowHeight * 0.15f;
			if (p_iPlayerIdx == 0)
				fPlayerPos_X = cGame.s_WindowWidth * 0.06f;
			if (p_iPlayerIdx == 1)
				fPlayerPos_X = cGame.s_WindowWidth * 0.30f;
			if (p_iPlayerIdx == 2)
				fPlayerPos_X = cGame.s_WindowWidth * 0.533f;
			if (p_iPlayerIdx == 3)
				fPlayerPos_X = cGame.s_WindowWidth * 0.77f;
			//8
			// initera klasserna
			m_TexMissile = new TexturedElement(new Vector2(fPlayerFreeWidth, fPlayerFreeHeight));
			m_TexMissile.Position = new Vector2(fPlayerPos_X, fPlayerPos_Y);
			m_TexMissile.AlphaBlendState = AlphaBlendState.Alpha;
			//
			m_TexMelee = new TexturedElement(new Vector2(fPlayerFreeWidth, fPlayerFreeHeight));
			m_TexMelee.Position = new Vector2(fPlayerPos_X, fPlayerPos_Y);
			m_TexMelee.AlphaBlendState = AlphaBlendState.Alpha;
			//
			m_TexRemoteMine = new TexturedElement(new Vector2(fPlayerFreeWidth, fPlayerFreeHeight));
			m_TexRemoteMine.Position = new Vector2(fPlayerPos_X, fPlayerPos_Y);
			m_TexRemoteMine.AlphaBlendState = AlphaBlendState.Alpha;
			//
			m_TexShield = new TexturedElement(new Vector2(fPlayerFreeWidth, fPlayerFreeHeight));
			m_TexShield.Position = new Vector2(fPlayerPos_X, fPlayerPos_Y );
			m_TexShield.AlphaBlendState = AlphaBlendState.Alpha;
			//
			m_TexDash = new TexturedElement(new Vector2(fPlayerFreeWidth, fPlayerFreeHeight));
			m_TexDash.Position = new Vector2(fPlayerPos_X, fPlayerPos_Y 	);
			m_TexDash.AlphaBlendState = AlphaBlendState.Alpha;
			//
			m_iActiveSkill = 0; // melee först
			//2-5,10
			m_ax2To5 = new System.Collections.Generic.List<TexturedElement>();
			m_ax2To10 = new System.Collections.Generic.List<TexturedElement>();
			//
			//default
			xColor = Color.Blue;
			// The default colour follows the slot. In a team game it is overridden below by the
			// player's team.
			if(m_iPlayerIdx == 1)
			{
				xColor = Color.Red;
			}
			else if(m_iPlayerIdx == 2)
			{
				xColor = Color.Green;
			}
			else if(m_iPlayerIdx == 3)
			{
				xColor = Color.Yellow;
			}
			// Red and Blue teams take their own colour. Any other team takes green if no scene has
			// used it yet, otherwise yellow.
			if(State.GetInstance().xMainMenuState.bTeamGame)
			{
				if(cGame.m_axPlayerList[m_iPlayerIdx].m_eTeam == Player.eTeamType.Red)
				{
					xColor = Color.Red;
				}
				else if(cGame.m_axPlayerList[m_iPlayerIdx].m_eTeam == Player.eTeamType.Blue)
				{
					xColor = Color.Blue;
				}
				else if(State.GetInstance().xMainMenuState.bTeamGame)//team/x
				{
					if(!bGreenUsed)
					{
						xColor = Color.Green;
						bGreenUsed = true;
					}
					else
					{
						xColor = Color.Yellow;
					}
				}
			}
			
			// The chosen colour is stored in the player data so other code reading the player list
			// sees the same colour.
			cGame.m_axPlayerList[m_iPlayerIdx].xPlayerData.xColor = this.xColor;
			
			// The trial panel is 1.32 times wider than a skill panel, shifted left by 2.6% and
			// down by 4% of the window.
			m_xTrial = new TexturedElement(new Vector2(fPlayerFreeWidth*1.32f, fPlayerFreeHeight));
			m_xTrial.Position = new Vector2(fPlayerPos_X-cGame.s_WindowWidth*0.026f, fPlayerPos_Y+cGame.s_WindowHeight*0.04f);
			m_xTrial.AlphaBlendState = AlphaBlendState.Alpha;

			// Registering here is what leads to LoadContent, which fills the texture lists and the
			// pip elements.
			cGame.s_xContentRegister.Add(this);

			cGame.s_xDrawTargetScreenGui.Add(m_TexMissile);
			cGame.s_xDrawTargetScreenGui.Add(m_TexMelee);
			cGame.s_xDrawTargetScreenGui.Add(m_TexRemoteMine);
			cGame.s_xDrawTargetScreenGui.Add(m_TexShield);
			cGame.s_xDrawTargetScreenGui.Add(m_TexDash);
			//********************************************************************
			// HALV GRAF skilllevels
			fPlayerFreeWidth = cGame.s_WindowWidth * 0.0248f;
			fPlayerFreeHeight = cGame.s_WindowHeight * 0.0325f;
			fPlayerPos_Y = cGame.s_WindowHeight * 0.3693f;

			if (p_iPlayerIdx == 0)
				fPlayerPos_X = cGame.s_WindowWidth * 0.1324f;
			if (p_iPlayerIdx == 1)
				fPlayerPos_X = cGame.s_WindowWidth * 0.3725f;
			if (p_iPlayerIdx == 2)
				fPlayerPos_X = cGame.s_WindowWidth * 0.605f;
			if (p_iPlayerIdx == 3)
				fPlayerPos_X = cGame.s_WindowWidth * 0.842f;
			//8
			// initera klasserna 2-10
			for (int i = 0; i < m_ax2To5.Count; i++)
			{
				m_ax2To5[i].Size = new Vector2(fPlayerFreeWidth, fPlayerFreeHeight);
				if(i == 0)
				{
					m_ax2To5[i].Position = new Vector2(fPlayerPos_X, fPlayerPos_Y);
				}
				else
				{
					m_ax2To5[i].Position = new Vector2(fPlayerPos_X, m_ax2To5[i - 1].Position.Y + m_ax2To5[i - 1].Size.Y + cGame.s_WindowHeight * 0.002157f);
				}
				cGame.s_xDrawTargetScreenGui.Add(m_ax2To5[i]);
				m_ax2To5[i].Visible = false;
			}

			// The 2–10 pips are thinner (11.52 px at 720 height), start higher at Y 252.9 and use
			// a 1.12 px gap.
			fPlayerFreeHeight = cGame.s_WindowHeight * 0.016f;
			fPlayerPos_Y = cGame.s_WindowHeight * 0.3513f;
			for (int i = 0; i < m_ax2To10.Count; i++)
			{
				m_ax2To10[i].Size = new Vector2(fPlayerFreeWidth, fPlayerFreeHeight);
				if(i == 0)
				{
					m_ax2To10[i].Position = new Vector2(fPlayerPos_X, fPlayerPos_Y);
				}
				else
				{
					m_ax2To10[i].Position = new Vector2(fPlayerPos_X, m_ax2To10[i - 1].Position.Y + m_ax2To10[i - 1].Size.Y + cGame.s_WindowHeight * 0.001557f);
				}
				cGame.s_xDrawTargetScreenGui.Add(m_ax2To10[i]);
				// Pip 6 (level 8) is shortened by half a pixel after it is placed. Pip 7 is placed
				// from that shortened size, so pips 7 and 8 sit half a pixel higher.
				if (i == 6) m_ax2To10[i].Size = new Vector2(fPlayerFreeWidth, fPlayerFreeHeight - 0.5f);
				m_ax2To10[i].Visible = false;
			}
			//********************************************************************
			// SPELAR GRAFEN (bottom)
			m_xPlayerActiveBar.RemoveAllTextures();
			m_xPlayerActiveBar.AddTexture(m_xTexPlayerActive);
			m_vSizeActiveLight = new Vector2(cGame.s_WindowWidth * 0.179f, cGame.s_WindowHeight * 0.049f);
			m_xPlayerActiveBar.SetSize(m_vSizeActiveLight);
			// PLAYERACTIVETEXT
			m_xPlayerActiveText.Text = "Press Start to join!";
			// default
			fPlayerPos_X = cGame.s_WindowWidth;
			fPlayerPos_Y = cGame.s_WindowHeight * 0.804f;
			// The text X is the bar's left edge plus half the bar width minus half the text width,
			// which centres the text over the bar.
			if (m_iPlayerIdx == 0)
			{
				m_xPlayerActiveBar.SetPosition(new Vector2(fPlayerPos_X * 0.046f, fPlayerPos_Y));
				m_xPlayerActiveText.Position = new Vector2(cGame.s_WindowWidth * 0.046f + m_vSizeActiveLight.X * 0.5f - m_xPlayerActiveText.Size.X * 0.5f, cGame.s_WindowHeight*-0.16f);
			}
			else if (m_iPlayerIdx == 1)
			{
				m_xPlayerActiveBar.SetPosition(new Vector2(fPlayerPos_X * 0.29f, fPlayerPos_Y));
				m_xPlayerActiveText.Position = new Vector2(cGame.s_WindowWidth * 0.29f + m_vSizeActiveLight.X * 0.5f - m_xPlayerActiveText.Size.X * 0.5f, cGame.s_WindowHeight*-0.16f);
			}
			else if (m_iPlayerIdx == 2)		
			{
				m_xPlayerActiveBar.SetPosition(new Vector2(fPlayerPos_X * 0.533f, fPlayerPos_Y));
				m_xPlayerActiveText.Position = new Vector2(cGame.s_WindowWidth * 0.533f + m_vSizeActiveLight.X * 0.5f - m_xPlayerActiveText.Size.X * 0.5f, cGame.s_WindowHeight * -0.16f);
			}
			else if (m_iPlayerIdx == 3)
			{
				m_xPlayerActiveBar.SetPosition(new Vector2(fPlayerPos_X * 0.777f, fPlayerPos_Y));
				m_xPlayerActiveText.Position = new Vector2(cGame.s_WindowWidth * 0.777f + m_vSizeActiveLight.X * 0.5f - m_xPlayerActiveText.Size.X * 0.5f, cGame.s_WindowHeight * -0.16f);
			}
			//*some updates are in text
			//********************************************************************
			for (int i = m_xAbilityInfoText.Length - 1; i >= 0; --i)	
			{
				m_xAbilityInfoText[i] = new cText();
				m_xAbilityInfoText[i].Font = m_xFont;
				m_xAbilityInfoText[i].Color = Color.PaleTurquoise;
			}
			for (int i = m_xAbilityInfoLabelText.Length - 1; i >= 0; --i)	
			{
				m_xAbilityInfoLabelText[i] = new cText();
				m_xAbilityInfoLabelText[i].Font = m_xFont;
				m_xAbilityInfoLabelText[i].Color = Color.PaleTurquoise;
			}
			{//inläsningsåtgärder
				// Between rounds, a player who was playing starts on the Ability face with bounds
				// 2..3. Anyone else starts at None with the full range 0..4 and is treated as a
				// fresh join.
				if (m_bBetweenRounds)
				{
					if (cGame.m_axPlayerList[m_iPlayerIdx].bPlaying)
					{
						xTriActiveState = TriActiveState.Ability;
		
						m_iTriActiveStateMin = 2;
						m_iTriActiveStateMax = 3;
					}
					else
					{
						xTriActiveState = TriActiveState.None;
		
						m_iTriActiveStateMin = 0;
						m_iTriActiveStateMax = 4;
						m_bBetweenRounds = false;
					}
				}
				else
				{
					xTriActiveState = TriActiveState.None;
		
					m_iTriActiveStateMin = 0;
					m_iTriActiveStateMax = 4;
				}
			}
			//********************************************************************
			

			Vector3 v3Pos = new Vector3(0, fSTART_POS_Y, -50);
			if (m_iPlayerIdx == 0)
				v3Pos += new Vector3(-165, 0, 0);
			if (m_iPlayerIdx == 1)
				v3Pos += new Vector3(-55, 0, 0);
			if (m_iPlayerIdx == 2)
				v3Pos += new Vector3(55, 0, 0);
			if (m_iPlayerIdx == 3)
				v3Pos += new Vector3(165, 0, 0);
			m_vStopPosition = new Vector3(v3Pos.X, fSTOP_POS_Y, v3Pos.Z);

			AddComponent(new TransformComponent(this, m_vStopPosition));
			AddComponent(new MoveComponent(this, 2.0f));
			AddComponent(new MeshComponent(this, "Models/Menu/Tribox/Tribox"));
			AddComponent(new AudioComponent(this, false));

			// Starting Y rotation per slot: 120, 0, 240 and 0 degrees.
			if(m_iPlayerIdx == 0)
			{
				m_xTransform.SetRotationY(120);
			}
			else if(m_iPlayerIdx == 1)
			{
				m_xTransform.SetRotationY(0);
			}
			else if(m_iPlayerIdx == 2)
			{
				m_xTransform.SetRotationY(240);
			}
			else if(m_iPlayerIdx == 3)
			{
				m_xTransform.SetRotationY(0);
			}
			float fObjDist = 0;
			{//avstånd från objektet
				if (m_iPlayerIdx == 0)
					fObjDist = 130;
				if (m_iPlayerIdx == 1)
					fObjDist = 90;
				if (m_iPlayerIdx == 2)
					fObjDist = 70;
				if (m_iPlayerIdx == 3)
					fObjDist = 50;
			}
			// The light starts at zero intensity. Update raises it to 1 once the state leaves None
			// and drops it back at None.
			AddComponent(new PointLightComponent(this, new Vector3(0f, 90f, 100f), false, fObjDist, xColor, 0.2f));
			((PointLightComponent)GetComponent(ComponentType.Light)).PointLight.LightIntensity = 0f;

			m_xTransform.Scale = new Vector3(1, 0.95f, 1);
			//********************************************************************
			// Display Below Character
			fPlayerFreeWidth = cGame.s_WindowWidth * 0.166f;
			fPlayerFreeHeight = cGame.s_WindowHeight * 0.5f;
			Vector2 vCharacterSize= new Vector2(fPlayerFreeWidth * 0.75f, fPlayerFreeHeight * 0.8f);
			Vector2 vBtnLayoutSize= new Vector2(fPlayerFreeWidth, fPlayerFreeHeight );
			Vector2 vReadySize = new Vector2(fPlayerFreeWidth, fPlayerFreeHeight);

			fPlayerPos_X = cGame.s_WindowWidth * 0.25f * (m_iPlayerIdx + 1) - cGame.s_WindowWidth*0.25f * 0.5f;
			fPlayerPos_Y = cGame.s_WindowHeight*0.15f;
			//PlayerIdxSpecialMargins
			float fPIdxSpMar = 0;
			if(m_iPlayerIdx == 0)
			{
				fPIdxSpMar = 23;
			}
			if(m_iPlayerIdx == 1)
			{
				fPIdxSpMar = 15;
			}
			if(m_iPlayerIdx == 2)
			{
				fPIdxSpMar = 5;
			}
			if(m_iPlayerIdx == 3)
			{
				fPIdxSpMar = -10;
			}
			
			
			// Between rounds, the levels and points saved in the player's data are restored.
			// Otherwise the ability component's half preset is used.
			if (m_bBetweenRounds)
			{
				SetAbilityLevels(cGame.m_axPlayerList[m_iPlayerIdx].xPlayerData);
			}
			else
			{
				SetAbilityLevels(cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.GetAbilityLevelsPresetHalf());
			}
			//********************************************************************
			// 0
			float fWinWidth = cGame.s_WindowWidth;
			float fWinHeight = cGame.s_WindowHeight;
			float fPosX_Pro = 0;
			if (m_iPlayerIdx == 0)
				fPosX_Pro = 0.082f;
			if (m_iPlayerIdx == 1)
				fPosX_Pro = 0.32f;
			if (m_iPlayerIdx == 2)
				fPosX_Pro = 0.563f;
			if (m_iPlayerIdx == 3)
				fPosX_Pro = 0.793f;
			// Each bar scene gets one bar, which is addressed as m_iResBarCnt − 1, the bar just
			// added, and the texture list that LoadContent fills.
			xCharacterResBarScene = new ResBarOnePosScene(m_iPlayerIdx);
			xCharacterResBarScene.AddBar();
			xCharacterResBarScene.SetTextures(xCharacterResBarScene.m_iResBarCnt - 1, m_TexCharacter);
			xCharacterResBarScene.SetSizeAll(vCharacterSize);
			xCharacterResBarScene.SetPositionAll(new Vector2(fWinWidth * fPosX_Pro, fWinHeight * 0.2f));
			//1
			fPosX_Pro = 0;
			if (m_iPlayerIdx == 0)
				fPosX_Pro = 0.059f;
			if (m_iPlayerIdx == 1)
				fPosX_Pro = 0.295f;
			if (m_iPlayerIdx == 2)
				fPosX_Pro = 0.54f;
			if (m_iPlayerIdx == 3)
				fPosX_Pro = 0.772f;
			xBtnLayoutResBarScene = new ResBarOnePosScene(m_iPlayerIdx);
			xBtnLayoutResBarScene.AddBar();
			xBtnLayoutResBarScene.SetTextures(xBtnLayoutResBarScene.m_iResBarCnt - 1, m_TexBtnLayout);
			xBtnLayoutResBarScene.SetSizeAll(vBtnLayoutSize);
			xBtnLayoutResBarScene.SetPositionAll(new Vector2(fWinWidth * fPosX_Pro, fWinHeight * 0.17f));
			//2
			xReadyResBarScene = new ResBarOnePosScene(m_iPlayerIdx);
			xReadyResBarScene.AddBar();
			xReadyResBarScene.SetTextures(xReadyResBarScene.m_iResBarCnt - 1, m_TexReady);
			xReadyResBarScene.SetSizeAll(vReadySize);
			// default readyscreen
			xReadyResBarScene.SetPositionAll(new Vector2(fWinWidth * fPosX_Pro, fWinHeight * 0.2f));
			
			m_xAudio.PlayCue("MNUBGM", true);

			//********************************************************************
			// ability info text
			for (int i = m_xAbilityInfoText.Length - 1; i >= 0; --i)			
			{
				// Rows step by 2% of the height from −74%. At 720 px, row 0 is at −532.8 and row 1
				// at −518.4.
				m_xAbilityInfoText[i].Position = new Vector2(m_xPlayerActiveBar.Position.X + fPIdxSpMar + vBtnLayoutSize.X - 120, cGame.s_WindowHeight*-0.74f - cGame.s_WindowHeight * -0.02f * i);
			}
			fPlayerFreeWidth = cGame.s_WindowWidth * 0.01f;
			for (int i = m_xAbilityInfoLabelText.Length - 1; i >= 0; --i)		
			{
				m_xAbilityInfoLabelText[i].Position = new Vector2(m_xPlayerActiveBar.Position.X + vBtnLayoutSize.X - 230 - 11 * m_iPlayerIdx, cGame.s_WindowHeight * -0.74f - cGame.s_WindowHeight * -0.02f * i);
			}
			//********************************************************************

			//9
			// Trial popup
			if(cGame.s_bTrial)
			{
				cGame.s_xDrawTargetScreenGui.Add(m_xTrial);
			}
			// While this move runs, Update hides every panel and returns early.
			m_xMove.MoveTo(m_vStopPosition, true, true);
			// SetVisible uses the three bar scenes, so it can only be called after they are
			// created above.
			SetVisible(false);
		}
		/// <summary>
		/// The character texture is chosen by slot index but the bottom bar texture by xColor, so
		/// in a team game the two can differ for the same slot.
		/// </summary>
		public void LoadContent(ContentState state)
		{
			//AnyPlayerskilllevelPopup
			m_xTrial.Texture = state.Load<Texture2D>("Texture2D/TDM_or_Free4All/TSS-RightPanel-Locked");
			//CharacterTextures
			if(m_iPlayerIdx == 0)
			{
				m_TexCharacter.Add(state.Load<Texture2D>("Texture2D/Menu/Characters/TriBox-Character_Blue"));
			}
			else if(m_iPlayerIdx == 1)
			{
				m_TexCharacter.Add(state.Load<Texture2D>("Texture2D/Menu/Characters/TriBox-Character_Red"));
			}
			else if(m_iPlayerIdx == 2)
			{
				m_TexCharacter.Add(state.Load<Texture2D>("Texture2D/Menu/Characters/TriBox-Character_Green"));
			}
			else if(m_iPlayerIdx == 3)
			{
				m_TexCharacter.Add(state.Load<Texture2D>("Texture2D/Menu/Characters/TriBox-Character_Yellow"));
			}
			//PlayerFreeTextures
			if(xColor == Color.Red)
			{
				m_xTexPlayerActive = state.Load<Texture2D>("Texture2D/Menu/Menu_display_Red");
			}
			else if(xColor == Color.Blue)
			{
				m_xTexPlayerActive = state.Load<Texture2D>("Texture2D/Menu/Menu_display_Blue");
			}
			else if(xColor == Color.Green)
			{
				m_xTexPlayerActive = state.Load<Texture2D>("Texture2D/Menu/Menu_display_Green");
			}
			else if(xColor == Color.Yellow)
			{
				m_xTexPlayerActive = state.Load<Texture2D>("Texture2D/Menu/Menu_display_Yellow");
			}
			// Header textures
			m_TexBtnLayout.Add(state.Load<Texture2D>("Texture2D/Menu/Control types/Controls"));
			// Action Information textures
			m_TexReady.Add(state.Load<Texture2D>("Texture2D/Menu/Ready_screen"));
			// Display Below Character
			m_xFont = state.Load<SpriteFont>("lucidaConsole");
			//
			//******
			TexturedElement texMissile_2_5 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_5.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-5/02");
			m_ax2To5.Add(texMissile_2_5);
			texMissile_2_5 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_5.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-5/03");
			m_ax2To5.Add(texMissile_2_5);//03
			texMissile_2_5 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_5.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-5/04");
			m_ax2To5.Add(texMissile_2_5);
			texMissile_2_5 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_5.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-5/05");
			m_ax2To5.Add(texMissile_2_5);
			//******
			TexturedElement texMissile_2_10 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_10.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-10/02");
			m_ax2To10.Add(texMissile_2_10);
			texMissile_2_10 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_10.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-10/03");
			m_ax2To10.Add(texMissile_2_10);
			texMissile_2_10 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_10.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-10/04");
			m_ax2To10.Add(texMissile_2_10);
			texMissile_2_10 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_10.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-10/05");
			m_ax2To10.Add(texMissile_2_10);
			texMissile_2_10 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_10.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-10/06");
			m_ax2To10.Add(texMissile_2_10);
			texMissile_2_10 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_10.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-10/07");
			m_ax2To10.Add(texMissile_2_10);
			texMissile_2_10 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_10.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-10/08");
			m_ax2To10.Add(texMissile_2_10);
			texMissile_2_10 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_10.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-10/09");
			m_ax2To10.Add(texMissile_2_10);
			texMissile_2_10 = new TexturedElement(new Vector2(10, 10));
			texMissile_2_10.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/2-10/10");
			m_ax2To10.Add(texMissile_2_10);
			//******
			TexturedElement texMissile_Next = new TexturedElement(new Vector2(10, 10));
			m_TexMissile.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/Blaster_lvl_1");
			m_TexMelee.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/Melee_lvl_1");
			m_TexRemoteMine.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/Grenade_lvl_1");
			m_TexShield.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/Shield_lvl_1");
			m_TexDash.Texture = state.Load<Texture2D>("Texture2D/Menu/Skills/Dash_lvl_1");
		}
		public void UnloadContent(ContentRegister content, DrawState state)
		{
		}

		/// <summary>
		/// Pushes all five levels into this player's ability component; Missile takes an extra 0
		/// argument. It then takes the point budget from the same data.
		/// </summary>
		public void SetAbilityLevels(PlayerData p_xPlayerData)
		{
			cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Melee.SetLevel(p_xPlayerData.iMeleeLevel);
			cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Missile.SetLevel(p_xPlayerData.iMissileLevel, 0);
			cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Shield.SetLevel(p_xPlayerData.iShieldLevel);
			cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Dash.SetLevel(p_xPlayerData.iDashLevel);
			cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.RemoteMine.SetLevel(p_xPlayerData.iRemoteMineLevel);
			this.m_iAbilityPoints = p_xPlayerData.iAbilityPoints;
		}
		/// <summary>
		/// Releases and removes every existing child, then adds six particle children: three at +95
		/// Y and three at −93 Y, each 30 forward on Z from the box. Each group cycles the three
		/// steam variants, and every child lives one second. In each AddComponent line,
		/// m_axChildren[b] is read before b++ runs in the argument, so the component goes onto the
		/// same child it was built for.
		/// </summary>
		public void SpawnSteam()
		{
			m_xAudio.PlayCue("FXSDash", false);
			for (int i = m_axChildren.Count - 1; i >= 0; --i)
			{
				m_axChildren[i].Release();
				m_axChildren[i] = null;
				m_axChildren.RemoveAt(i);
			}
			m_axChildren.Add(new Entity());
			m_axChildren.Add(new Entity());
			m_axChildren.Add(new Entity());
			m_axChildren.Add(new Entity());
			m_axChildren.Add(new Entity());
			m_axChildren.Add(new Entity());
			int b = 0;
			m_axChildren[b++].BaseParent = this;
			m_axChildren[b++].BaseParent = this;
			m_axChildren[b++].BaseParent = this;
			m_axChildren[b++].BaseParent = this;
			m_axChildren[b++].BaseParent = this;
			m_axChildren[b++].BaseParent = this;
			b = 0;
			m_axChildren[b].AddComponent(new TransformComponent(m_axChildren[b++], m_xTransform.Position + new Vector3(0, 95, 30)));
			m_axChildren[b].AddComponent(new TransformComponent(m_axChildren[b++], m_xTransform.Position + new Vector3(0, 95, 30)));
			m_axChildren[b].AddComponent(new TransformComponent(m_axChildren[b++], m_xTransform.Position + new Vector3(0, 95, 30)));
			m_axChildren[b].AddComponent(new TransformComponent(m_axChildren[b++], m_xTransform.Position + new Vector3(0, -93, 30)));
			m_axChildren[b].AddComponent(new TransformComponent(m_axChildren[b++], m_xTransform.Position + new Vector3(0, -93, 30)));
			m_axChildren[b].AddComponent(new TransformComponent(m_axChildren[b++], m_xTransform.Position + new Vector3(0, -93, 30)));
			b = 0;
			m_axChildren[b].AddComponent(new ParticleComponent(m_axChildren[b++], ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.triboxsteam));
			m_axChildren[b].AddComponent(new ParticleComponent(m_axChildren[b++], ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.triboxsteam2));
			m_axChildren[b].AddComponent(new ParticleComponent(m_axChildren[b++], ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.triboxsteam3));
			m_axChildren[b].AddComponent(new ParticleComponent(m_axChildren[b++], ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.triboxsteam));
			m_axChildren[b].AddComponent(new ParticleComponent(m_axChildren[b++], ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.triboxsteam2));
			m_axChildren[b].AddComponent(new ParticleComponent(m_axChildren[b++], ParticleComponent.ParticleType.BillBoardParticles3D, ParticleComponent.ParticleName.triboxsteam3));
			b = 0;
			float fParticleSec = 1f;
			m_axChildren[b++].fTimeToLive = fParticleSec;
			m_axChildren[b++].fTimeToLive = fParticleSec;
			m_axChildren[b++].fTimeToLive = fParticleSec;
			m_axChildren[b++].fTimeToLive = fParticleSec;
			m_axChildren[b++].fTimeToLive = fParticleSec;
			m_axChildren[b++].fTimeToLive = fParticleSec;
		}
		
		/// <summary>
		/// Order matters: the gates come first, then turning the box, then GUI input, then the
		/// active flags. The button layout frame and points are written back last.
		/// </summary>
		public override void Update(UpdateState p_xState)
		{
			base.Update(p_xState);
			if(!bCustomizeSceneCameraDone)
			{
				SetVisible(false);
				return;
			}
			if(m_xMove.m_bMoveToActive)
			{
				SetVisible(false);
				return;
			}
			if(bAllReady)
			{
				UpdVisible();
				return;
			}
			//****************
			//****************
			if(BtnSpinTriBoxNext)// Tribox
			{
				// A step is accepted only when no rotation is running, so one held press cannot
				// queue several turns.
				if(!m_xMove.bRotateToActive)
				if((int)xTriActiveState < m_iTriActiveStateMax)
				{
					// No turn or steam happens on None → Character, so the join step is instant;
					// the other steps turn the box by 120°.
					if(xTriActiveState != TriActiveState.None)
					{
						m_xMove.RotateToAdd(new Vector3(0, 120, 0), new Vector3(0, -2, 0), false);
						this.SpawnSteam();
						m_xAudio.PlayCue("MNUSqueakDelight", false);
					}
					xTriActiveState++;
					if(xTriActiveState == TriActiveState.Ready)
					{
						m_xAudio.PlayCue("MNUCharacter", false);
					}
					// Between rounds the BtnLayout face is skipped: Ability (2) passes the bound
					// 3, increments to 3, and is forced to Ready (4). Ready is then not below 3,
					// so it cannot advance further.
					if(m_bBetweenRounds)
						xTriActiveState = TriActiveState.Ready;
				}
			}
			else if(BtnSpinTriBoxPrevious)
			{
				if(!m_xMove.bRotateToActive)
				if((int)xTriActiveState > m_iTriActiveStateMin)
				{
					xTriActiveState--;
					// The check follows the decrement, so Character → None does not turn the box,
					// matching the forward join step.
					if(xTriActiveState != TriActiveState.None)
					{
						m_xMove.RotateToAdd(new Vector3(0, 120, 0), new Vector3(0, 2, 0), false);
						this.SpawnSteam();
						m_xAudio.PlayCue("MNUSqueakDelight", false);
					}
					// Between rounds, Ready (4) decrements to 3 and is forced back to Ability.
					// From Ability, the bound 2 blocks any further step back.
					if(m_bBetweenRounds)
						xTriActiveState = TriActiveState.Ability;
				}
			}
			//****************
			//****************//
			// when there has been input on GUI(Display Below Character)
			if(!m_xMove.bRotateToActive)
			{// Header and action information
				// Character
				if(BtnGuiObjectNext)
				{
					if(xTriActiveState == TriActiveState.Character)
					{
						xCharacterResBarScene.NextActiveIdx();
					}
					else if(xTriActiveState == TriActiveState.Ability)
					{
						//11
						if(m_iActiveSkill < 4)
						{
							m_iActiveSkill ++;
							m_xAudio.PlayCue("MNUSwitch", false);
						}
					}
					else if(xTriActiveState == TriActiveState.BtnLayout)
					{
						xBtnLayoutResBarScene.NextActiveIdx();
						m_xAudio.PlayCue("MNUSwitch", false);
					}
				}
				else if(BtnGuiObjectPrevious)
				{
					if(xTriActiveState == TriActiveState.Character)
					{
						xCharacterResBarScene.PreviousActiveIdx();
					}
					else if(xTriActiveState == TriActiveState.Ability)
					{
						//11
						if(m_iActiveSkill > 0)
						{
							m_iActiveSkill --;
							m_xAudio.PlayCue("MNUSwitch", false);
						}
					}
					else if(xTriActiveState == TriActiveState.BtnLayout)
					{
						xBtnLayoutResBarScene.PreviousActiveIdx();
						m_xAudio.PlayCue("MNUSwitch", false);
					}
				}
				else if(BtnGuiPropertyNext)
				{
					if(xTriActiveState == TriActiveState.Character)
					{
						xCharacterResBarScene.NextFrame();
					}
					else if(xTriActiveState == TriActiveState.Ability)
					{
						// Trial mode blocks all changes. Raising a level also needs a point, while
						// lowering one only needs NextLevel or PreviousLevel to return true.
						if((!cGame.s_bTrial)&&(m_iAbilityPoints > 0))
						{
							// m_iActiveSkill beror hur många skill nivåer de olika skillsen har
							bool b = false;
							if (m_iActiveSkill == 0)
								if (cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Melee.NextLevel())
									b = true;
							if (m_iActiveSkill == 1)
								if (cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Missile.NextLevel())
									b = true;
							if (m_iActiveSkill == 2)
								if (cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Shield.NextLevel())
									b = true;
							if (m_iActiveSkill == 3)
								if (cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Dash.NextLevel())
									b = true;
							if (m_iActiveSkill == 4)
								if (cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.RemoteMine.NextLevel())
									b = true;
							// A point is spent only when the chosen skill reported a change.
							if (b)
							{
								m_iAbilityPoints--;
								m_xAudio.PlayCue("MNUPowerDown", false);
							}
						}
					}
					else if(xTriActiveState == TriActiveState.BtnLayout)
					{
						xBtnLayoutResBarScene.NextFrame();
					}
				}
				else if(BtnGuiPropertyPrevious)
				{
					if(xTriActiveState == TriActiveState.Character)
					{
						xCharacterResBarScene.PreviousFrame();
					}
					else if(xTriActiveState == TriActiveState.Ability)
					{
						if(!cGame.s_bTrial)
						{
							// m_iActiveSkill beror hur många skill nivåer de olika skillsen har
							bool b = false;
							if (m_iActiveSkill == 0)
								if (cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Melee.PreviousLevel())
									b = true;
							if (m_iActiveSkill == 1)
								if (cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Missile.PreviousLevel())
									b = true;
							if (m_iActiveSkill == 2)
								if (cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Shield.PreviousLevel())
									b = true;
							if (m_iActiveSkill == 3)
								if (cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Dash.PreviousLevel())
									b = true;
							if (m_iActiveSkill == 4)
								if (cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.RemoteMine.PreviousLevel())
									b = true;
							if(b)
							{
								m_iAbilityPoints++;
								m_xAudio.PlayCue("MNUPowerUp", false);
							}
						}
					}
					else if(xTriActiveState == TriActiveState.BtnLayout)
					{
						xBtnLayoutResBarScene.PreviousFrame();
					}
				}
			}
			// set player active
			if(xTriActiveState == TriActiveState.None)
			{// if player is not active
				m_xPlayerActiveText.Color = Color.White;
				bPlayerActive = false;
				cGame.m_axPlayerList[m_iPlayerIdx].bPlaying = false;
				((PointLightComponent)GetComponent(ComponentType.Light)).PointLight.LightIntensity = 0f;
			}
			else
			{// if player is active
				if(xColor == Color.Blue)
				{
					m_xPlayerActiveText.Color = Color.LightBlue;
				}
				if(xColor == Color.Red)
				{
					// Red uses a custom near-pure red instead of a light named colour.
					m_xPlayerActiveText.Color = new Color(0.92f, 0.05f, 0.05f);
				}
				if(xColor == Color.Green)
				{
					m_xPlayerActiveText.Color = Color.LightGreen;
				}
				if(xColor == Color.Yellow)
				{
					m_xPlayerActiveText.Color = Color.LightYellow;
				}
				bPlayerActive = true;
				cGame.m_axPlayerList[m_iPlayerIdx].bPlaying = true;
				((PointLightComponent)GetComponent(ComponentType.Light)).PointLight.LightIntensity = 1f;
			}
			// Pushes the current button layout frame into the player every update, not only when
			// it changes.
			cGame.m_axPlayerList[m_iPlayerIdx].BtnLayout.SetBtnLayout(xBtnLayoutResBarScene.GetFrame());
			UpdVisible();

			cGame.m_axPlayerList[m_iPlayerIdx].xPlayerData.iAbilityPoints = m_iAbilityPoints;
		}
		
		/// <summary>
		/// Hides everything first, then re-enables only what the current state needs. Rotation wins
		/// over state, so while turning only the bottom bar and its text draw. The None branch also
		/// resets the team, and Ready assigns Free4All if no team is set.
		/// </summary>
		void UpdVisible()
		{
			SetVisible(false);
			//********************
			if(m_xMove.bRotateToActive)
			{//*******************
				// when rotating CP not visible
				SetVisible(false);

				m_xPlayerActiveBar.bDraw = true;
				m_xPlayerActiveText.bDraw = true;
			}
			else if(xTriActiveState == TriActiveState.None)
			{//*******************
				cGame.m_axPlayerList[m_iPlayerIdx].m_eTeam = Player.eTeamType.None;
				m_xPlayerActiveText.Text = "Press Start to join";
				m_xPlayerActiveText.bDraw = true;
			}
			else if(xTriActiveState == TriActiveState.Character)
			{//*******************
				this.xCharacterResBarScene.ActiveVisible();
				m_xPlayerActiveBar.bDraw = true;
				
				if(m_iPlayerIdx == 0)
				{
					m_xPlayerActiveText.Text = "Player 1";
				}
				else if(m_iPlayerIdx == 1)
				{
					m_xPlayerActiveText.Text = "Player 2";
				}
				else if(m_iPlayerIdx == 2)
				{
					m_xPlayerActiveText.Text = "Player 3";
				}
				else if(m_iPlayerIdx == 3)
				{
					m_xPlayerActiveText.Text = "Player 4";
				}
				m_xPlayerActiveText.bDraw = true;
			}
			else if(xTriActiveState == TriActiveState.Ability)
			{//*******************
				// The trial lock panel only appears on the Ability face, on top of the skill
				// panel.
				if(cGame.s_bTrial)
				{
					m_xTrial.Visible = true;
				}
				// set text
				// Melee
				if(m_iActiveSkill == 0)
				{	
					SetSkillsVisible(false);//4
					
					m_TexMelee.Visible = true;
					// The level plus one is passed on. For example, with Melee.iLevel 3, pips with
					// i+2 ≤ 4 show, which are the first three (textures 02 to 04).
					this.SetPointsVisible2To10(cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Melee.iLevel + 1);
				}
				else if(m_iActiveSkill == 1)
				{//*******************
					//*******************
					SetSkillsVisible(false);//4
					//*******************
					//*******************
					m_TexMissile.Visible = true;
					this.SetPointsVisible2To10(cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Missile.iLevel + 1);
				}
				else if(m_iActiveSkill == 2)
				{//*******************
					//*******************
					SetSkillsVisible(false);//4
					//*******************
					//*******************
					m_TexShield.Visible = true;
					this.SetPointsVisible2To10(cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Shield.iLevel + 1);
				}
				else if(m_iActiveSkill == 3)
				{//*******************
					//*******************
					SetSkillsVisible(false);//4
					//*******************
					//*******************
					m_TexDash.Visible = true;
					// Dash and remote mine use the four-pip 2–5 column. Melee, missile and shield
					// use the nine-pip 2–10 column.
					this.SetPointsVisible2To5(cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.Dash.iLevel + 1);
				}
				else if(m_iActiveSkill == 4)
				{//*******************
					//*******************
					SetSkillsVisible(false);//4
					//*******************
					//*******************
					m_TexRemoteMine.Visible = true;
					this.SetPointsVisible2To5(cGame.m_axPlayerList[m_iPlayerIdx].PlayerAbilityComponent.RemoteMine.iLevel + 1);
				}
				m_xPlayerActiveBar.bDraw = true;
				//********************* skill choose par
				m_xPlayerActiveText.Text = "Choose skills: " + m_iAbilityPoints.ToString() +"p";
				m_xPlayerActiveText.bDraw = true;
				for (int i = m_xAbilityInfoText.Length - 1; i >= 0; --i)	
				{
					m_xAbilityInfoText[i].bDraw = false;
				}
				for (int i = m_xAbilityInfoLabelText.Length - 1; i >= 0; --i)		
				{
					m_xAbilityInfoLabelText[i].bDraw = false;
				}
			}
			else if(xTriActiveState == TriActiveState.BtnLayout)
			{//*******************
				this.xBtnLayoutResBarScene.ActiveVisible();
				m_xPlayerActiveBar.bDraw = true;
				
				m_xPlayerActiveText.Text = "Button layout";
				// Resets the scale that the "Waiting..." branch shrinks to 0.7 by 0.9.
				if(m_xPlayerActiveText.vScale != new Vector2(1, 1))
				{
					m_xPlayerActiveText.vScale = new Vector2(1, 1);
				}
				m_xPlayerActiveText.bDraw = true;
			}
			else if(xTriActiveState == TriActiveState.Ready)
			{//*******************
				if(cGame.m_axPlayerList[m_iPlayerIdx].m_eTeam == Player.eTeamType.None)
				{
					cGame.m_axPlayerList[m_iPlayerIdx].m_eTeam = Player.eTeamType.Free4All;
				}
				this.xReadyResBarScene.ActiveVisible();
				m_xPlayerActiveBar.bDraw = true;
				
				if(bAllReady)
				{
					m_xPlayerActiveText.Text = "Ready";
					if(m_xPlayerActiveText.vScale != new Vector2(1, 1))
					{
						m_xPlayerActiveText.vScale = new Vector2(1, 1);
					}
				}
				else
				{
					m_xPlayerActiveText.Text = "Waiting...";
					m_xPlayerActiveText.vScale = new Vector2(0.7f, 0.9f);
				}
				m_xPlayerActiveText.bDraw = true;
			}
			
			//update text pos (after text change)
			float fPlayerFreeWidth = cGame.s_WindowWidth;
			float fPlayerFreeHeight = cGame.s_WindowHeight;
			float fPlayerPos_X = 0;
			if (m_iPlayerIdx == 0)
			{
				fPlayerPos_X = 0.136f;
			}
			else if (m_iPlayerIdx == 1)
				fPlayerPos_X = 0.38f;
			else if (m_iPlayerIdx == 2)
				fPlayerPos_X = 0.623f;
			else if (m_iPlayerIdx == 3)
				fPlayerPos_X = 0.868f;
			
			// Recomputed after the text changes because Size depends on the text. The text is
			// centred on a per-slot fraction of the width, for example 0.38 × 1280 = 486.4 for
			// slot 1.
			m_xPlayerActiveText.Position = new Vector2(fPlayerFreeWidth * fPlayerPos_X - m_xPlayerActiveText.Size.X * 0.5f, cGame.s_WindowHeight*-0.155f);
		}
		/// <summary>
		/// Hides the 2–10 column, then shows pip i when i+2 ≤ p_iPoints. A value of 1 or less shows
		/// none, and 5 or more shows all four.
		/// </summary>
		void SetPointsVisible2To5(int p_iPoints)
		{
			for (int i = 0; i < m_ax2To10.Count; i++)
			{
				m_ax2To10[i].Visible = false;
			}
			for (int i = m_ax2To5.Count - 1; i >= 0; --i)
			{
				if((i + 2) <= p_iPoints)
				{
					m_ax2To5[i].Visible=true;
				}
				else
				{
					 m_ax2To5[i].Visible=false;
				}
			}
		}
		/// <summary>
		/// Mirror of SetPointsVisible2To5: hides the 2–5 column, and 10 or more shows all nine
		/// pips.
		/// </summary>
		void SetPointsVisible2To10(int p_iPoints)
		{
			for (int i = 0; i < m_ax2To5.Count; i++)
			{
				m_ax2To5[i].Visible = false;
			}
			for (int i = m_ax2To10.Count - 1; i >= 0; --i)
			{
				if((i + 2) <= p_iPoints)
				{
					m_ax2To10[i].Visible=true;
				}
				else
				{
					 m_ax2To10[i].Visible=false;
				}
			}
		}
		void SetSkillsVisible(bool p_bVisible)
		{
			m_TexMissile.Visible = p_bVisible;
			m_TexMelee.Visible = p_bVisible;
			m_TexRemoteMine.Visible = p_bVisible;
			m_TexShield.Visible = p_bVisible;
			m_TexDash.Visible = p_bVisible;
		}
		/// <summary>
		/// Trial mode is the only case where the trial panel's visibility is touched. Every other
		/// panel, pip and text follows p_bVisible.
		/// </summary>
		void SetVisible(bool p_bVisible)
		{
			if(cGame.s_bTrial)
			{
				m_xTrial.Visible = p_bVisible;
			}
			//*****
			for (int i = 0; i < m_ax2To10.Count; i++)
			{
				m_ax2To10[i].Visible = p_bVisible;
			}
			for (int i = 0; i < m_ax2To5.Count; i++)
			{
				m_ax2To5[i].Visible = p_bVisible;
			}
			//*****
			SetSkillsVisible(p_bVisible);
			xCharacterResBarScene.Visible(p_bVisible);
			xBtnLayoutResBarScene.Visible(p_bVisible);
			xReadyResBarScene.Visible(p_bVisible);
			//*****
			for (int i = m_xAbilityInfoText.Length - 1; i >= 0; --i)
			{
				m_xAbilityInfoText[i].bDraw = p_bVisible;;
			}
			for (int i = m_xAbilityInfoLabelText.Length - 1; i >= 0; --i)	//*
			{
				m_xAbilityInfoLabelText[i].bDraw = p_bVisible;;
			}
			m_xPlayerActiveBar.bDraw = p_bVisible;
			m_xPlayerActiveText.bDraw = p_bVisible;
		}
		/// <summary>
		/// Takes the panels off the GUI draw target, releases cues, text and bar scenes, and nulls
		/// the fields. Update and SetVisible must not run afterwards. Resetting bGreenUsed lets the
		/// next set of scenes give green out again.
		/// </summary>
		public override void Release()
		{
			if(cGame.s_bTrial)
			{
				cGame.s_xDrawTargetScreenGui.Remove(m_xTrial);
			}
			bGreenUsed = false;
			//1
			cGame.s_xDrawTargetScreenGui.Remove(m_TexMissile);
			cGame.s_xDrawTargetScreenGui.Remove(m_TexMelee);
			cGame.s_xDrawTargetScreenGui.Remove(m_TexRemoteMine);
			cGame.s_xDrawTargetScreenGui.Remove(m_TexShield);
			cGame.s_xDrawTargetScreenGui.Remove(m_TexDash);
			if (m_ax2To10 != null)
			{
				for (int i = m_ax2To10.Count - 1; i >= 0; --i)
				{
					cGame.s_xDrawTargetScreenGui.Remove(m_ax2To10[i]);
					m_ax2To10[i] = null;
				}
				m_ax2To10 = null;
			}
			if (m_ax2To5 != null)
			{
				for (int i = m_ax2To5.Count - 1; i >= 0; --i)
				{
					cGame.s_xDrawTargetScreenGui.Remove(m_ax2To5[i]);
					m_ax2To5[i] = null;
				}
				m_ax2To5 = null;
			}
			if (m_TexMelee != null)
			{
				m_TexMelee = null;
			}
			if (m_TexMissile != null)
			{
				m_TexMissile = null;
			}
			if (m_TexShield != null)
			{
				m_TexShield = null;
			}
			if (m_TexDash != null)
			{
				m_TexDash = null;
			}
			if (m_TexRemoteMine != null)
			{
				m_TexRemoteMine = null;
			}
			//*****************
			xCharacterResBarScene.Release();
			xBtnLayoutResBarScene.Release();
			xReadyResBarScene.Release();//4
			xCharacterResBarScene = null;
			xBtnLayoutResBarScene = null;
			xReadyResBarScene = null;//4
			//Release audio
			m_xAudio.ReleaseCue("MNUSwitch");//2
			m_xAudio.ReleaseCue("FXSDash");//2
			m_xAudio.ReleaseCue("MNUCharacter");//2
			m_xAudio.ReleaseCue("MNUPowerUp");
			m_xAudio.ReleaseCue("MNUPowerDown");
			m_xAudio.ReleaseCue("MNUSqueakDelight");
			m_xAudio.ReleaseCue("MNUBGM");
			//Release textures
			//*
			for (int i = m_TexCharacter.Count - 1; i >= 0; --i)
			{
				m_TexCharacter[i] = null;
				m_TexCharacter.RemoveAt(i);
			}
			m_TexCharacter = null;
			//8
			for (int i = m_TexBtnLayout.Count - 1; i >= 0; --i)
			{
				m_TexBtnLayout[i] = null;
				m_TexBtnLayout.RemoveAt(i);
			}
			m_TexBtnLayout = null;
			//Action Information textures
			for (int i = m_TexReady.Count - 1; i >= 0; --i)
			{
				m_TexReady[i] = null;
				m_TexReady.RemoveAt(i);
			}
			m_TexReady = null;
			// Display Below Character
			//8*2
			for (int i = m_xAbilityInfoText.Length - 1; i >= 0; --i)
			{
				m_xAbilityInfoText[i].Release();
				m_xAbilityInfoText[i] = null;
			}
			m_xAbilityInfoText = null;
			//8
			for (int i = m_xAbilityInfoLabelText.Length - 1; i >= 0; --i)
			{
				m_xAbilityInfoLabelText[i].Release();
				m_xAbilityInfoLabelText[i] = null;
			}
			m_xAbilityInfoLabelText = null;
			//4
			if (m_xAbilityPointsText != null)
			{
				m_xAbilityPointsText.Release();
				m_xAbilityPointsText = null;
			}

			m_xFont = null;
			m_xPlayerActiveBar.Release();
			m_xPlayerActiveBar = null;
			m_xPlayerActiveText.Release();
			m_xPlayerActiveText = null;

			
			// Called last so the children and components added through the Entity base are
			// released after this class's own panels.
			base.Release();
		}
	}
}
