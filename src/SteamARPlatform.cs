/*
 * Supplies the SteamVR-based input device and world tracker, built from inspector-assigned
 * controllers, a room object and field-of-view settings. CreateInputDeviceInternal returns a new
 * SteamVRInputDevice on every call but builds the clipping mask only once, as a child of the AR
 * camera with a mesh generated from the settings. CreateWorldTrackerInternal moves the room under
 * the AR world root before returning an empty tracker.
 */
using UnityEngine;

public sealed class SteamARPlatform : PalazzoPlatform
{
    [SerializeField]
    private SteamVR_TrackedObject rightController;

    [SerializeField]
    private SteamVR_TrackedObject leftController;

    [SerializeField]
    private WorldImpactComponent arRoom;

    [SerializeField]
    private FieldOfViewSettings fieldOfViewSettings;

    private GameObject arClippingMask;

    /// <summary>
    /// Always true, because both a right and a left tracked controller are passed to the input
    /// device.
    /// </summary>
    public override bool HasTwoHandedSupport()
    {
        return true;
    }

    protected override PalazzoInputDevice CreateInputDeviceInternal(ARTransforms arTransforms)
    {
        var arInputDevice = new SteamVRInputDevice(rightController, leftController, arTransforms);
        // This check stops repeated device creation from spawning extra masks, so the mask stays
        // under the first camera it was given.
        if (arClippingMask == null)
        {
            var mesh = new Mesh();
            var w = fieldOfViewSettings.width;
            var h = fieldOfViewSettings.height;
            // The tangent of the half-angle times 0.15 gives a half-extent, e.g. a 90° field gives
            // tan(45°) × 0.15 = 0.15.
            var verticalDistance = Mathf.Tan(fieldOfViewSettings.fovVertical * 0.5f * Mathf.Deg2Rad) * 0.15f;
            var horizontalDistance = Mathf.Tan(fieldOfViewSettings.fovHorizontal * 0.5f * Mathf.Deg2Rad) * 0.15f;

            mesh.vertices = new[]
            {
                new Vector3(w, h), new Vector3(w, -h), new Vector3(verticalDistance, -h), new Vector3(-verticalDistance, -h),
                new Vector3(-w, -h), new Vector3(-w, h), new Vector3(-verticalDistance, h), new Vector3(verticalDistance, h),
                new Vector3(verticalDistance, horizontalDistance * 0.5f), new Vector3(verticalDistance, -horizontalDistance * 1.5f),
                new Vector3(-verticalDistance, -horizontalDistance * 1.5f), new Vector3(-verticalDistance, horizontalDistance * 0.5f),
            };

            // There are eight triangles, three indices each, drawn from the twelve vertices above.
            mesh.triangles = new[] {0, 7, 1, 7, 2, 1, 9, 10, 2, 10, 3, 2, 6, 5, 3, 5, 4, 3, 7, 6, 8, 6, 11, 8};
            arClippingMask = Instantiate(fieldOfViewSettings.ARClippingMask, arTransforms.arCamera);
            arClippingMask.SetActive(fieldOfViewSettings.active);
            // Places the mask distanceToMask units along the camera's local forward axis.
            arClippingMask.transform.localPosition = Vector3.forward * fieldOfViewSettings.distanceToMask;
            arClippingMask.GetComponent<MeshFilter>().mesh = mesh;
        }

        return arInputDevice;
    }

    protected override WorldTracker CreateWorldTrackerInternal(ARTransforms arTransforms, PalazzoTriggers palazzoTriggers)
    {
        // Passing false keeps the room's local position, rotation and scale as they were, now
        // relative to the new parent.
        arRoom.transform.SetParent(arTransforms.ARWorldRoot, false);
        return new SteamARWorldTracker();
    }
}
