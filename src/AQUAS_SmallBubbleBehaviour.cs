using UnityEngine;

/// <summary>
/// This class handles the small bubble prefab object that is placed on the underwater particle system. Primarily, it performs a steady upwards drift and destroys itself
/// when the camera or the bubble rises above the water surface. 
/// </summary>
public class AQUAS_SmallBubbleBehaviour : MonoBehaviour {

	/// <summary>
	/// The average speed at which the bubble drifts upwards.
	/// </summary>
	public float averageUpdrift;

	/// <summary>
	/// The height of the water surface.
	/// </summary>
	public float waterLevel;

	/// <summary>
	/// The main camera.
	/// </summary>
	public GameObject mainCamera;
	
	// Random offset of the updrift specific to each bubble, set at the start
	private float updriftFactor;
	 
	/// <summary>
	/// Initializes the updrift offset of this bubble with a random value.
	/// </summary>
	void Start () {
		// The offset lies within ±75% of the average, so speed ranges from 25% to 175% of it; an
		// average of 2 gives 0.5 to 3.5.
		updriftFactor = Random.Range (-averageUpdrift*0.75f, averageUpdrift*0.75f);
	}
	
	/// <summary>
	/// Moves the bubble up in positive y direction at a steady speed.
	/// Destroys itself when the camera or the bubble is above the water level.
	/// </summary>
	void Update () {
		// World space keeps the drift straight up even when the bubble is rotated.
		transform.Translate (Vector3.up * Time.deltaTime * (averageUpdrift + updriftFactor), Space.World);
		// mainCamera must be assigned. Every bubble is removed as soon as the camera rises above
		// the water.
		if (mainCamera.transform.position.y > waterLevel || transform.position.y > waterLevel)
			Destroy (gameObject);
	}
}
