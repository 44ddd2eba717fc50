// Stand-in for the engine's assertions (UnityEngine.Assertions): a failed assertion is logged as an error.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                Debug.LogError("Assertion failed. Value was False" + (message != null ? "\n" + message : ""));
            }
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || (value is Object && (Object)value == null))
            {
                Debug.LogError("Assertion failed. Value was Null" + (message != null ? "\n" + message : ""));
            }
        }
    }
}
