/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace LorroBex
{
    class NetObj
    {
        public NetObj()
        {

        }
    }
}
