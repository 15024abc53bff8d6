/*
 * Declares a point-light entity whose own constructor body is empty.
 */
using Xen;

using Xen.Ex;

namespace LorroBex.Entities.Ability
{
    class PointLight : Entity
    {
        public PointLight()
        {

        }
    }
}
