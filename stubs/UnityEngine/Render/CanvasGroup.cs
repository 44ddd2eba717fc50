// Stand-in for the engine's CanvasGroup (UnityEngine): group alpha and interaction flags as plain values.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
