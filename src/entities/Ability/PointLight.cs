using Xen;
using Xen.Graphics.Modifier;
using Xen.Graphics.ShaderSystem;
using Xen.Ex.Shaders;

using Xen.Ex;
using Xen.Ex.Scene;

namespace LorroBex.Entities.Ability
{
    class PointLight : Entity
    {
        public PointLight()
        {

        }
    }
}
