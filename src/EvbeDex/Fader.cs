using UnityEngine;

namespace EvbeDex
{
    /// <summary>
    /// Fades the CanvasGroup on its object: in when the scene starts, out when asked. Done is true
    /// once the current fade has finished. Runs on unscaled time.
    /// </summary>
    public class Fader : MonoBehaviour
    {
        public float duration = 0.5f;

        private CanvasGroup canvasGroup;
        private float targetAlpha;

        public bool Done { get; private set; }

        private void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0.0f;
            targetAlpha = 1.0f;
            Done = false;
        }

        public void FadeOut()
        {
            targetAlpha = 0.0f;
            Done = false;
        }

        private void Update()
        {
            if (Done)
            {
                return;
            }

            // A zero duration finishes in one frame.
            var step = duration > 0.0f ? Time.unscaledDeltaTime / duration : 1.0f;
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, targetAlpha, step);
            if (canvasGroup.alpha == targetAlpha)
            {
                Done = true;
            }
        }
    }
}
