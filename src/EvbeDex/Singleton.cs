namespace EvbeDex
{
    /// <summary>
    /// Plain (non-MonoBehaviour) singleton, created on first access. The instance is registered as
    /// soon as the base constructor runs, so lookups made while a derived constructor is still
    /// running already find it.
    /// </summary>
    public class Singleton<T> where T : Singleton<T>, new()
    {
        private static T instance;

        protected Singleton()
        {
            instance = (T)this;
        }

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
