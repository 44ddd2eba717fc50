// Stand-in for Steamworks.NET (Steamworks): a licence server that always refuses; app ownership is unpaid unless a test says otherwise.
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public static class SteamAPI
    {
        // Steam is not running, so the API never starts.
        public static bool Init()
        {
            return false;
        }

        public static bool RestartAppIfNecessary(AppId_t ownAppId)
        {
            return false;
        }
    }

    public static class SteamApps
    {
        private static bool subscribed;

        static SteamApps()
        {
            UnityEngine.Engine.Resetting += () => subscribed = false;
        }

        public static bool BIsSubscribed()
        {
            return subscribed;
        }

        // Only a test's own call changes the answer; reset with the engine.
        public static void SetSubscribedForTest(bool isSubscribed)
        {
            subscribed = isSubscribed;
        }
    }
}
