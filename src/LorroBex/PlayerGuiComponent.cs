/*
 * Draws a small status display above one player: two background strips, health and Lannefen bars
 * each layered with a glow bar and a trailing bar that marks recent loss, and three ability-ready
 * icons. The constructor builds the bars, registers for content loading and configures them
 * through SetPositionGui. Each Update reads the parent Player's death flag, Health, Lannefen and
 * ability cooldowns and sets each bar's fill and draw flag. It then projects the player's world
 * position to the screen and lays the bars out around that point. GuiVisible, GuiAlive and the
 * Enabled setter switch every bar's draw flag together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xen;
using Xen.Camera;
using Xen.Graphics;
using Xen.Ex.Graphics;
using Xen.Ex.Geometry;
using Xen.Input;
using Microsoft.Xna.Framework.Input;
using Xen.Input.State;

namespace LorroBex
{
	public class PlayerGuiComponent : Component, IContentOwner
	{
		// Variables
		private const float BAR_SIZE_X = 60.0f;
		private const float BAR_SIZE_Y = 10.0f;
		private const float RADIOBAR_SIZE_X = 17.0f;
		private const float RADIOBAR_SIZE_Y = 17.0f;
		/// <summary>
		/// Seconds a dead player's time is counted before GuiVisible(false) runs; the count
		/// restarts on any alive frame.
		/// </summary>
		private const float DISSAPEAR_TIME = 10.0f;
		
		private bool m_bEnabled;

		public cResourceBar m_xBackgroundBar;
		public cResourceBar m_xBackgroundBar2;

		public cResourceBar m_xHealthBar;
		public cResourceBar m_xLannefenBar;

		public cResourceBar m_xHealthGlowBar;
		public cResourceBar m_xLannefenGlowBar;

		public cResourceBar m_xHealthDamageTakenBar;
		public cResourceBar m_xLannefenDrainedBar;

		public cResourceBar m_xMeleeReadyBar;
		public cResourceBar m_xDashReadyBar;
		public cResourceBar m_xRemoteMineReadyBar;

		/// <summary>
		/// Health fill from the previous alive Update, compared each frame to tell whether health
		/// moved.
		/// </summary>
		private float m_fLastHealthPercent;

		/// <summary>
		/// World point above the player, reused each frame as the input to the screen projection;
		/// vPosition receives the projected screen point.
		/// </summary>
		Vector3 vPlayerScreenPosition;
		Vector2 vPosition;

		private float m_fDissapearTimeTick;
		private int m_iPlayerIdx;

		private Texture2D m_TexBackground;
		private Texture2D m_TexLannefen;
		private Texture2D m_TexHealthGlow;
		private Texture2D m_TexLannefenGlow;
		private Texture2D m_TexHealth;
		private Texture2D m_TexHealthDamageTaken;
		private Texture2D m_TexLannefenDrained;
		private Texture2D m_TexMeleeReady;
		private Texture2D m_TexDashReady;
		private Texture2D m_TexRemoteMineReady;

		// Constructors
		public PlayerGuiComponent (Entity p_xEntity, int p_iPlayerIdx)
		{
			m_bEnabled = true;
			m_fDissapearTimeTick = 0.0f;
			m_iPlayerIdx = p_iPlayerIdx;
			// Update casts this parent to Player on every call, so it must be a Player.
			m_xParent = p_xEntity;
			m_xType = ComponentType.PlayerGui;
			vPlayerScreenPosition = new Vector3 ();
			vPosition = new Vector2 ();
			m_fLastHealthPercent = 0.0f;	
			m_xBackgroundBar = new cResourceBar();
			m_xBackgroundBar2 = new cResourceBar();
			
			m_xHealthDamageTakenBar = new cResourceBar();
			m_xLannefenDrainedBar = new cResourceBar();
			m_xHealthBar = new cResourceBar();
			m_xLannefenBar = new cResourceBar();
			
			m_xHealthGlowBar = new cResourceBar();
			m_xLannefenGlowBar = new cResourceBar();
			
			m_xMeleeReadyBar = new cResourceBar();
			m_xDashReadyBar = new cResourceBar();
			m_xRemoteMineReadyBar = new cResourceBar();
			
			// SetPositionGui hands the bars the texture fields that LoadContent fills, so
			// registration comes first.
			cGame.s_xGlobalContentRegister.Add(this);					
			SetPositionGui();
		}
		public void LoadContent (ContentState state)
		{
			m_TexBackground = state.Load<Texture2D> ("Texture2D/PlayerGui/GUI/ing-gui-bar");
			m_TexHealth = state.Load<Texture2D> ("Texture2D/PlayerGui/GUI/health-reg");
			m_TexLannefen = state.Load<Texture2D> ("Texture2D/PlayerGui/GUI/abz-reg");
			m_TexHealthGlow = state.Load<Texture2D> ("Texture2D/PlayerGui/GUI/health-gain");
			m_TexLannefenGlow = state.Load<Texture2D> ("Texture2D/PlayerGui/GUI/abz-gain");
			m_TexHealthDamageTaken = state.Load<Texture2D> ("Texture2D/PlayerGui/GUI/health-hurt");
			m_TexLannefenDrained = state.Load<Texture2D> ("Texture2D/PlayerGui/GUI/health-hurt");
			m_TexMeleeReady = state.Load<Texture2D> ("Texture2D/PlayerGui/GUI/melee-icon");
			m_TexDashReady = state.Load<Texture2D> ("Texture2D/PlayerGui/GUI/dash-icon");
			m_TexRemoteMineReady = state.Load<Texture2D> ("Texture2D/PlayerGui/GUI/grenade-icon");
		}
		public void UnloadContent (ContentRegister content, DrawState state)
		{
		}
		
		/// <summary>
		/// Resets each bar's textures and size; it can be rerun because every bar clears its
		/// textures before adding one. Fill bars are 58 by 7, slightly smaller than the 60 by 10
		/// strips so Update can inset them, and the icons are 17 square.
		/// </summary>
		private void SetPositionGui()
		{
			// All bars start at the origin; Update moves them to screen positions on each alive
			// frame.
			Vector2 vHealthX = Vector2.Zero;
			Vector2 vLannefenX = Vector2.Zero;
			Vector2 vHealthGlowX = Vector2.Zero;
			
			m_xBackgroundBar.RemoveAllTextures();
			m_xBackgroundBar.AddTexture(m_TexBackground);
			m_xBackgroundBar.SetSize(new Vector2(BAR_SIZE_X, BAR_SIZE_Y));
			m_xBackgroundBar.FitTexture();
			
			m_xBackgroundBar2.RemoveAllTextures();
			m_xBackgroundBar2.AddTexture(m_TexBackground);
			m_xBackgroundBar2.SetSize(new Vector2(BAR_SIZE_X, BAR_SIZE_Y));
			m_xBackgroundBar2.FitTexture();
			
			m_xHealthBar.RemoveAllTextures();
			m_xHealthBar.AddTexture(m_TexHealth);
			m_xHealthBar.SetSize(new Vector2(58,7));			
			m_xHealthBar.SetPosition(vHealthX);
		
			m_xLannefenBar.RemoveAllTextures();
			m_xLannefenBar.AddTexture(m_TexLannefen);
			m_xLannefenBar.SetSize(new Vector2(58, 7));
			m_xLannefenBar.SetPosition(vLannefenX);

			m_xHealthGlowBar.RemoveAllTextures();
			m_xHealthGlowBar.AddTexture(m_TexHealthGlow);
			m_xHealthGlowBar.SetSize(new Vector2(58,7));
			m_xHealthGlowBar.SetPosition(vHealthGlowX);
			
			m_xLannefenGlowBar.RemoveAllTextures();
			m_xLannefenGlowBar.AddTexture(m_TexLannefenGlow);
			m_xLannefenGlowBar.SetSize(new Vector2(58, 7));
			
			m_xHealthDamageTakenBar.RemoveAllTextures();
			m_xHealthDamageTakenBar.AddTexture(m_TexHealthDamageTaken);
			m_xHealthDamageTakenBar.SetSize(new Vector2(58,7));			
			m_xHealthDamageTakenBar.SetPosition(vHealthX);
			// The trailing bar starts empty with regen enabled at a negative rate; Update itself
			// only raises it to match health or sets it to zero.
			m_xHealthDamageTakenBar.RegenEnabled = true;
			m_xHealthDamageTakenBar.RegenPercent = -0.08f;
			m_xHealthDamageTakenBar.SetPercent(0.0f);


			
			m_xLannefenDrainedBar.RemoveAllTextures();
			m_xLannefenDrainedBar.AddTexture(m_TexLannefenDrained);
			m_xLannefenDrainedBar.SetSize(new Vector2(58,7));
			m_xLannefenDrainedBar.SetPosition(vLannefenX);
			// Same trailing setup for Lannefen.
			m_xLannefenDrainedBar.RegenEnabled = true;
			m_xLannefenDrainedBar.RegenPercent = -0.08f;
			m_xLannefenDrainedBar.SetPercent(0.0f);
			

			
			m_xMeleeReadyBar.RemoveAllTextures();
			m_xMeleeReadyBar.AddTexture(m_TexMeleeReady);
			m_xMeleeReadyBar.SetSize(new Vector2(RADIOBAR_SIZE_X, RADIOBAR_SIZE_Y));

			m_xDashReadyBar.RemoveAllTextures();
			m_xDashReadyBar.AddTexture(m_TexDashReady);
			m_xDashReadyBar.SetSize(new Vector2(RADIOBAR_SIZE_X, RADIOBAR_SIZE_Y));
			
			m_xRemoteMineReadyBar.RemoveAllTextures();
			m_xRemoteMineReadyBar.AddTexture(m_TexRemoteMineReady);
			m_xRemoteMineReadyBar.SetSize(new Vector2(RADIOBAR_SIZE_X, RADIOBAR_SIZE_Y));
			// Everything starts hidden until the first alive Update shows it.
			GuiVisible(false);
		}
		
		public override void Update(Entity xEntity, UpdateState p_xState)
		{
			base.Update(xEntity, p_xState);
			
			// Dead: count time toward DISSAPEAR_TIME, hide every bar through GuiAlive(false) each
			// frame and empty both trailing bars so no stale loss mark shows on return. Layout is
			// not updated while dead.
			if(((Player)m_xParent).m_bIsDead)
			{
				m_fDissapearTimeTick += p_xState.DeltaTimeSeconds;
				if(m_fDissapearTimeTick >= DISSAPEAR_TIME)
				{
					GuiVisible(false);
				}
				GuiAlive(false);
				m_xHealthDamageTakenBar.SetPercent(0.0f);
				m_xLannefenDrainedBar.SetPercent(0.0f);
			}
			else
			{
				// Alive: restart the timer and show every bar first; the checks below then hide
				// the glows and ready icons that should not draw this frame.
				m_fDissapearTimeTick = 0.0f;
				GuiVisible(true);
				// Health and Lannefen are 0 to 100 values; scaling by 0.01 turns 75 health into a
				// 0.75 fill.
				m_xHealthBar.SetPercent(((Player)m_xParent).Health * 0.01f);			
				m_xLannefenBar.SetPercent(((Player)m_xParent).Lannefen * 0.01f);
				
				m_xHealthGlowBar.SetPercent(((Player)m_xParent).Health * 0.01f);
				m_xLannefenGlowBar.SetPercent(((Player)m_xParent).Lannefen * 0.01f);
				
				// At zero health the trailing bar is emptied and the glow hidden.
				if(m_xHealthBar.Percent <= 0.0f)
				{
					m_xHealthDamageTakenBar.SetPercent(0.0f);
					
					m_xHealthGlowBar.bDraw = false;
				}
				else
				{
					// A trailing bar below the fill means health rose, so it jumps to the fill and
					// the glow stays off. Otherwise health fell or held: trailing 0.8 with health
					// 0.6 keeps the trailing bar at 0.8 and draws the glow.
					if(m_xHealthDamageTakenBar.Percent < m_xHealthBar.Percent)
					{
						m_xHealthDamageTakenBar.SetPercent(m_xHealthBar.Percent);
						
						m_xHealthGlowBar.bDraw = false;
					}
					else
					{
						m_xHealthGlowBar.bDraw = true;
					}
				}
				
				
				// Same rules for Lannefen and its drained bar.
				if(m_xLannefenBar.Percent <= 0.0f)
				{
					m_xLannefenDrainedBar.SetPercent(0.0f);
					
					m_xLannefenGlowBar.bDraw = false;
				}
				else
				{
					if(m_xLannefenDrainedBar.Percent < m_xLannefenBar.Percent)
					{
						m_xLannefenDrainedBar.SetPercent(m_xLannefenBar.Percent);
						
						m_xLannefenGlowBar.bDraw = false;
					}
					else
					{
						m_xLannefenGlowBar.bDraw = true;
					}
				}
				
			// GuiVisible(true) above turned every icon on, so an icon is hidden only while its
			// ability's cooldown percent is below 1: 0.4 hides the melee icon, 1.0 leaves it
			// shown.
			if(((Player)m_xParent).PlayerAbilityComponent.Melee.fCooldownPercent < 1.0f)
			{
				m_xMeleeReadyBar.bDraw = false;
			}
			
			if(((Player)m_xParent).PlayerAbilityComponent.Dash.fCooldownPercent < 1.0f)
			{
				m_xDashReadyBar.bDraw = false;
			}
			
			if(((Player)m_xParent).PlayerAbilityComponent.RemoteMine.fCooldownPercent < 1.0f)
			{
				m_xRemoteMineReadyBar.bDraw = false;
			}
			
			// Any change in health since the last alive frame forces the health glow on,
			// overriding the choice made above.
			if(m_fLastHealthPercent != m_xHealthBar.Percent)
			{
				m_xHealthGlowBar.bDraw = true;
			}
			
			m_fLastHealthPercent = m_xHealthBar.Percent;
			
			// Take a point 150 up and 150 back along Z from the player so the display sits above
			// the model, then project it onto the screen draw target.
			vPlayerScreenPosition = m_xParent.Transform.Position;
			vPlayerScreenPosition.Y += 150.0f;
			vPlayerScreenPosition.Z -= 150.0f;
		
			cGame.s_xCamera.ProjectToTarget(ref vPlayerScreenPosition, out vPosition, cGame.s_xDrawTargetScreen);
			// Shift left by 30, half of BAR_SIZE_X, so the 60-wide strip is centred on the
			// projected point.
			vPosition.X -= 30.0f;
		
			m_xBackgroundBar.SetPosition(vPosition);
			// The second strip sits one BAR_SIZE_Y (10) from the first and holds the Lannefen
			// bars.
			m_xBackgroundBar2.SetPosition(vPosition.X, vPosition.Y - 10.0f);
			
			// Fill, trailing and glow bars of a pair share one position so they overlap; the 1 and
			// 2 offsets inset the 58 by 7 fills inside their strip.
			m_xHealthBar.SetPosition(vPosition.X + 1, vPosition.Y + 2);
			m_xHealthDamageTakenBar.SetPosition(vPosition.X + 1, vPosition.Y + 2);
			m_xHealthGlowBar.SetPosition(vPosition.X + 1, vPosition.Y + 2);
			
			// Inset in the second strip: -10 for the strip plus 2 gives -8.
			m_xLannefenBar.SetPosition(vPosition.X + 1, vPosition.Y - 8);
			m_xLannefenDrainedBar.SetPosition(vPosition.X + 1, vPosition.Y - 8);
			m_xLannefenGlowBar.SetPosition(vPosition.X + 1, vPosition.Y - 8);
			
			// Icons sit 20 from the strip at x offsets 1, 21.3 and 43.6 for the 17-wide icons:
			// remote mine, dash, melee.
			m_xRemoteMineReadyBar.SetPosition(vPosition.X + 1, vPosition.Y + 20);
			m_xDashReadyBar.SetPosition(vPosition.X + (21.3f), vPosition.Y + 20);
			m_xMeleeReadyBar.SetPosition(vPosition.X + (43.6f), vPosition.Y + 20);
			}
		}
		
		/// <summary>
		/// Sets the draw flag of all eleven bars to the given value.
		/// </summary>
		private void GuiVisible(bool p_bVisible)
		{
			m_xBackgroundBar.bDraw = p_bVisible;
			m_xBackgroundBar2.bDraw = p_bVisible;
			
			m_xHealthBar.bDraw = p_bVisible;
			m_xLannefenBar.bDraw = p_bVisible;
			
			m_xHealthGlowBar.bDraw = p_bVisible;
			m_xLannefenGlowBar.bDraw = p_bVisible;
			
			m_xHealthDamageTakenBar.bDraw = p_bVisible;
			m_xLannefenDrainedBar.bDraw = p_bVisible;
			
			
			
			m_xDashReadyBar.bDraw = p_bVisible;
			m_xMeleeReadyBar.bDraw = p_bVisible;
			m_xRemoteMineReadyBar.bDraw = p_bVisible;
		}
		
		/// <summary>
		/// Also sets all eleven flags; Update's dead branch calls it every frame, while its
		/// GuiVisible(false) waits for the timer.
		/// </summary>
		private void GuiAlive(bool p_bVisible)
		{
			m_xBackgroundBar.bDraw = p_bVisible;
			m_xBackgroundBar2.bDraw = p_bVisible;
			
			m_xHealthBar.bDraw = p_bVisible;
			m_xLannefenBar.bDraw = p_bVisible;
			
			m_xHealthGlowBar.bDraw = p_bVisible;
			m_xLannefenGlowBar.bDraw = p_bVisible;
			
			m_xHealthDamageTakenBar.bDraw = p_bVisible;
			m_xLannefenDrainedBar.bDraw = p_bVisible;
			
			m_xDashReadyBar.bDraw = p_bVisible;
			m_xMeleeReadyBar.bDraw = p_bVisible;
			m_xRemoteMineReadyBar.bDraw = p_bVisible;
		}
		
		/// <summary>
		/// Puts one fill on the two main bars, their glows and the first strip; trailing bars, the
		/// second strip and the icons keep their values.
		/// </summary>
		private void SetPercentAll(float p_fPercent)
		{
			m_xHealthBar.SetPercent(p_fPercent);
			m_xLannefenBar.SetPercent(p_fPercent);
			
			m_xHealthGlowBar.SetPercent(p_fPercent);
			m_xLannefenGlowBar.SetPercent(p_fPercent);
	
			m_xBackgroundBar.SetPercent(p_fPercent);
		}
		#region IEntity Members
		/// <summary>
		/// Releases all eleven bars and drops texture references before the base release.
		/// </summary>
		public override void Release ()
		{
		
		m_xBackgroundBar.Release();
		m_xBackgroundBar2.Release();
		
		m_xHealthBar.Release();
		m_xLannefenBar.Release();
		
		m_xHealthGlowBar.Release();
		m_xLannefenGlowBar.Release();
		
		m_xHealthDamageTakenBar.Release();
		m_xLannefenDrainedBar.Release();
		
		m_xDashReadyBar.Release();
		m_xMeleeReadyBar.Release();
		m_xRemoteMineReadyBar.Release();		
		
		m_TexBackground = null;
		m_TexHealth = null;
		m_TexLannefen = null;
		
		m_TexHealthGlow = null;
		m_TexLannefenGlow = null;
		
		m_TexRemoteMineReady = null;
		m_TexMeleeReady = null;
		m_TexDashReady = null;	
		
		base.Release ();
		}
		#endregion
		
		/// <summary>
		/// True shows every bar and false hides it; both branches call GuiAlive and GuiVisible with
		/// the same value.
		/// </summary>
		public bool Enabled
		{
			set
			{
				m_bEnabled = value;
				
				if(m_bEnabled)
				{					
					GuiAlive(true);
					GuiVisible(true);
				}
				else
				{				
					GuiAlive(false);
					GuiVisible(false);
				}
			}
			
			get
			{
				return(m_bEnabled);
			}
		}
	}
}
