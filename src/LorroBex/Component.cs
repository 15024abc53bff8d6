/*
 * Base for parts attached to an Entity: it holds the owning entity and a ComponentType tag that
 * subclasses set, and provides virtual Update and Release hooks for them to override.
 */
namespace LorroBex
{
    public class Component
    { // component
        // protected
        protected ComponentType m_xType;
        protected Entity m_xParent;


        //----------------------- functions ---------------------------

        // constructor
        protected Component()
        { // constructor

        } // constructor

        //virtual
        public virtual void Update( Entity xEntity, Xen.UpdateState p_xState )
        {
            
        }
        //~virtual


        //~functions

        //virtual
        public virtual void Release()
        {
            m_xParent = null;
        }

        //~virtual

        public Entity Parent
        {
            get { return m_xParent; }
            set { m_xParent = value; }
        }

        public ComponentType Type
        {
            get { return m_xType; }
        }
    } // ~component
} // namespace LorroBex
