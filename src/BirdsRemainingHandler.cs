/*
 * Walks birds that are on the ground or on the platform to their slots on the bird platform and
 * keeps them facing the player's head. Tick runs a per-bird state machine. Idle checks rotation
 * and distance, RotateToMove turns toward the slot, Move eases into it, and RotateToStop turns
 * back to face the head. Birds counted as used (impacted non-Black birds, or Dead birds) shift the
 * rest forward, so a bird's slot is its list index minus the used birds seen so far. The bird in
 * slot 0 is marked OnPlatform.
 */
using System;
using UnityEngine;

public sealed class BirdsRemainingHandler
{
	const float START_ROTATE_ANGLE_THRESHOLD = 20;
	const float STOP_MOVE_DISTANCE_TRHESHOLD = 0.05f;
	const float START_MOVE_DISTANCE_THRESHOLD = 0.05f;
	const float ROTATE_MAX_DEGREES_DELTA = 150;

	readonly ARTransforms arTransforms;
	readonly LevelContext levelContext;
	readonly InputHandler inputHandler;
	readonly PalazzoComponentBirdPlatform birdPlatform;

	public BirdsRemainingHandler(ARTransforms arTransforms, LevelContext levelContext, InputHandler inputHandler, PalazzoComponentBirdPlatform birdPlatform)
	{
		this.arTransforms = arTransforms;
		this.levelContext = levelContext;
		this.inputHandler = inputHandler;
		this.birdPlatform = birdPlatform;
	}

	Vector3 CalcTargetDirection(Vector3 src, Vector3 dst)
	{
		var direction = Vector3.Normalize(dst - src);

		return direction;
	}

	Quaternion CalcTargetRotation(Vector3 myPosition)
	{
		// Rotation pointing from the given position toward the player's head, after the direction
		// passes through PalazzoAux.x0z.
		var playerHeadDirection = PalazzoAux.x0z(Vector3.Normalize(inputHandler.GetHeadUnityWorldPosition() - myPosition));
		return Quaternion.LookRotation(playerHeadDirection);
	}

	void RotateToTargetEnter(PalazzoComponentBird bird, Vector3 myPosition, Vector3 targetPosition)
	{
		// The sign of the angle about the up axis picks the animation: a negative angle triggers
		// TurnLeft, otherwise TurnRight.
		float angle = Vector3.SignedAngle(myPosition, targetPosition, Vector3.up);

		bird.anim.SetTrigger(angle < 0 ? "TurnLeft" : "TurnRight");
	}

	public void Reset()
	{
		var birds = levelContext.birds;

		for (int i = 0, ni = birds.Count; i < ni; i++)
		{
			var bird = birds[i];

			if (bird.flightState != BirdFlightState.OnGround && bird.flightState != BirdFlightState.OnPlatform)
			{
				continue;
			}
			
			// Reset uses the raw list index as the slot, with no used-bird shift, so birdPositions
			// must have an entry for every index that holds a grounded or platform bird.
			bird.transform.position = birdPlatform.birdPositions[i].position;
			bird.transform.localRotation = CalcTargetRotation(bird.transform.position);
		}
	}

	public void Tick()
	{
		var birds = levelContext.birds;

		// Turning is capped at 150 degrees per second, which is 2.5 degrees on a frame at 60 fps.
		float rotateDeltaDegrees = Time.deltaTime * ROTATE_MAX_DEGREES_DELTA;
		var deadBirds = 0;
		var deltaTime = Time.deltaTime;
		for (int i = 0, ni = birds.Count; i < ni; i++)
		{
			var bird = birds[i];

			// && binds tighter than ||, so a bird counts if it is a non-Black bird that has
			// impacted, or if it is Dead of any type. The count includes the current bird before
			// the ground filter.
			if (bird.levelBlock.BlockType != BlockType.Black && bird.hasImpacted || bird.flightState == BirdFlightState.Dead)
			{
				++deadBirds;
			}

			if (bird.flightState != BirdFlightState.OnGround && bird.flightState != BirdFlightState.OnPlatform)
			{
				continue;
			}
			
			var transform = bird.transform;
			// Example: with birds 0 and 1 counted as used, bird 2 targets slot 0.
			var targetPosition = birdPlatform.birdPositions[i - deadBirds].position;
			switch (bird.moveState)
			{
			case BirdMoveState.Init:
				transform.position = targetPosition;
				transform.localRotation = CalcTargetRotation(transform.position);

				bird.moveState = BirdMoveState.Idle;

				if (bird.gameObject.activeSelf)
				{
					bird.anim.SetTrigger("idle");
				}
				break;

			case BirdMoveState.Idle:

				// Turning takes priority over moving. More than 20 degrees off facing the head
				// sends the bird into the stop turn; otherwise, being more than 0.05 units from
				// its slot starts the walk.
				float dAngle = Quaternion.Angle(CalcTargetRotation(transform.position), Quaternion.LookRotation(transform.forward));
				if (dAngle > START_ROTATE_ANGLE_THRESHOLD)
				{
					bird.moveState = BirdMoveState.RotateToStopEnter;
				}
				else if (Vector3.SqrMagnitude(transform.position - targetPosition) > START_MOVE_DISTANCE_THRESHOLD * START_MOVE_DISTANCE_THRESHOLD)
				{
					bird.moveState = BirdMoveState.RotateToMoveEnter;
				}
				else
				{
					// i == deadBirds means this bird holds slot 0, the front slot.
					if (i == deadBirds && bird.flightState != BirdFlightState.OnPlatform)
					{
						bird.flightState = BirdFlightState.OnPlatform;
					}
				}

				break;

			case BirdMoveState.RotateToMoveEnter:

				RotateToTargetEnter(bird, transform.localRotation * Vector3.forward, targetPosition - transform.position);
				bird.moveState = BirdMoveState.RotateToMove;

				if (i == deadBirds)
				{
					bird.flightState = BirdFlightState.OnPlatform;
				}

				break;

			case BirdMoveState.RotateToMove:
				Vector3 direction = CalcTargetDirection(transform.position, targetPosition);
				// A zero direction, when the bird is already at its slot, keeps the current
				// rotation so LookRotation is never given a zero vector.
				Quaternion target = direction != Vector3.zero ? Quaternion.LookRotation(direction) : transform.localRotation;

				// The assignment inside the call steps the rotation; once the bird is within 1
				// degree of the target it starts jogging.
				if (Quaternion.Angle(transform.localRotation = Quaternion.RotateTowards(transform.localRotation, target, rotateDeltaDegrees), target) < 1)
				{
					bird.anim.SetTrigger("jog");
					bird.moveState = BirdMoveState.Move;
				}
				break;

			case BirdMoveState.Move:
				// A lerp factor of 5 times deltaTime closes about 8% of the remaining gap per
				// frame at 60 fps, so the approach slows near the slot.
				transform.position = Vector3.Lerp(transform.position, targetPosition, deltaTime * 5);

				Vector3 direction2 = CalcTargetDirection(transform.position, targetPosition);
				transform.forward = direction2 != Vector3.zero ? direction2 : transform.forward;

				float d = Vector3.SqrMagnitude(transform.position - targetPosition);

				if (d < STOP_MOVE_DISTANCE_TRHESHOLD * STOP_MOVE_DISTANCE_TRHESHOLD)
				{
					bird.moveState = BirdMoveState.RotateToStopEnter;
				}
				break;

			case BirdMoveState.RotateToStopEnter:
				// Only the choice of turn animation uses the head position converted to level XZ
				// space; RotateToStop itself aims with CalcTargetRotation.
				var playerHeadOffset = arTransforms.ARWorldToLevelWorldInXZ(inputHandler.GetHeadPalazzoWorldPosition());
				var a0 = transform.localRotation * Vector3.forward;
				var b0 = Quaternion.LookRotation(playerHeadOffset) * Vector3.forward;

				RotateToTargetEnter(bird, a0, b0);
				bird.moveState = BirdMoveState.RotateToStop;
				break;

			case BirdMoveState.RotateToStop:
				Quaternion target2 = CalcTargetRotation(transform.position);

				if (Quaternion.Angle(transform.localRotation = Quaternion.RotateTowards(transform.localRotation, target2, rotateDeltaDegrees), target2) < 1)
				{
					bird.anim.SetTrigger("idle");
					bird.moveState = BirdMoveState.Idle;
				}
				break;

			default:
				// An unknown move state only logs an error, and the bird stays in that state.
				PalazzoDebug.Error($"[PalazzoSystemBirdsRemaining::Tick] Bird number '{i}' Unhandled state '{bird.moveState}'");
				break;
			}
		}
	}
}
