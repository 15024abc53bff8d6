/*
 * Plays a named video full-screen as a GUI texture and hands control to the main menu when it ends
 * or is skipped. The constructor creates the player, registers for content loading and adds a
 * full-window textured element. LoadContent loads the video and destroys the entity if loading
 * throws. Each Update copies the current frame and destroys the entity once the player is stopped.
 * Release disposes the player, removes the texture and creates the main menu.
 */
using System;
using System.Collections.Generic;
using Xen;
using Xen.Camera;
using Xen.Ex.Graphics2D;
using Xen.Graphics;
using Xen.Input.State;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;

namespace LorroBex
{
  public class IntroVideo : Entity, IContentOwner
  {
    Video video;
    VideoPlayer videoPlayer;

    TexturedElement videoTex;

    String m_sVideoName;

    public IntroVideo(String p_sVideoName)
      : base()
    {
      m_sVideoName = p_sVideoName;

      videoPlayer = new VideoPlayer();
      cGame.s_xContentRegister.Add(this);
      if (video != null)
        videoPlayer.Play(video);

      videoTex = new TexturedElement(new Vector2(cGame.s_WindowWidth, cGame.s_WindowHeight));
      videoTex.Position = new Vector2(0.0f, 0.0f);

      cGame.s_xDrawTargetScreenGui.Add(videoTex);
    }

    public void LoadContent(Xen.ContentState state)
    {
      try { video = state.Load<Video>(m_sVideoName); }
      catch (Exception) { if (video == null) { this.Destroy(); } }
    }

    public void UnloadContent(ContentRegister content, DrawState state)
    {
    }

    public override void Update(UpdateState p_xState)
    {
      if (videoTex != null && videoPlayer != null)
      {
        videoTex.Texture = videoPlayer.GetTexture();
        if (videoPlayer.State == MediaState.Stopped)
        {
          this.Destroy();
        }
      }

      // Any of the four player inputs can skip, reacting to a button's release.
      for (int i = 0; i < 4; i++)
      {
        if (p_xState.PlayerInput[i].InputState.Buttons.Start.OnReleased ||
            p_xState.PlayerInput[i].InputState.Buttons.Back.OnReleased ||
            p_xState.PlayerInput[i].InputState.Buttons.A.OnReleased ||
            p_xState.PlayerInput[i].InputState.Buttons.B.OnReleased ||
            p_xState.PlayerInput[i].InputState.Buttons.X.OnReleased ||
            p_xState.PlayerInput[i].InputState.Buttons.Y.OnReleased)
        {
          // Only stops playback; the next Update sees the Stopped state and destroys the entity.
          videoPlayer.Stop();
          return;
        }
      }
    }
    public override void Release()
    {
      base.Release();
      videoPlayer.Dispose(); 

      if(video != null)
      {
        video = null;
      }

      if(videoTex != null)
      {
        cGame.s_xDrawTargetScreenGui.Remove(videoTex);
        videoTex = null;
      }

      // The cast relies on GetState returning the main menu state right after this switch.
      State.SetState(State.GameState.MainMenu, true);
      ((MainMenuState)State.GetState()).Create();
    }
  }
}
