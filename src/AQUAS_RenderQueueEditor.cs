using UnityEngine;

/// <summary>
/// Runs in the editor as well, so the queue is re-applied on every editor update and not only in
/// play mode.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("AQUAS/Render Queue Controller")]
public class AQUAS_RenderQueueEditor : MonoBehaviour {

	/// <summary>
	/// Modifies the render queue index of the sharedMaterial of the Renderer Component
	/// </summary>
    public int renderQueueIndex = -1;

    /// <summary>
    /// Sets the render queue index within the Unity editor.
    /// </summary>
	void Update () {
        // Writes the shared material, so every renderer using it changes; -1 keeps the shader's
        // own queue.
        GetComponent<Renderer>().sharedMaterial.renderQueue = renderQueueIndex;
    }
}
