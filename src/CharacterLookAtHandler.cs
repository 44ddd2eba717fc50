/*
 * Turns characters' necks and eyes toward look-at targets on each LateTick. The neck always aims
 * at the first entry of characterLookAtTargets, while the eyes aim at a randomly picked target
 * that is re-picked after a randomized delay. Whether a character looks depends on its
 * LookAtPlayer animator flag, how far the target lies from its facing, and minimum look and
 * look-away times of 0.5 seconds. The neck blend weight and the switch delay are handler fields,
 * so all characters share them.
 */
using UnityEngine;

public class CharacterLookAtHandler
{
	const float MIN_LOOK_OR_LOOK_AWAY_TIME = 0.5f;
	/// <summary>
	/// 7 degrees in radians; past this roll in either direction, global eye aiming is skipped.
	/// </summary>
	const float MAX_TILT_RADIANS_FOR_GLOBAL_LOOK_AT = 7 * Mathf.Deg2Rad;

	readonly LevelContext levelContext;
	readonly Transform[] characterLookAtTargets;
	private float blendedNeckLookWeight;
	private Transform target;
	private Transform neckTarget;
	private float switchTargetDelay;

	public CharacterLookAtHandler(LevelContext levelContext, Transform[] characterLookAtTargets)
	{
		this.levelContext = levelContext;
		this.characterLookAtTargets = characterLookAtTargets;
		neckTarget = characterLookAtTargets[0];  // player will be neck target by default
		// Sets target before the first LateTick reads target.position.
		SetNewTarget();
	}

	public void Reset()
	{
		// Only the shared neck weight is reset; per-character timers and the current targets are
		// kept.
		blendedNeckLookWeight = 0;
	}

	public void LateTick()
	{
		var characters = levelContext.characters;

		for (int i = 0, ni = characters.Count; i < ni; i++)
		{
			var character = characters[i];

			if (!character.gameObject.activeSelf)
			{
				continue;
			}

			bool lookAtPlayerAnimFlag = character.anim.GetBool("LookAtPlayer");
			bool shouldLookAtTarget = false;

			if (character.neck && neckTarget)
			{
				// The direction to the neck target, passed through x0z, is compared with the
				// character's forward; a negative dot sets PlayerIsBehind.
				Vector3 direction = PalazzoAux.x0z(neckTarget.position - character.transform.position);

				Vector3 dirNormalized = direction.normalized;
				Vector3 forwardDirection = character.transform.forward;

				float dot = Vector3.Dot(dirNormalized, forwardDirection);
				character.anim.SetBool("PlayerIsBehind", dot < 0);

				bool turnHeadFlag = lookAtPlayerAnimFlag;
				// Neck and eyes use separate dot thresholds. Each needs either alsoLookBehind or a
				// large enough dot, and either no look-away time yet or more than 0.5 seconds of
				// it.
				if (turnHeadFlag)
					turnHeadFlag &= (character.alsoLookBehind || dot >= character.neckLookDotMin) && (character.timeNotLooking <= 0 || character.timeNotLooking > MIN_LOOK_OR_LOOK_AWAY_TIME);

				if (lookAtPlayerAnimFlag)
					shouldLookAtTarget = (character.alsoLookBehind || dot >= character.eyesLookDotMin) && (character.timeNotLooking <= 0 || character.timeNotLooking > MIN_LOOK_OR_LOOK_AWAY_TIME);

				// Blend out of neck looking once the character stops looking at player...
				if (turnHeadFlag)
				{
					// The weight moves at neckBlendSwitchTimescale per second, clamped to 0..1;
					// for example, a timescale of 2 goes from 0 to full in 0.5 seconds.
					blendedNeckLookWeight = Mathf.Min(blendedNeckLookWeight + Time.deltaTime * character.neckBlendSwitchTimescale, 1);
				}
				else
				{
					blendedNeckLookWeight = Mathf.Max(blendedNeckLookWeight - Time.deltaTime * character.neckBlendSwitchTimescale, 0);
				}

				Vector3 neckLookTargetForward = neckTarget.position - character.neck.position;
				// The look rotation toward the target times the front neck rotation gives the full
				// pose. It is blended in from the current neck rotation by the shared weight times
				// the character's neckLookWeight.
				Quaternion neckRotationChange = Quaternion.LookRotation(neckLookTargetForward, character.transform.up) * character.GetFrontNeckRotation();
				Quaternion neckRotationBlended = Quaternion.Lerp(character.neck.rotation, neckRotationChange, blendedNeckLookWeight * character.neckLookWeight);

				character.neck.rotation = neckRotationBlended;
			}

			// Keep looking until the minimum look time has passed.
			if (lookAtPlayerAnimFlag && !shouldLookAtTarget && character.timeLooking > 0 && character.timeLooking < MIN_LOOK_OR_LOOK_AWAY_TIME)
			{
				shouldLookAtTarget = true;
			}

			if (shouldLookAtTarget)
			{
				switchTargetDelay -= Time.deltaTime;
				if (switchTargetDelay < 0)
				{
					// The delay is uniform within targetSwitchDelay plus or minus the variation;
					// for example, 3 plus or minus 1 gives 2 to 4 seconds. Because the field is
					// shared, it drops once per looking character each frame.
					switchTargetDelay = Random.Range(character.targetSwitchDelay - character.targetSwitchDelayVariation,
						character.targetSwitchDelay + character.targetSwitchDelayVariation);
					SetNewTarget();
				}

				Vector3 targetPos = target.position;
				// Tilt around the forward axis, in radians from -pi to pi.
				float tilt = ((character.transform.eulerAngles.z + 180f) % 360f - 180f) * Mathf.Deg2Rad;

				// Local aiming ignores tilt; global aiming only runs while the roll is within 7
				// degrees either way.
				if (character.useLocal)
				{
					TurnPupilTowardsTargetLocal(character, character.leftEye, targetPos, character.leftEyeCenterRotation);
					TurnPupilTowardsTargetLocal(character, character.rightEye, targetPos, character.rightEyeCenterRotation);
				}
				else if (tilt < MAX_TILT_RADIANS_FOR_GLOBAL_LOOK_AT)
				{
					if (tilt > -MAX_TILT_RADIANS_FOR_GLOBAL_LOOK_AT)
					{
						TurnPupilTowardsTargetGlobal(character, character.leftEye, targetPos, character.leftEyeCenterRotation);
						TurnPupilTowardsTargetGlobal(character, character.rightEye, targetPos, character.rightEyeCenterRotation);
					}
				}

				character.timeLooking += Time.deltaTime;
				character.timeNotLooking = 0;
			}
			else
			{
				character.timeLooking = 0;
				character.timeNotLooking += Time.deltaTime;
			}
		}
	}

	void TurnPupilTowardsTargetLocal(InteractiveCharacterComponent character, Transform eyeTransform, Vector3 targetPosition, Vector3 eyeCenterRotation)
	{
		// Works in the eye parent's space. The rest direction is frontDirectionEyes rotated by the
		// eye's center rotation, and the aim turns toward the target by at most
		// GetMaxRadiansFromCenter.
		var relativePosition = eyeTransform.parent.InverseTransformPoint(targetPosition);
		var localForward = Quaternion.Euler(eyeCenterRotation) * character.frontDirectionEyes;
		var targetDirection = Vector3.Normalize(relativePosition - eyeTransform.localPosition);
		var newForward = Vector3.RotateTowards(localForward, targetDirection, character.GetMaxRadiansFromCenter(), 0);
		var newRotation = Quaternion.LookRotation(newForward, character.upDirectionEyes);
		// frontRotationEyes is applied on top of the look rotation before it is written as the
		// local rotation.
		eyeTransform.localRotation = newRotation * Quaternion.Euler(character.frontRotationEyes);
	}

	void TurnPupilTowardsTargetGlobal(InteractiveCharacterComponent character, Transform eyeTransform, Vector3 targetPosition, Vector3 eyeCenterRotation)
	{
		var eyePos = eyeTransform.position;
		// Same clamp as the local version, but in world space: the rest direction is transformed
		// by the parent, and the result is written to the world rotation.
		var globalForward = eyeTransform.parent.TransformDirection(Quaternion.Euler(eyeCenterRotation) * character.frontDirectionEyes);
		var targetDirection = Vector3.Normalize(targetPosition - eyePos);
		var newForward = Vector3.RotateTowards(globalForward, targetDirection, character.GetMaxRadiansFromCenter(), 0);
		eyeTransform.rotation = Quaternion.LookRotation(newForward, character.upDirectionEyes) * character.GetFrontEyeRotation();
	}

	void SetNewTarget()
	{
		// Integer Random.Range excludes its maximum, so every index from 0 to Length - 1 can be
		// picked.
		target = characterLookAtTargets[Random.Range(0, characterLookAtTargets.Length)];
	}
}
