namespace LorroBex
{
    /// <summary>
    /// Abstract class for the diffrent Collisionbound types.
    /// </summary>
    public abstract class CollisionBounds
    {
        /// <summary>
        /// Holds no state; each subclass defines its own geometry.
        /// </summary>
        public CollisionBounds()
        {
            
        }

        ~CollisionBounds()
        {

        }
    }
}
