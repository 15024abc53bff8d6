///Purpose: Basic PointLightComponent

namespace LorroBex
{
    using Microsoft.Xna.Framework;
    using Xen;
    using Xen.Ex.Material;

    /// <summary>
    /// Keeps a point light from the shared light collection at a fixed offset from the parent. It
    /// moves the light on each Update and removes it on Release. A static counter tracks how many
    /// of these lights exist.
    /// </summary>
    public class PointLightComponent : Component
    {
        public IMaterialPointLight m_xPointLight;
        private Vector3 m_vPositionOffset;

        /// <summary>
        /// Shared by all instances. Every constructor adds one and Release subtracts one.
        /// </summary>
        private static int counter = 0;

        /// <summary>
        /// Default PointLight component
        /// </summary>
        /// <param name="p_xParent"></param>
        /// <param name="p_vPositionOffset"></param>
        public PointLightComponent(Entity p_xParent, Vector3 p_vPositionOffset)
        {
            m_xParent = p_xParent;
            m_xType = ComponentType.Light;
            m_vPositionOffset = p_vPositionOffset;

            // Both branches make the same call, so the count does not change the light made here:
            // white, attenuation 1.0, source radius 2000.
            if (counter < 2)
            {
                m_xPointLight = cGame.s_xLightCollection.CreatePointLight(m_xParent.Transform.Position + m_vPositionOffset, 1.0f, Color.FloralWhite);
            }
            else
            {
                m_xPointLight = cGame.s_xLightCollection.CreatePointLight(m_xParent.Transform.Position + m_vPositionOffset, 1.0f, Color.FloralWhite);
            }
            m_xPointLight.SourceRadius = 2000;
            counter++; // Increment the static counter
        }

        /// <summary>
        ///  Modified PointLight Component
        /// </summary>
        /// <param name="p_xParent"></param>
        /// <param name="p_vPositionOffset"></param>
        /// <param name="p_bPerPixel"></param>
        /// <param name="p_fFallOff"></param>
        /// <param name="p_xColor"></param>
        /// <param name="p_fAttenuation"></param>
        public PointLightComponent(
            Entity p_xParent, Vector3 p_vPositionOffset,
            bool p_bPerPixel, float p_fFallOff,
            Color p_xColor, float p_fAttenuation)
        {
            m_xParent = p_xParent;
            m_xType = ComponentType.Light;
            m_vPositionOffset = p_vPositionOffset;

            // if more than two PointLights, turn off PerPixel
            if (counter > 2)
                p_bPerPixel = false;

            // The caller's attenuation and colour are passed at creation, and the falloff becomes
            // the SourceRadius.
            m_xPointLight = cGame.s_xLightCollection.CreatePointLight(m_xParent.Transform.Position + m_vPositionOffset, p_fAttenuation, p_xColor);

            counter++;

            m_xPointLight.SourceRadius = p_fFallOff;
        }

        public PointLightComponent(Entity p_xParent, Vector3 p_vPositionOffset, bool p_bPerPixel)
        {
            m_xParent = p_xParent;
            m_xType = ComponentType.Light;
            m_vPositionOffset = p_vPositionOffset;

            // if more than two PointLights, turn off PerPixel
            if (counter > 2)
                p_bPerPixel = false;

            // Builds the same white light as the first constructor, with attenuation 1.0 and
            // radius 2000.
            m_xPointLight = cGame.s_xLightCollection.CreatePointLight(m_xParent.Transform.Position + m_vPositionOffset, 1.0f, Color.FloralWhite);

            counter++;

            m_xPointLight.SourceRadius = 2000;
        }

        public override void Update(Entity xEntity, UpdateState state)
        {
            // The light is re-placed from the parent's position on every Update, so it lags at
            // most one update behind.
            m_xPointLight.Position = m_xParent.Transform.Position + m_vPositionOffset;
            base.Update(xEntity, state);
        }

        /// <summary>
        /// The light leaves the collection and the count. PointLight is null afterwards, so Update
        /// must not run after Release.
        /// </summary>
        public override void Release()
        {
            // Remove light from the lightCollection
            cGame.s_xLightCollection.RemoveLight(m_xPointLight);

            counter--;
            m_xPointLight = null;

            base.Release();
        }

        public IMaterialPointLight PointLight
        {
            get { return m_xPointLight; }
            set { m_xPointLight = value; }
        }
    }
}
