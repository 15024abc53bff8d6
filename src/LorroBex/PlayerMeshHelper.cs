/*
 * Helper entity that holds a character mesh drawn with the transform and shader of the entity
 * passed in.
 */
using Xen;
using Xen.Ex.Graphics;
using Xen.Graphics;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MCoreInput = Microsoft.Xna.Framework.Input;

using Texture = Microsoft.Xna.Framework.Graphics.Texture2D;

namespace LorroBex
{
    public class PlayerMeshHelper : Entity
    {

        #region Constructors

        public PlayerMeshHelper(Entity p_xParent )
        {
            // The mesh's parent is p_xParent, not this helper. Drawing therefore uses that
            // entity's world matrix, type checks and shader.
            AddComponent(new MeshComponent(p_xParent, @"Models\1Character\ForwardRun_Shoot(Test)"));
        }
        #endregion
    }
}
