/*
 * Names the kinds of component. Components set m_xType to one of these, e.g. PlayerAbility or
 * Light.
 */
namespace LorroBex
{
    public enum ComponentType
    {
        Animation = 0,
        ParticleEmitter = 1,
        Transform = 2,
        Controller = 3,
        Light = 4,
        Camera = 5,
        Collider = 6,
        Mesh = 7,
        Texture = 8,
        MaterialShader = 9,
        Audio = 10,
        Move = 11,
        Physics = 12,
        PlayerAbility = 13,
        PlayerGui = 14,
        Timer = 15,
        BtnLayout = 16,
        AlphaMapShader = 17,
        AIComponent = 18
    }
}
