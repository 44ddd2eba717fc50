// Stand-in for the engine's UnityEngine.Rendering enums: shadow casting modes and shader pass types.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly,
    }

    public enum PassType
    {
        Normal,
        Vertex,
        VertexLM,
        ForwardBase,
        ForwardAdd,
        ShadowCaster,
        Deferred,
        Meta,
        MotionVectors,
    }
}
