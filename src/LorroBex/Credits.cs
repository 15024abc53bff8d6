/*
 * Shows a scrolling credits screen over a textured, darkened full-window background while looping
 * music plays. The constructor builds one cText per line, stacked by list index at negative Y, and
 * starts the music on a new entity stored in State's m_xBGM. Update moves every line by the
 * current speed once enough frame time has built up, lets the chosen player speed the scroll up or
 * run it backward, and calls Destroy once the last line passes Y = 0 or B or Back is released.
 * Release undoes everything the constructor set up.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xen;
using Xen.Graphics;
using Xen.Ex.Graphics2D;
using Xen.Camera;
using Xen.Input;
using Xen.Input.State;

namespace LorroBex
{
    public class Credits : Entity, IContentOwner
	{
		#region - Members -
        /// <summary>
        /// Step added to each line's Y per move: SPEED normally, SPEED_EXTRA when sped up,
        /// -SPEED_EXTRA when scrolling back.
        /// </summary>
        const float SPEED = 1.0f;
        const float SPEED_EXTRA = 12.0f;

		private List<cText> m_axTexts;
		private float m_fMoveInterval;
		private float m_fMoveTick;
		private float fSpeed;
		private TexturedElement m_xBg;
		private SolidColourElement m_xBgAlpha;
		/// <summary>
		/// Index into PlayerInput of the only pad this screen reads.
		/// </summary>
		private int m_iPlayerIdx;
		#endregion
		#region - Methods -
		public Credits( int p_iPlayerIdx )
		{
			m_iPlayerIdx = p_iPlayerIdx;
			// The shared cText.bDrawAll flag stays false while the credits exist, and each credit
			// line is marked bSpecialDraw instead; Release sets the flag back to true.
			cText.bDrawAll = false;
			// 2D Bg init.
			m_xBg		 = new TexturedElement( new Vector2( cGame.s_WindowWidth, cGame.s_WindowHeight ) );
			// Registering as a content owner is what lets LoadContent give m_xBg its texture.
			cGame.s_xContentRegister.Add(this);
			cGame.s_xDrawTargetScreenGui.Add( m_xBg );

			// Update interval.
			m_fMoveInterval = 0.04f;
			// Move ticker.
			m_fMoveTick = 0.0f;
			// Speed.
			fSpeed		= SPEED;
			// Text list.
			m_axTexts = new List<cText>();
			// Each entry is one row; empty strings are spacer rows, since vertical spacing comes
			// only from the list index.
			m_axTexts.Add(new cText("LANNEFEN"));
			m_axTexts.Add(new cText("Developed by BELDELIA, 2009-2010"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Producers -"));
			m_axTexts.Add(new cText("Anton Berglund"));
			m_axTexts.Add(new cText("Lena Sjoberg"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Lead Game Designer -"));
			m_axTexts.Add(new cText("Anton Berglund"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Game Designers -"));
			m_axTexts.Add(new cText("Anton Berglund"));
			m_axTexts.Add(new cText("Erik Lindqvist Holm"));
			m_axTexts.Add(new cText("Lena Sjoberg"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Lead Programmer -"));
			m_axTexts.Add(new cText("Oskar Nyman"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Programmers -"));
			m_axTexts.Add(new cText("Oskar Nyman"));
            m_axTexts.Add(new cText("Kamran \"Kam\" Rostami"));
			m_axTexts.Add(new cText("Erik Lindqvist Holm"));
			m_axTexts.Add(new cText("Per Wiklund"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Lead Graphics Artist -"));
			m_axTexts.Add(new cText("Lena Sjoberg"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - 2D Artists -"));
			m_axTexts.Add(new cText("Lena Sjoberg"));
			m_axTexts.Add(new cText("Maja Ekberg"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - 3D Artists -"));
			m_axTexts.Add(new cText("Simon Falk"));
			m_axTexts.Add(new cText("Anton Berglund"));
			m_axTexts.Add(new cText("Ida Norberg"));
			m_axTexts.Add(new cText(""));
			
			m_axTexts.Add(new cText(" - Motion Capture Actor -"));
			m_axTexts.Add(new cText("Anton Berglund"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Motion Capture Processing -"));
			m_axTexts.Add(new cText("Simon Falk"));
			m_axTexts.Add(new cText("Ida Norberg"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Animation -"));
			m_axTexts.Add(new cText("Arben Kelmendi"));
			m_axTexts.Add(new cText("Simon Falk"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Lead of QA Testers -"));
			m_axTexts.Add(new cText("Kamran \"Kam\" Rostami"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - QA Testers -"));
			m_axTexts.Add(new cText("Hugo Strand"));
			m_axTexts.Add(new cText("Samir Yacoub"));
			m_axTexts.Add(new cText("Tom Ahlin"));
			m_axTexts.Add(new cText("Karim Haddad"));
			m_axTexts.Add(new cText("Viktor Palm"));
			m_axTexts.Add(new cText("Markus Reed"));
			m_axTexts.Add(new cText("Elsa Granlund"));
			m_axTexts.Add(new cText("Rowan Reed"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Music and Sound Effects -"));
			m_axTexts.Add(new cText("Felix Strom"));
			m_axTexts.Add(new cText("Tilda Bergh"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Trailer -"));
			m_axTexts.Add(new cText("Arben Kelmendi"));
			m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText(" - Special Thanks -"));
			m_axTexts.Add(new cText("Martin Hale, Creator of Xen Graphics API"));
			m_axTexts.Add(new cText("Peter Crane, Microsoft"));
			m_axTexts.Add(new cText("Sofia Lund, Johan Lund and Daniel Moberg, Booth at GGA"));
			m_axTexts.Add(new cText("Theo \"Fixer\" Hedlund"));
			m_axTexts.Add(new cText(""));

            m_axTexts.Add(new cText("Visit our group at facebook and"));
            m_axTexts.Add(new cText("our channel in YouTube at http://www.youtube.com/BeldeLia"));
            m_axTexts.Add(new cText(""));

			m_axTexts.Add(new cText("Thank you for playing Lannefen!"));

			// Pos for first text (change here).
			int iLongestText = 0;
			for( int i = 0; i < m_axTexts.Count; i++ )
			{
				m_axTexts[i].bSpecialDraw = true;
				m_axTexts[i].Position = new Vector2( cGame.s_WindowWidth * 0.5f - (m_axTexts[i].Size.X * 0.5f), -((cGame.s_WindowHeight * 0.5f) + (i * m_axTexts[i].Size.Y) + 4.0f));
				if( m_axTexts[i].Size.X > iLongestText )
					iLongestText = (int)m_axTexts[i].Size.X;
			}

			// PlayCue with loop true puts the music in the looping list, which
			// AudioComponent.PlayLoopCue replays whenever it stops; false turns off 3D
			// positioning.
			State.GetInstance().m_xBGM = new Entity();
			State.GetInstance().m_xBGM.AddComponent( new AudioComponent( State.GetInstance().m_xBGM, false ) );
			State.GetInstance().m_xBGM.Audio.PlayCue("BGMLoop", true );

			// Black at alpha 160 of 255, alpha-blended over the whole window, dims the background.
			m_xBgAlpha = new SolidColourElement(new Color(0,0,0,160), new Vector2(cGame.s_WindowWidth, cGame.s_WindowHeight) );
			m_xBgAlpha.AlphaBlendState = Xen.Graphics.AlphaBlendState.Alpha;
			cGame.s_xDrawTargetScreenGui.Add( m_xBgAlpha );
		}

		/// <summary>
		/// Called when all content providers have registered.
		/// Use this method to discover other content providers.
		/// </summary>
		public void LoadContent(ContentState state)
		{
			m_xBg.Texture = state.Load<Texture2D>( "Texture2D/Credits2" );
		}

		/// <summary>
		/// Called to unload content from the CPU or GPU. Only dispose
		/// of contents that you explicitly load yourself.
		/// </summary>
		public void UnloadContent(ContentRegister content, DrawState state)
		{
		}

		public override void Update(Xen.UpdateState p_xState)
		{
			base.Update (p_xState);

			#region - Move text -
			// At most one move per Update; the tick resets to 0 instead of subtracting the
			// interval, so leftover time is dropped and moves stay under about 25 per second.
			if( m_fMoveTick >= m_fMoveInterval )
			{
				m_fMoveTick = 0;
				#region - Move text -
				for( int i = 0; i < m_axTexts.Count; i++ )
				{
					if( m_axTexts[0].Position.Y < -(cGame.s_WindowHeight * 0.5f) - 4.0f )
					{
						for( int j = 0; j < m_axTexts.Count; j++ )
						{
							m_axTexts[j].Position = new Vector2( m_axTexts[j].Position.X, -((cGame.s_WindowHeight * 0.5f) + (j * m_axTexts[j].Size.Y) + 4.0f) );
						}
						break;
					}
					m_axTexts[i].Position = new Vector2( m_axTexts[i].Position.X, m_axTexts[i].Position.Y + fSpeed );
				}
				#endregion
			}
			m_fMoveTick += p_xState.DeltaTimeSeconds;

			// With the example above and n lines, the list ends after 364 + (n - 1) * 20 units of
			// movement.
			if( m_axTexts[m_axTexts.Count-1].Position.Y > 0 )
			{
				Destroy();
			}
			#endregion
			#region - Handle Input -
			int idx = m_iPlayerIdx;
			#region - Check For speed up -
			// A takes priority over the stick; stick up beyond 0.5 speeds up, stick down beyond
			// -0.5 runs backward.
			if( p_xState.PlayerInput[idx].InputState.Buttons.A.IsDown )
			{
				fSpeed = SPEED_EXTRA;
			}
            else if (p_xState.PlayerInput[idx].InputState.ThumbSticks.LeftStick.Y > 0.5f)
            {
                fSpeed = SPEED_EXTRA;
            }
            else if (p_xState.PlayerInput[idx].InputState.ThumbSticks.LeftStick.Y < -0.5f)
			{
				fSpeed = -SPEED_EXTRA;
			}
			else
			{
				fSpeed = SPEED;
			}
			#endregion

            if (p_xState.PlayerInput[idx].InputState.Buttons.B.OnReleased ||
                p_xState.PlayerInput[idx].InputState.Buttons.Back.OnReleased )
			{
				Destroy();
			}
			#endregion
		}

		public override void Release()
		{
			// The null checks let a repeated call skip the text list and music entity once they
			// have been cleared.
			base.Release ();
			cGame.s_xDrawTargetScreenGui.Remove( m_xBg );
			cGame.s_xDrawTargetScreenGui.Remove( m_xBgAlpha );
			cText.bDrawAll = true;
			MainMenuState.s_xCredits = null;
			if( m_axTexts != null )
			{
				for( int i = m_axTexts.Count-1; i >= 0; i-- )
				{
					m_axTexts[i].Release();
				}
				m_axTexts = null;
			}
			if( State.GetInstance().m_xBGM != null )
			{
				State.GetInstance().m_xBGM.Release();
				State.GetInstance().m_xBGM = null;
			}
		}
		#endregion
	}
}
