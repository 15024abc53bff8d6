/*
 * Creates a draw-statistics overlay bound to the game's update manager, adds it to the screen draw
 * target, and registers this object for content loading. LoadContent then gives the overlay its
 * arial font.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using Xen;
using Xen.Ex;
using Xen.Camera;
using Xen.Ex.Graphics2D;
using Xen.Ex.Graphics;
using Xen.Ex.Geometry;
using Xen.Ex.Graphics.Content;
using Round = System.Int32;
using Xen.Ex.Graphics2D.Statistics;

namespace LorroBex
{
    class DebugTool : IContentOwner
    {
        public DrawStatisticsDisplay statisticsOverlay;

        public DebugTool()
        {
            //Statistics overlay 
            statisticsOverlay = new DrawStatisticsDisplay(cGame.s_xUpdateMgr);

            cGame.s_xContentRegister.Add(this);
            cGame.s_xDrawTargetScreen.Add(statisticsOverlay);
        }

        /// <summary>
        /// The overlay has no font until this runs.
        /// </summary>
        public void LoadContent(ContentState state)
        {
            SpriteFont font = state.Load<SpriteFont>("arial");

            statisticsOverlay.Font = font;
        }

        public void UnloadContent(ContentRegister content, DrawState state)
        {
        }        
    }
}
