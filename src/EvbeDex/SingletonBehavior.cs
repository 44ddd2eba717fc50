/*
 * Keeps one component of type T: later duplicates remove themselves in Awake, and Instance creates
 * a GameObject carrying the component on first use.
 */
namespace EvbeDex
{
    using UnityEngine;

    public class SingletonBehavior<T> : MonoBehaviour where T : SingletonBehavior<T>
    {
        private static T instance;

        public virtual void Awake()
        {
            if (instance != null && instance != this)
            {
                // Only the duplicate component is destroyed, not its GameObject.
                DestroyImmediate(this);
            }
            else
            {
                instance = (T)this;
            }
        }


        public virtual void OnDestroy()
        {
            if (instance == (T)this)
            {
                instance = null;
            }
        }

        public static T Instance
        {
            get {
                if (instance == null)
                {
                    var o = new GameObject(typeof(T).Name);
                    instance = o.AddComponent<T>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Unlike Instance, this never creates one and can return null.
        /// </summary>
        public static T GetInstance()
        {
            return instance;
        }
    }

}
