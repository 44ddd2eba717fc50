namespace EvbeDex
{
  using UnityEngine;

  public static class Interpolation
  {
    /// <summary>
    /// A depth of 1 or less returns progress unchanged. Each further level applies SmoothStep
    /// again, so depth 2 maps 0.25 to 0.15625.
    /// </summary>
    public static float EaseInEaseOut(float progress, int depth)
    {
      var outProgress = progress;
      while (depth > 1)
      {
        outProgress = Mathf.SmoothStep(0.0f, 1.0f, outProgress);
        depth--;
      }
      return outProgress;
    }

    /**
     * Returns the progress between startTime and startTime+totalTime, updating the progress and returning false
     * when complete.
     */
    public static bool ProgressOverTime(float startTime, float totalTime, ref float progress)
    {
      // The call that first reaches 1 still returns true. Only the next call returns false.
      if (progress >= 1.0f)
      {
        progress = 1.0f;
        return false;
      }
      else
      {
        progress = Mathf.Clamp01((Time.time - startTime) / totalTime);
        return true;
      }
    }
  }
}
