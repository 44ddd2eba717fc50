/*
 * Keeps a static reference to the most recently awakened T without removing duplicates; Instance
 * and GetInstance both return it, or null when none is registered.
 */
namespace EvbeDex
{
    using UnityEngine;

    public class SingleInstanceBehavior<T> : MonoBehaviour where T : SingleInstanceBehavior<T>
    {
        private static T instance;
        private static string noInstanceMessage = string.Format("No instance of {0}", typeof(T));

        /// <summary>
        /// Each Awake overwrites the slot, so the last one wins.
        /// </summary>
        public virtual void Awake()
        {
            instance = (T)this;
        }

        public virtual void OnDestroy()
        {
            // A later instance that has taken the slot keeps it.
            if (instance == (T)this)
            {
                instance = null;
            }
        }

        public static T Instance
        {
            get { return instance; }
        }

        public static T GetInstance()
        {
            return instance;
        }

    }
}
