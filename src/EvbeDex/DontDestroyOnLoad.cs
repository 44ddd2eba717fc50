using UnityEngine;

namespace EvbeDex
{
    /// <summary>
    /// Instructs the GameObject this script is attached to to be persistent.
    /// </summary>
    public class DontDestroyOnLoad : MonoBehaviour
    {
        private void Awake()
        {
            // This covers the whole GameObject. Unity keeps only root objects across loads this
            // way.
            DontDestroyOnLoad(gameObject);
        }
    }
}
