// Stand-in for the engine's UnityEngine.Rendering enums: shadow casting modes and shader pass types.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On = 1,
    }

    public enum PassType
    {
        Normal,
    }
}
