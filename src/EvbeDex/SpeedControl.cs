using UnityEngine;

namespace EvbeDex
{
	/// <summary>
	/// Script to enable control of speed using a key.
	/// The activation key acts as toggle between two settings, "normal" speed and a reduced speed (0.2 by default).
	/// The component is enabled at start only when enableOnDevice is set.
	/// </summary>
	public class SpeedControl : MonoBehaviour
	{
		// zero is numeric key 0
		public KeyCode activationKey = KeyCode.Alpha0;

		public float speedFactorWhenActivated = 0.2f;

		public bool enableOnDevice;

		private bool activated = false;

		private void Start()
		{
			// A disabled component gets no Update calls, so the key does nothing unless
			// enableOnDevice is set.
			this.enabled = enableOnDevice;
		}

		// Update is called once per frame
		void Update ()
		{
			if (Input.GetKeyDown(activationKey))
			{
				activated = !activated;
				// Turning slow motion off always sets 1, not the scale in use before, so any other
				// change to Time.timeScale is overwritten.
				Time.timeScale = (activated) ? speedFactorWhenActivated : 1;
			}
		}
	}

}
