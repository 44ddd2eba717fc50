/*
 * Supplies SteamVR controllers and a SteamVR world tracker to the platform base. On the first
 * input device creation it also builds a clipping mask mesh, parented to the AR camera, sized from
 * the field-of-view settings and placed distanceToMask in front of the camera. Rendering through
 * SteamVR_Render is paused in Awake.
 */
using System;
using UnityEngine;
using Valve.VR;

public sealed class SteamVRPlatform : PalazzoPlatform
{
	[SerializeField]
	SteamVR_TrackedObject rightController;

	[SerializeField]
	SteamVR_TrackedObject leftController;

	[SerializeField]
	FieldOfViewSettings fieldOfViewSettings;

	GameObject arClippingMask;

	public override void Awake()
	{
		base.Awake();

		SteamVR_Render.pauseRendering = true;
	}

	public override bool HasTwoHandedSupport()
	{
		return true;
	}

	protected override PalazzoInputDevice CreateInputDeviceInternal(ARTransforms arTransforms)
	{
		var inputDevice = new SteamVRInputDevice(rightController, leftController, arTransforms);

		// Only the first call builds the mask; later calls reuse it and just return a new input
		// device.
		if (arClippingMask == null)
		{
			var clippingMaskMesh = new Mesh();
			{
				var width = fieldOfViewSettings.width;
				var height = fieldOfViewSettings.height;
				// Half-extents of the opening: tan of half the field of view times 0.15; for
				// example, a 90 degree field of view gives 0.15.
				var k1 = Mathf.Tan(fieldOfViewSettings.fovVertical * 0.5f * Mathf.Deg2Rad) * 0.15f;
				var k2 = Mathf.Tan(fieldOfViewSettings.fovHorizontal * 0.5f * Mathf.Deg2Rad) * 0.15f;

				// Outer corners sit at plus or minus width and height, around a hole spanning -k1
				// to +k1 in x and -1.5 k2 to +0.5 k2 in y.
				clippingMaskMesh.vertices = new Vector3[]
				{
					new Vector3(+width, +height, 0), new Vector3(+width, -height, 0), new Vector3(+k1, -height, 0), new Vector3(-k1, -height, 0),
					new Vector3(-width, -height, 0), new Vector3(-width, +height, 0), new Vector3(-k1, +height, 0), new Vector3(+k1, +height, 0),
					new Vector3(+k1, +k2 * 0.5f, 0), new Vector3(+k1, -k2 * 1.5f, 0), new Vector3(-k1, -k2 * 1.5f, 0), new Vector3(-k1, +k2 * 0.5f, 0),
				};

				// Eight triangles, two each, fill the right strip, the band below the hole, the
				// left strip and the band above the hole.
				clippingMaskMesh.triangles = new int[]
				{
					0 + 0, 0 + 7, 0 + 1,
					0 + 7, 0 + 2, 0 + 1,
					0 + 9, 0 + 10, 0 + 2,
					0 + 10, 0 + 3, 0 + 2,
					0 + 6, 0 + 5, 0 + 3,
					0 + 5, 0 + 4, 0 + 3,
					0 + 7, 0 + 6, 0 + 8,
					0 + 6, 0 + 11, 0 + 8,
				};
			}

			arClippingMask = UnityEngine.Object.Instantiate(fieldOfViewSettings.ARClippingMask, arTransforms.arCamera);
			arClippingMask.SetActive(fieldOfViewSettings.active);
			arClippingMask.transform.localPosition = Vector3.forward * fieldOfViewSettings.distanceToMask;
			arClippingMask.GetComponent<MeshFilter>().mesh = clippingMaskMesh;
		}

		return inputDevice;
	}

	protected override WorldTracker CreateWorldTrackerInternal(ARTransforms arTransforms, PalazzoTriggers palazzoTriggers)
	{
		return new SteamVRWorldTracker();
	}
}
