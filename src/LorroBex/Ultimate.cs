/*
 * Player ultimate ability. Activate needs the ability off cooldown, not globally disabled and more
 * than 30 Lannefen; it turns on the ultra camera for the owner, immobilizes the owner for 0.5 and
 * starts the ultimate animation. Update runs at half rate from the update manager and calls
 * CastAbility whenever m_bCast is set. CastAbility spawns and explodes an UltimateEntity, picks a
 * tier from 1 to 3 from the owner's Lannefen, empties Lannefen, shakes the camera and plays the
 * tier's sound. ExplodeSoundUpdate then ramps volume for tier 3 and releases the cue.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xen;
using Xen.Graphics;
using Xen.Input.State;
using Xen.Ex.Geometry;
using Xen.Ex.Graphics;

namespace LorroBex
{
	public class Ultimate : Ability
	{
		public AudioCategory m_xAudioCat;
		public float m_fVolume;
		public float m_fLowPass;
		public float m_fLowPassTick;
		public float m_fExplodeSoundTime;
		public float m_fExplodeSoundTick;
		
		/// <summary>
		/// Static flags shared by every instance: bUltraCam is raised on activation, and s_bDisable
		/// blocks Activate for all players.
		/// </summary>
		public static bool bUltraCam;
		public static bool s_bDisable;
		UltimateEntity m_xUltimate;
		UltimateData m_xUltimateData;
		public bool m_bIsActive;
		public bool m_bIsCharging;
		
		private bool m_bPlayExplodeSound;
		private float[] m_afUltimateUpgradeAmount= new float[2]{ 70.0f, 100.0f };
		/// <summary>
		/// Tier chosen at cast time, 1 to 3; drives camera shake and sound choice.
		/// </summary>
		private int m_iUltiLevel;
		private string m_sAudioName;
		
		public Ultimate(Entity p_xOwner)
		{
			m_xOwner = (Player)p_xOwner;
			m_bIsActive = false;
			// Overwritten by SetLevel below with the table value.
			m_fCastTime = 5f;	
			iLevel = 0;
			m_fLowPassTick = 0.0f;
			m_fExplodeSoundTick = 0.0f;
			
			m_iUltiLevel = 1;
			
			SetLevel(iLevel);

			// Registered here and removed in Release.
			cGame.s_xUpdateMgr.Add(this);
			bUltraCam = false;
		}
		
		/// <summary>
		/// Clamps the level to 0 through iLevelsCnt - 1 of s_DashData and returns false when
		/// clamping happened: 5 with a count of 3 becomes 2 and returns false. The clamped level
		/// picks the ultimate data row, cast time and cooldown, and is written to the owner's
		/// player data.
		/// </summary>
		public bool SetLevel(int p_iLevel)
		{
			bool bRet = true;
			iLevel = p_iLevel;
			
	        if (iLevel > Globals.s_DashData.iLevelsCnt-1)
			{
	            iLevel = Globals.s_DashData.iLevelsCnt-1;
	            bRet = false;
			}
	        else if (iLevel < 0)
			{
	            iLevel = 0;
	            bRet = false;
			}
	
	        m_xUltimateData = Globals.s_UltimateData.aUltimateData[iLevel];
	        m_fCastTime = m_xUltimateData.fCastTime;
			m_fCooldown = m_xUltimateData.fCooldown;

	        m_xOwner.xPlayerData.iUltimateLevel = iLevel;
	
			return (bRet);

		}
		
		public override void Activate()
		{
			if(m_bOnCooldown || s_bDisable)
			{
				return;
			}
			
			// Exactly 30 is not enough; more than 30 is required.
			if(m_xOwner.Lannefen <= 30)
			{
				return;
			}
		
			bUltraCam = true;
			CameraHandler.xPlayer = m_xOwner;
			
			m_xOwner.addState(null, LorroBex.Player.PlayerState.IMMOBILIZED, 0.5f);
			
			m_xOwner.Animation.PlayAnim((int)AnimationComponent.Anim.ULTI);
			m_xOwner.Animation.PlaybackSpeed = 1.8f;
			
			m_bIsActive = true;
			
			base.Activate();
		}
		
		public override void DeActivate ()
		{
			base.DeActivate();
		}
		
		public override UpdateFrequency Update(UpdateState p_xState)
		{
		
		base.Update(p_xState);
		
		// m_bCast is raised through the Cast property or the base class; CastAbility runs on the
		// update that sees it.
		if(m_bCast)
		{
			CastAbility();
		}
			
			return(UpdateFrequency.HalfUpdate30hz);
		}
		
		public override void CastAbility()
		{
			//Cast here
			m_bIsActive = false;
			
			m_xUltimate = new UltimateEntity(m_xOwner, m_xUltimateData);
			
			m_xUltimate.Explode();
			
		// Tier is read before Lannefen is zeroed: 100 or more gives 3, 70 up to 100 gives 2, lower
		// gives 1. For example, 85 gives tier 2 and doShake2.
		if (m_xOwner.Lannefen >= 100.0f)
		{
		    m_iUltiLevel = 3;
		}
		else if (m_xOwner.Lannefen >= 70.0f)
		{
		    m_iUltiLevel = 2;
		}
		else
		{
		    m_iUltiLevel = 1;
		}
			
			m_xOwner.Lannefen = 0;
			
			if(m_iUltiLevel == 1){
  			CameraHandler.doShake();
        	}
        	if (m_iUltiLevel == 2){
        	CameraHandler.doShake2();
        	}
        	if (m_iUltiLevel == 3){
        	CameraHandler.doShake3();
        	}
			ExplodeSound();
        	
			base.CastAbility();
		}
		
		public void ExplodeSound()
		{
		// Tiers 3 and 2 share one cue name; 1 and any other value use the other. The name is kept
		// so ExplodeSoundUpdate releases the same cue.
		switch (m_iUltiLevel)
		{
		    case 3:
		        m_sAudioName = "FXSUltimateLVL2";
		        m_xOwner.Audio.PlayCue(m_sAudioName, false);
		        break;
		    case 2:
		        m_sAudioName = "FXSUltimateLVL2";
		        m_xOwner.Audio.PlayCue(m_sAudioName, false);
		        break;
		    case 1:
		        m_sAudioName = "FXSUltimateLVL1";
		        m_xOwner.Audio.PlayCue(m_sAudioName, false);
		        break;
		    default:
		        m_sAudioName = "FXSUltimateLVL1";
		        m_xOwner.Audio.PlayCue(m_sAudioName, false);
		        break;
		}
		
			m_bPlayExplodeSound = true;
		}
		
		public void ExplodeSoundUpdate(UpdateState p_xState)
		{
			if (!m_bPlayExplodeSound)
				return;
			// Tier 3 only: volume climbs 0.0006 per call. Once the low-pass tick passes m_fLowPass
			// or volume passes 1, volume is pinned at 1 and the tier drops to 1, which stops the
			// ramp.
			if(m_iUltiLevel == 3)
			{
				m_fVolume += 0.0006f;
				
				if(m_fLowPassTick > m_fLowPass || m_fVolume > 1.0f)
				{
					m_fLowPassTick = 0.0f;
					m_fVolume = 1.0f;
                	
				    m_iUltiLevel = 1;
				}
				m_fLowPassTick += p_xState.DeltaTimeSeconds;
			}	

			// Playback is marked finished and the cue released once the sound tick passes the
			// configured time.
			if(m_fExplodeSoundTick > m_fExplodeSoundTime)
			{
				m_bPlayExplodeSound = false;
				m_xOwner.Audio.ReleaseCue(m_sAudioName);
			}
		}
		
		public void Reset()
		{
			m_bIsActive = false;
		}
		
		/// <summary>
		/// Unregisters from the update manager before releasing any spawned UltimateEntity.
		/// </summary>
		public override void Release ()
		{
			cGame.s_xUpdateMgr.Remove(this);
			
			if(m_xUltimate != null)
			{
				m_xUltimate.Release();
			}
			
			base.Release ();
		}
		
		public UltimateData UltimateData
		{
			get
			{
				return(m_xUltimateData);
			}
		}
		
		public UltimateEntity UltimateEntity
		{
			get
			{
				return(m_xUltimate);
			}
		}

		public bool Cast
		{
			get
			{
				return(m_bCast);	
			}
			
			set
			{
				m_bCast = value;
			}
		}
	}
}
