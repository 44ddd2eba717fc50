using TMPro;

using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives in the "SplashScreen" boot scene. It loads the main scene alongside itself and shows the
/// loading progress that the main scene reports in warmupShaderProgress. Once the shown progress
/// reaches 0.9, the last value before the main scene waits, it reports done and the main scene
/// unloads the splash.
/// </summary>
public sealed class SplashScreenHandler : MonoBehaviour
{
    const float DONE_PROGRESS = 0.9f;

    /// <summary>
    /// Written by the main scene while it loads, from 0 up to 0.95.
    /// </summary>
    public static float warmupShaderProgress;

    /// <summary>
    /// Read by the main scene before it unloads the splash scene.
    /// </summary>
    public static bool done;

    [SerializeField]
    string mainScene = "Main";

    /// <summary>
    /// How fast the shown progress follows the reported one, in progress per second.
    /// </summary>
    [SerializeField]
    float progressPerSecond = 1.0f;

    [SerializeField]
    ProgressMeter optionalProgressMeter;

    [SerializeField]
    TextMeshPro optionalProgressText;

    float shownProgress;

    void Start()
    {
        SceneManager.LoadSceneAsync(mainScene, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Unscaled time, so the bar keeps moving whatever the time scale is.
    /// </summary>
    void Update()
    {
        shownProgress = Mathf.MoveTowards(shownProgress, warmupShaderProgress, progressPerSecond * Time.unscaledDeltaTime);

        if (optionalProgressMeter != null)
        {
            optionalProgressMeter.mainProgress = shownProgress;
        }

        if (optionalProgressText != null)
        {
            optionalProgressText.text = string.Format("{0}%", Mathf.RoundToInt(shownProgress * 100.0f));
        }

        if (shownProgress >= DONE_PROGRESS)
        {
            done = true;
        }
    }
}
