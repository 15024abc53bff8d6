using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xen;

namespace LorroBex
{
	/// <summary>
	/// Plays cues for one entity. One-shot cues and looping cues are kept in separate lists, and a
	/// cue name is present at most once across both lists.
	/// </summary>
	public class AudioComponent : Component
	{
		#region - Members -
		#region - Static -
		public static bool s_b3DEnabledAll = true; // Mostly debugging and testing issues.
		public static bool s_bEnabled = true;
		#endregion
		private List<Cue> m_lCue;
		private List<Cue> m_lLoopCue;
		private AudioEmitter m_xAudioEmitter; // The emitter position of this audiocomponent.
		private bool m_b3DEnabled;
		private bool m_bEnabled; // Local enabled.
		#endregion
		#region - Methods -
		public AudioComponent( Entity p_xParent, bool p_b3DEnabled )
		{
			m_xParent = p_xParent;
			m_lCue = new List<Cue>();
			m_lLoopCue = new List<Cue>();
			m_xType = ComponentType.Audio;
			m_xAudioEmitter = new AudioEmitter();
			m_xAudioEmitter.Up = new Vector3( 0, 1, 0 );
			m_xAudioEmitter.Forward = new Vector3( 0, 0, -1 );
			m_xAudioEmitter.Position = Vector3.Zero;
			m_b3DEnabled = p_b3DEnabled;
			// The global switch is read only here; a later global disable is handled in Update.
			if( s_bEnabled == false )
			{
				this.m_bEnabled = false;
				return;
			}
			m_bEnabled = true;
		}

		/// <summary>
		/// Play cue.
		/// </summary>
		/// <param name="audioName">The cue name.</param>
		public void PlayCue( string audioName, bool loop )
		{
			// A name already held in either list is ignored, so the same cue never overlaps
			// itself.
			if( m_bEnabled == false )
				return;
			// Return if cue is already playing.
			for( int i = 0; i < m_lCue.Count; i++ )
			{
				if( m_lCue[i].Name == audioName )
				{
					return;
				}
			}
			// Return if cue is already looping.
			for( int i = 0; i < m_lLoopCue.Count; i++ )
			{
				if( m_lLoopCue[i].Name == audioName )
				{
					return;
				}
			}

			// The new cue is always the last element, and its 3D settings are applied before Play
			// so it starts at the entity's position.
			if( !loop )
			{
				// Get new cue.
				m_lCue.Add( cAudioManager.GetInstance().GetCue( audioName ) );
				// Set 3D (even if it isn't needed).
                if (s_b3DEnabledAll)
                { 
				    if( this.m_b3DEnabled && this.m_xParent != null )
				    {
					    // Position from the parent transform.
					    if( m_xParent.Transform != null ) this.m_xAudioEmitter.Position = m_xParent.Transform.Position;
					    else m_xAudioEmitter.Position = Microsoft.Xna.Framework.Vector3.Zero;
					    // Forward from velocity.
					    if( m_xParent.Move != null ) m_xAudioEmitter.Forward = m_xParent.Move.Velocity;
					    else m_xAudioEmitter.Forward = new Microsoft.Xna.Framework.Vector3( 0, 0, -1 );
					    // Apply 3D changes, if any.
					    m_lCue[m_lCue.Count-1].Apply3D( cAudioManager.GetInstance().m_alListener, this.m_xAudioEmitter );
				    }
                }
				// Play cue.
				m_lCue[m_lCue.Count-1].Play();
			}
			else
			{
				// Get new cue.
				m_lLoopCue.Add( cAudioManager.GetInstance().GetCue( audioName ) );
				// Set 3D (even if it isn't needed).
                if (s_b3DEnabledAll)
                {
				    if( this.m_b3DEnabled && this.m_xParent != null )
				    {
					    // Position from the parent transform.
					    if( m_xParent.Transform != null ) m_xAudioEmitter.Position = m_xParent.Transform.Position;
					    else m_xAudioEmitter.Position = Microsoft.Xna.Framework.Vector3.Zero;
					    // Forward from velocity.
					    if( m_xParent.Move != null ) m_xAudioEmitter.Forward = m_xParent.Move.Velocity;
					    else m_xAudioEmitter.Forward = new Microsoft.Xna.Framework.Vector3( 0, 0, -1 );
					    // Apply 3D changes, if any.
					    m_lLoopCue[m_lLoopCue.Count-1].Apply3D( cAudioManager.GetInstance().m_alListener, m_xAudioEmitter );
				    }
                }
				// Play cue.
				m_lLoopCue[m_lLoopCue.Count-1].Play();
			}
		}

		public void PlayLoopCue()
		{
			// Restarts every looping cue that has stopped by replacing it with a fresh cue from
			// its sound bank.
			for (int i = 0; i < m_lLoopCue.Count; i++)
			{
				// Construct the SoundBank string.
				string sPath = "Content/Audio/" + m_lLoopCue[i].Name[0] + m_lLoopCue[i].Name[1] + m_lLoopCue[i].Name[2] + ".xsb";

				// Find the SoundBank.
				SoundBank xSB;
				cAudioManager.GetInstance().SBDictionary.TryGetValue(sPath, out xSB);

				if( m_lLoopCue[i].IsStopped )
				{
					// The name needs to be copied, because it will be dropped when a cue is disposed.
					string sName = m_lLoopCue[i].Name;

					// Get rid of old cue.
					m_lLoopCue[i].Dispose();

					// Set a new cue for this spot in the list.
					// If needed, set 3D, go get a cue etc.
					m_lLoopCue[i] = xSB.GetCue( sName );

                    if (s_b3DEnabledAll)
                    {
					    if( this.m_b3DEnabled && this.m_xParent != null )
					    {
						    // Position from the parent transform.
						    if( m_xParent.Transform != null ) this.m_xAudioEmitter.Position = m_xParent.Transform.Position;
						    else m_xAudioEmitter.Position = Microsoft.Xna.Framework.Vector3.Zero;
						    // Forward from velocity.
						    if( m_xParent.Move != null ) m_xAudioEmitter.Forward = m_xParent.Move.Velocity;
						    else m_xAudioEmitter.Forward = new Microsoft.Xna.Framework.Vector3( 0, 0, -1 );
						    // Apply 3D changes, if any.
						    m_lLoopCue[i].Apply3D( cAudioManager.GetInstance().m_alListener, m_xAudioEmitter );
					    }
                    }
					// Play cue.
					m_lLoopCue[i].Play();
				}
			}
		}

		/// <summary>
		/// Order per frame: dispose finished one-shots, restart stopped loops, then update 3D on
		/// the cues that are playing.
		/// </summary>
		public override void Update (Entity xEntity, Xen.UpdateState p_xState)
		{
			base.Update (xEntity, p_xState);
			if( this.m_bEnabled == false )
				return;
			// Setting Enabled to false releases and empties both lists, so the rest of this frame
			// has nothing to process.
			if( s_bEnabled == false )
			{
				this.Enabled = false;
			}
			#region - Kill old cues -
			// Iterates backwards so RemoveAt does not skip the element after a removed one.
			for (int i = m_lCue.Count-1; i >= 0 ; i--)
			{
				if (m_lCue[i].IsStopped == true)
				{
					m_lCue[i].Dispose();
					m_lCue.RemoveAt(i);
				}
			}
			#endregion
			#region - Play looping cues, if any -
			PlayLoopCue();
			#endregion
			#region - Set 3D, if needed -
            if (s_b3DEnabledAll)
            {
			    if( this.m_b3DEnabled && this.m_xParent != null )
			    {
				    // Position from the parent transform.
				    if( m_xParent.Transform != null ) this.m_xAudioEmitter.Position = m_xParent.Transform.Position;
				    else m_xAudioEmitter.Position = Microsoft.Xna.Framework.Vector3.Zero;
				    // Forward from velocity.
				    if( m_xParent.Move != null ) m_xAudioEmitter.Forward = m_xParent.Move.Velocity;
				    else m_xAudioEmitter.Forward = new Microsoft.Xna.Framework.Vector3( 0, 0, -1 );

				    for (int i = m_lCue.Count-1; i >= 0; i--)
				    {
					    if (m_lCue[i].IsPlaying == true)
					    {
						    m_lCue[i].Apply3D(cAudioManager.GetInstance().m_alListener, m_xAudioEmitter);
					    }
				    }

				    for (int i = 0; i < m_lLoopCue.Count; i++)
				    {
					    if (m_lLoopCue[i].IsPlaying == true)
					    {
						    m_lLoopCue[i].Apply3D(cAudioManager.GetInstance().m_alListener, m_xAudioEmitter);
					    }
				    }
			    }
            }
			#endregion
		}
		
		/// <summary>
		/// Marks a cue for stop and release (delete from cueList AND 
		/// from audiomanagerList (CList)) when it is played.
		/// </summary>
		/// <param name="p_sCue">The cue name.</param>
		public void ReleaseCue(string p_sCue)
		{
			// Normal play once cue.
			for (int i = 0; i < m_lCue.Count; i++)
			{
				// PlayCue keeps names unique, so at most one entry can match.
				if (m_lCue[i].Name == p_sCue)
				{
					// Find it in the AudioManagers CList.
					for (int k = cAudioManager.GetInstance().CList.Count-1; k >= 0; k--)
					{
						// If found, remove it from CList.
						if( cAudioManager.GetInstance().CList[k] == m_lCue[i] )
						{
							cAudioManager.GetInstance().CList[k].Dispose();
							cAudioManager.GetInstance().CList.RemoveAt(k);
							break;
						}
					}
					m_lCue[i].Dispose();
					// Remove it from cue list.
					m_lCue.RemoveAt(i);
					// Once a one-shot matches, the looping list is not searched.
					return;
				}
			}
			
			// Looping cue.
			for (int i = 0; i < m_lLoopCue.Count; i++)
			{
				if (m_lLoopCue[i].Name == p_sCue)
				{
					// Find it in the AudioManagers CList.
					for (int k = cAudioManager.GetInstance().CList.Count-1; k >= 0; k--)
					{
						// If found, remove it from CList.
						if( cAudioManager.GetInstance().CList[k] == m_lLoopCue[i] )
						{
							cAudioManager.GetInstance().CList[k].Dispose();
							cAudioManager.GetInstance().CList.RemoveAt(k);
							break;
						}
					}
					m_lLoopCue[i].Dispose();
					// Remove it from looping list.
					m_lLoopCue.RemoveAt(i);
					return;
				}
			}
		}

        /// <summary>
        /// Disposes every cue in both lists and removes the same instances from the manager's CList
        /// before the base release.
        /// </summary>
        public override void Release ()
        {
			for (int i = m_lCue.Count-1; i >= 0; i--)
            {
                 // Find it in the AudioManagers CList.
				for (int k = cAudioManager.GetInstance().CList.Count-1; k >= 0; k--)
				{
					// If found, remove it from CList.
					if( cAudioManager.GetInstance().CList[k] == m_lCue[i] )
					{
						cAudioManager.GetInstance().CList[k].Dispose();
						cAudioManager.GetInstance().CList.RemoveAt(k);
						break;
					}
				}
				m_lCue[i].Dispose();
				// Remove it from cue list.
				m_lCue.RemoveAt(i);
            }
			for (int i = m_lLoopCue.Count-1; i >= 0; i--)
            {
                // Find it in the AudioManagers CList.
				for (int k = cAudioManager.GetInstance().CList.Count-1; k >= 0; k--)
				{
					// If found, remove it from CList.
					if( cAudioManager.GetInstance().CList[k] == m_lLoopCue[i] )
					{
						cAudioManager.GetInstance().CList[k].Dispose();
						cAudioManager.GetInstance().CList.RemoveAt(k);
						break;
					}
				}
				m_lLoopCue[i].Dispose();
				// Remove it from looping list.
				m_lLoopCue.RemoveAt(i);
            }
            base.Release();
        }

		/// <summary>
		/// Setting false releases all cues. Setting true restarts nothing, so released cues stay
		/// gone until PlayCue is called again.
		/// </summary>
		public bool Enabled
		{
			set
			{
				m_bEnabled = value;
				if( m_bEnabled == false )
				{
					// We want to keep the animComponent, so set local.
					Entity temp = m_xParent;
					Release();
					m_xParent = temp;
				}
			}
			get
			{
				return m_bEnabled;
			}
		}
		#endregion
	}
}
