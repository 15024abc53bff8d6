/*
 * Declares an empty Component subclass whose constructor does nothing, so it adds no type, parent
 * or behaviour of its own.
 */
namespace LorroBex
{
    #region Using Directives


    using Xen;
    using Xen.Ex;
    using Xen.Ex.Geometry;
    using Xen.Ex.Graphics;
    using Xen.Ex.Graphics2D;
    using Xen.Graphics;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;

    #endregion

    public class ShaderComponent : Component
    {
        public ShaderComponent()
        {

        }
    }
}
