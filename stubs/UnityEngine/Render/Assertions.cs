// Stand-in for the engine's assertions (UnityEngine.Assertions): only the namespace, which src imports without calling.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
