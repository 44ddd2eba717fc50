using UnityEngine;
using UnityEngine.XR;

/// <summary>
/// An implementation of the InputHandler, specifically for one-handed players. 
/// Inherits most of its logic from the two-handed input handler. This class 
/// simply overrides the functions related to bird positioning during the aiming
/// procedure, to position the bird on the user's hand until he presses the 
/// trigger. At that point we switch to the default behaviour, which is to position
/// the bird on the end of the back-strap of the slingshot. 
/// </summary>
public sealed class InputHandlerOneHanded : InputHandler
{
	static InputHandlerOneHanded()
	{
		// handLookup is static on the base class, so once this type initializes, all three roles
		// read the right-hand controller for every handler.
		InputHandler.handLookup[0] = XRNode.RightHand;
		InputHandler.handLookup[1] = XRNode.RightHand;
		InputHandler.handLookup[2] = XRNode.RightHand;
	}

	public InputHandlerOneHanded (ARTransforms arTransforms, PalazzoInputDevice inputDevice, PalazzoComponentSlingshot slingshot, LevelContext levelContext, PalazzoGameDataPersistent gameDataPersistent) 
		: base(arTransforms, inputDevice, slingshot, levelContext, gameDataPersistent) 
	{
	}

	public override bool TriggerPressDown()
	{
		if (inputDevice.TriggerPressDown()) {
			// Calls base directly, because the override below would return the previous saved
			// value instead of the live hand.
			savedHandPosition = base.GetHandLocalPositionWhileAiming (InputType.SlingshotHand);
			return true;
		}
		return false;
	}

	public override Vector3 GetHandLocalPositionWhileAiming(InputType hand)
	{
		if (hand == InputType.SlingshotHand) {
			// Frozen at the last trigger press; Vector3.zero before the first one.
			return savedHandPosition;
		}
		return base.GetHandLocalPositionWhileAiming (hand);
	}

	public override Vector3 GetBirdWorldPositionWhileWaitingForAim()
	{
		return slingshot.projectileLocation.position;
	}


	public override InputType GetBirdHandWhileWaitingForAim()
	{
		return InputType.SlingshotHand;
	}

	Vector3 savedHandPosition;
}
