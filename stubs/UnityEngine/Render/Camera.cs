// Stand-in for the engine's Camera (UnityEngine): view settings and a render target; rendering draws nothing.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        // The first enabled camera, on an active object, tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in AllLive<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // Nothing is drawn, so the target keeps its (blank) contents.
        public void Render()
        {
        }
    }
}
