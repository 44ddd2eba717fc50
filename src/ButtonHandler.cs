/*
 * Drives menu buttons that are selected by a predicted throw arc from the menu hand. TickButtons
 * projects a trajectory from the hand's pose, and the callback IsIntersectingTrajectory records a
 * button the arc reaches in minDistanceIndex. Each button then eases its forward offset toward its
 * hovered or resting position and swaps its default, hover and disabled sprites. It also fires
 * hover and click triggers, callbacks and haptics. The constructor stores each button's starting
 * local position, and that offset is added to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class ButtonHandler<TBUTTON> where TBUTTON : PalazzoButton
{
	/// <summary>
	/// 0.6 units, squared: a segment start this close to a button selects it even without a ray
	/// hit.
	/// </summary>
	const float REGISTER_SELECTED_MIN_SQR_DISTANCE = 0.6f * 0.6f;

	readonly InputHandler inputHandler;
	readonly PalazzoTriggers palazzoTriggers;
	readonly TrajectoryHandler trajectoryHandler;
	readonly IList<TBUTTON> buttons;

	readonly Action<int> onClick;
	readonly Action<int> onHover;

	/// <summary>
	/// Set to -1 at the start of each tick and overwritten by IsIntersectingTrajectory; -1 means no
	/// button is targeted.
	/// </summary>
	int minDistanceIndex;

	public ButtonHandler(InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, IList<TBUTTON> buttons, Action<int> onClick, Action<int> onHover = null)
	{
		this.inputHandler = inputHandler;
		this.palazzoTriggers = palazzoTriggers;
		this.trajectoryHandler = trajectoryHandler;
		this.buttons = buttons;
		this.onClick = onClick;
		// A null onHover becomes a no-op, so it can be called without a check.
		this.onHover = onHover ?? ((int buttonIndex) => { });

		for (int i = 0, ni = buttons.Count; i < ni; i++)
		{
			var button = buttons[i];
			button.rootPosition = button.transform.localPosition;
		}
	}

	bool IsIntersectingTrajectory(Vector3 pos, Vector3 dir, float len)
	{
		for (int i = 0, ni = buttons.Count; i < ni; i++)
		{
			var button = buttons[i];
			// Inactive buttons, and buttons under an inactive parent, cannot be selected.
			if (!button.gameObject.activeSelf || !button.gameObject.activeInHierarchy)
			{
				continue;
			}

			if (button.useCollider)
			{
				RaycastHit hinfo;
				var nextButtonPos = button.transform.position;
				var mask = ~LayerMask.GetMask("FadeEnvironment");

				// The ray is lengthened by the distance between the button and its collider, and
				// the FadeEnvironment layer is masked out. Only a hit on this button's own
				// collider counts.
				if (Physics.Raycast(pos, dir, out hinfo, len + Vector3.Distance(nextButtonPos, button.optionalCollider.transform.position), mask) && hinfo.collider == button.optionalCollider)
				{
					minDistanceIndex = i;

					return true;
				}
			}

			if (Vector3.SqrMagnitude(pos - button.transform.position) < REGISTER_SELECTED_MIN_SQR_DISTANCE)
			{
				minDistanceIndex = i;

				return true;
			}
		}

		// When no button matched, the result is whether the segment hits any collider on the
		// default raycast layers, and minDistanceIndex is left unchanged.
		return Physics.Raycast(pos, dir, len);
	}

	public void ResetButtons()
	{
		for (int i = 0, ni = buttons.Count; i < ni; i++)
		{
			var button = buttons[i];

			palazzoTriggers.OnButtonHover(button, false);

			button.transform.localScale = Vector3.one;
			button.gameObject.SetActive(true);
			button.isEnabled = true;
		}
	}

	public void DisableButtons()
	{
		for (int i = 0, ni = buttons.Count; i < ni; i++)
		{
			var button = buttons[i];

			button.isEnabled = false;
		}
	}

	public void TickButtons()
	{
		var position = inputHandler.GetHandPalazzoWorldPosition(InputType.MenuHand);
		var rotation = inputHandler.GetHandUnityWorldRotation(InputType.MenuHand);
		var forward = rotation * Vector3.forward;

		minDistanceIndex = -1;

		// try to predict minimum distance button using raycast to trajectory
		bool trajVisible = trajectoryHandler.UpdateTrajectory(position, PalazzoAux.CalcTrajectoryVelocity(forward), Physics.gravity, 0, IsIntersectingTrajectory);

		for (int i = 0, ni = buttons.Count; i < ni; i++)
		{
			var button = buttons[i];

			// Exponential ease on unscaled time, so it still animates when timeScale is zero; at
			// full hover the button sits 2 units forward along local z.
			button.elapsedNormalized = Mathf.Lerp(button.elapsedNormalized, button.isHover ? 1 : 0, 12 * Time.unscaledDeltaTime);
			button.transform.localPosition = button.rootPosition + new Vector3(0, 0, 2) * button.elapsedNormalized;

			if (button.disabledSprite != null)
			{
				bool switchButtonDisplay = false;

				// Sprites are swapped only when the enabled state changes, which is detected
				// through the disabled sprite's active flag.
				switchButtonDisplay = !button.isEnabled && !button.disabledSprite.activeSelf;

				if (switchButtonDisplay)
				{
					button.disabledSprite.SetActive(true);
					button.hoverSprite.SetActive(false);
					button.defaultSprite.SetActive(false);
				}
				else if (button.isEnabled && button.disabledSprite.activeSelf)
				{
					button.disabledSprite.SetActive(false);
					button.defaultSprite.SetActive(true);
				}
			}

			if (button.isEnabled)
			{
				// Hover requires a visible arc and this button being the one the callback
				// selected.
				bool isHover = trajVisible && i == minDistanceIndex;

				if (button.isHover != isHover)
				{
					button.defaultSprite.SetActive(!isHover);
					button.hoverSprite.SetActive(isHover);
					button.isHover = isHover;
					palazzoTriggers.OnButtonHover(button, isHover);

					if (isHover)
					{
						onHover(i);
						inputHandler.PlayHapticOnce(HapticType.OnHover, InputType.TensionHand);
						
					}
				}
				// A click needs the trigger to be pressed on a frame when the button is hovered.
				if (isHover && inputHandler.TriggerPressDown())
				{
					palazzoTriggers.OnButtonClick(button);

					onClick(i);

					inputHandler.PlayHapticOnce(HapticType.OnClick, InputType.TensionHand);
				}
			}
			else
			{
				// Disabled buttons still report a click attempt, with their own trigger and
				// haptic.
				if (inputHandler.TriggerPressDown() && trajVisible && i == minDistanceIndex)
				{
					palazzoTriggers.OnDisabledButtonClick(button);
					inputHandler.PlayHapticOnce(HapticType.OnDisabled, InputType.TensionHand);
				}
			}
		}
	}
}
