/*
 * Loads the configured scene as a coroutine behind fader transitions. Start waits for every Fader
 * in the scene to report Done, then loads the scene asynchronously with activation held back. It
 * pads the wait to minimumTime, fades every fader out and waits again. Finally it activates the
 * scene and destroys itself.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvbeDex
{
    /// <summary>
    /// Script to handle loading a scene.
    /// </summary>
    public class Loader : MonoBehaviour
    {
        public string scene;
        public float minimumTime;


        private IEnumerator Start()
        {
            // Find all of the fader objects in the scene.
            Fader[] faders = FindObjectsOfType<Fader>();

            // Make sure the transitions stay between scenes.
            DontDestroyOnLoad(gameObject);

            var startTime = Time.time;

            if (faders.Length > 0)
            {
                bool allFadersDone;
                do
                {
                    yield return null;
                    allFadersDone = true;
                    for (int i = 0; i < faders.Length; ++i)
                    {
                        allFadersDone = allFadersDone && faders[i].Done;
                    }
                } while (!allFadersDone);
            }

            var async = SceneManager.LoadSceneAsync(scene);
            async.allowSceneActivation = false;
            // With activation held back, progress stops at 0.9 once loading finishes, which ends
            // this loop.
            do
            {
                yield return null;
            } while (async.progress < 0.9f);

            // Counted from Start, including the first fader wait: startTime 1, minimumTime 3 and
            // now 2.5 give a 1.5 s wait; negative results become 0.
            var timeLeft = startTime + minimumTime - Time.time;
            yield return new WaitForSeconds(Mathf.Max(0, timeLeft));

            if (faders.Length > 0)
            {
                foreach (var fader in faders)
                {
                    fader.FadeOut();
                }
                bool allFadersDone;
                do
                {
                    yield return null;
                    allFadersDone = true;
                    for (int i = 0; i < faders.Length; ++i)
                    {
                        allFadersDone = allFadersDone && faders[i].Done;
                    }
                } while (!allFadersDone);
            }

            async.allowSceneActivation = true;

            Destroy(gameObject);  // clean up after loading.
        }
    }

}
