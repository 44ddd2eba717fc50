// Stand-in for the engine's CanvasGroup (UnityEngine): group alpha as a plain value.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
