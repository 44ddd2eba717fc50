/*
 * Takes a snapshot of a camera when the configured input button is pressed. Update picks the
 * camera, then Capture renders it once into an offscreen RenderTexture at the configured
 * resolution, copies the pixels into a Texture2D, encodes them according to fileFormat and writes
 * a timestamped file. GetTargetTextureFormat and the extensions table both key off fileFormat, so
 * their order must follow the enum.
 */
using System;
using UnityEngine;

namespace EvbeDex
{
    // Add script to take high resolutoin snapshot on keypress rhough custom Input elment that is called CaptureCamera
    //  save it when playing the game in player no in unity editor
    public class CaptureCamera : MonoBehaviour
    {
        public enum FileFormat
        {
            PNG,
            PNGWithAlpha,
            JPG,
            EXR,
        }

        public FileFormat fileFormat;

        [Tooltip("Camera to capture. Default is main camera")]
        public Camera cameraToCapture;

        [Tooltip("Name of input in InputManager that triggers capturing the camera")]
        public string inputName = "CaptureCamera";

        public Vector2Int resolution = new Vector2Int(2048, 2048);

        public void Update()
        {
            // GetButtonDown throws if inputName is not defined in the Input Manager.
            if (Input.GetButtonDown(inputName))
            {
                var camera = cameraToCapture;
                if (camera == null)
                {
                    camera = Camera.main;
                }

                if (camera == null)
                {
                    Debug.LogFormat("No camera to capture!");
                    return;
                }

                Debug.LogFormat("Capturing camera {0}...", camera);
                Capture(camera);
            }
        }

        private void Capture(Camera cam)
        {
            // According to 
            //    https://docs.unity3d.com/520/Documentation/ScriptReference/Camera.Render.html, and
            //    https://docs.unity3d.com/520/Documentation/ScriptReference/Texture2D.ReadPixels.html
            var oldTarget = cam.targetTexture;
            var isEXR = fileFormat == FileFormat.EXR;
            // EXR gets a float render target so values above 1 survive; other formats use 8 bits
            // per channel. The 24 is the depth buffer size in bits.
            var rt = new RenderTexture(resolution.x, resolution.y, 24, isEXR ? RenderTextureFormat.ARGBFloat : RenderTextureFormat.ARGB32);
            cam.targetTexture = rt;
            cam.Render();
            // The previous target is restored right after the single Render call, so the camera
            // keeps drawing where it did before.
            cam.targetTexture = oldTarget;

            var targetTextureFormat = GetTargetTextureFormat();
            var tex = new Texture2D(resolution.x, resolution.y, targetTextureFormat, false);
            // ReadPixels copies from whichever RenderTexture is active, so rt must be active here,
            // and the active target is cleared before rt is destroyed.
            RenderTexture.active = rt;
            tex.ReadPixels(new Rect(0, 0, resolution.x, resolution.y), 0, 0);
            tex.Apply();
            RenderTexture.active = null;
            Destroy(rt);

            byte[] bytesImg;
            switch (fileFormat)
            {
                case FileFormat.PNG:
                case FileFormat.PNGWithAlpha:
                    bytesImg = tex.EncodeToPNG();
                    break;
                case FileFormat.JPG:
                    bytesImg = tex.EncodeToJPG();
                    break;
                case FileFormat.EXR:
                    bytesImg = tex.EncodeToEXR();
                    break;
                default:
                    Debug.LogErrorFormat("Invalid file format: {0}", fileFormat);
                    return;
            }
            Destroy(tex);


            // The name is relative, so the file goes to the working directory; two captures in the
            // same second get the same name and the later one replaces the earlier.
            var fileName = string.Format("camera-{0}.{1}", DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"), extensions[(int)fileFormat]);
            System.IO.File.WriteAllBytes(fileName, bytesImg);
            Debug.LogFormat("Saved image to {0}", fileName);
        }

        private TextureFormat GetTargetTextureFormat()
        {
            // EncodeToEXR only supports some specific formats - RGBAFloat seems to
            // provide the greatest compatibility
            switch (fileFormat)
            {
                case FileFormat.PNGWithAlpha:
                    return TextureFormat.RGBA32;
                case FileFormat.EXR:
                    return TextureFormat.RGBAFloat;
                default:
                    return TextureFormat.RGB24;
            }
        }

        /// <summary>
        /// Indexed by the FileFormat value: PNG (0) and PNGWithAlpha (1) both map to png, JPG (2)
        /// to jpg, EXR (3) to exr.
        /// </summary>
        private static string[] extensions = new string[] { "png", "png", "jpg", "exr" };
    }
}
