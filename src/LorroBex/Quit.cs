/*
 * Shows a quit-confirmation dialog with Yes and No buttons. The constructor hides all cText
 * drawing, centres a background image on the screen GUI and builds the two buttons. The buttons
 * are scaled from a 1280x720 layout and handed to a BtnMgr that maps navigation and confirm
 * inputs. LoadContent assigns idle, hover and pressed textures, and Update forwards each frame to
 * the button manager. Yes quits the game, while No destroys the entity. Release removes the
 * background, restores text drawing, clears MainMenuState.s_xQuit and sets s_bJustClosed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xen;
using Xen.Ex.Graphics;
using Xen.Ex.Graphics2D;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using LorroBex;

namespace LorroBex
{
    public class Quit : Entity, IContentOwner
    {
        /// <summary>
        /// The dialog background, added to the screen GUI in the constructor and removed in
        /// Release.
        /// </summary>
        private Xen.Ex.Graphics2D.TexturedElement m_xBg;

        private cButton2D m_xYes;
        private cButton2D m_xNo;

        /// <summary>
        /// Set when the dialog is released; nothing in this class clears it.
        /// </summary>
        public static bool s_bJustClosed;

        BtnMgr m_xBtnMgr;

        private int m_iPlayerIdx;

        public Quit(int p_iPlayerIdx)
        {
            m_iPlayerIdx = p_iPlayerIdx;

            // Switches off drawing of every cText; Release turns it back on, so the dialog must be
            // released to restore the text.
            cText.bDrawAll = false;
            
            // create elements
            m_xBg = new Xen.Ex.Graphics2D.TexturedElement(new Vector2(256f * cGame.s_WindowWidth / 1280f, 231f * cGame.s_WindowHeight / 720f));

            // set position
            m_xBg.Position = new Vector2(cGame.s_WindowWidth * 0.5f - m_xBg.Size.X * 0.5f, cGame.s_WindowHeight * 0.5f - m_xBg.Size.Y * 0.5f);

            // add elements
            cGame.s_xDrawTargetScreenGui.Add(m_xBg);
            
            // ---------------
            // buttons
            m_xBtnMgr = new BtnMgr(BtnMgr.BTNS.RIGHT | BtnMgr.BTNS.LEFTSTICKRIGHT,
                                   BtnMgr.BTNS.LEFT  | BtnMgr.BTNS.LEFTSTICKLEFT,
                                   BtnMgr.BTNS.A     | BtnMgr.BTNS.START);
            // Yes and No are the handlers the buttons invoke; Yes is static because it uses no
            // dialog state.
            m_xYes       = new cButton2D("Yes", Yes);
            m_xNo        = new cButton2D("No", No);
            
             // Labels are hidden because the button textures carry the wording.
             m_xYes.SetTextVisibility(false);
             m_xNo.SetTextVisibility(false);

            // size
            m_xYes.SetSize((int)(78f * cGame.s_WindowWidth / 1280f), (int)(33f * cGame.s_WindowHeight / 720f));
            // Sizes scale from the 1280x720 layout; at 1920x1080 Yes is 117x49 and No 87x49 after
            // integer truncation.
            m_xNo.SetSize((int)(58f * cGame.s_WindowWidth / 1280f), (int)(33f * cGame.s_WindowHeight / 720f));
            
            // position
            m_xYes.SetPosition((int)(cGame.s_WindowWidth * 0.44f), (int)(cGame.s_WindowHeight * 0.5f));
            // Yes sits at 44% and No at 52% of the width, both at mid-height; at 1280 wide that is
            // x 563 and x 665.
            m_xNo.SetPosition((int)(cGame.s_WindowWidth * 0.52f), (int)(cGame.s_WindowHeight * 0.5f));

            // The active background is turned off; the hover texture alone marks the selection.
            m_xYes.m_bActiveBgShow = false;
            m_xNo.m_bActiveBgShow = false;
            
            // Registration here is what triggers LoadContent, which gives the background and
            // buttons their textures.
            cGame.s_xContentRegister.Add(this);

            // add buttons
            m_xBtnMgr.Add(m_xYes);
            m_xBtnMgr.Add(m_xNo);
        }

        // --------------------------------

        public void LoadContent(Xen.ContentState state)
        {
            // set textures
            m_xBg.Texture      = state.Load<Texture2D>("Texture2D/QuitQuestion/QQ");

            // Each button takes three textures: idle, hovered and pressed.
            m_xYes.IdleTex      = state.Load<Texture2D>("Texture2D/QuitQuestion/Yes/Unmarked");
            m_xYes.HoverTex     = state.Load<Texture2D>("Texture2D/QuitQuestion/Yes/marked");
            m_xYes.UsedTex      = state.Load<Texture2D>("Texture2D/QuitQuestion/Yes/Pressed");

            m_xNo.IdleTex       = state.Load<Texture2D>("Texture2D/QuitQuestion/No/Unmarked");
            m_xNo.HoverTex      = state.Load<Texture2D>("Texture2D/QuitQuestion/No/marked");
            m_xNo.UsedTex       = state.Load<Texture2D>("Texture2D/QuitQuestion/No/Pressed");
        }

        // --------------------------------

        public void UnloadContent(ContentRegister content, DrawState state)
        {
            
        }

        // --------------------------------

        public override void Update(Xen.UpdateState p_xState)
        {
            base.Update(p_xState);

            // The null check matters because Release clears the manager.
            if(m_xBtnMgr != null)
                m_xBtnMgr.Update(p_xState);
        }

        // --------------------------------

        public override void Release()
        {
            // Base release runs first, then the dialog's own cleanup.
            base.Release();

            cGame.s_xDrawTargetScreenGui.Remove(m_xBg);

            // Restores the text drawing switched off in the constructor.
            cText.bDrawAll = true;

            if(m_xBtnMgr != null)
            {
                m_xBtnMgr.Release();
                m_xBtnMgr = null;
            }

            // Clears the main menu's static reference to this dialog.
            MainMenuState.s_xQuit = null;
            s_bJustClosed = true;
        }

        // --------------------------------

        public static void Yes(int p_iPlayer)
        {
            // Quits the game whichever player pressed Yes.
            cGame.QuitGame();
        }
        public void No (int p_iPlayer)
        {
            // No only destroys this dialog entity; the game keeps running.
            Destroy();
        }
        
    }
}
