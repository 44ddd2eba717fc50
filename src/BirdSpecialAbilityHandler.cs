/*
 * Triggers each in-flight bird's one-time special ability, chosen by its block type, when
 * ActivateSpecialAbilities is called. The constructor caches the first Blue prefab from the
 * supplied list, and that prefab is later used to spawn split-off birds. Yellow raises mass and
 * speed, Blue spawns two extra birds that join the level context, and Black zeroes its explosion
 * countdown; Red does nothing. Each ability sets hasUsedSpecialAbility, so that bird is skipped on
 * later calls.
 */
using UnityEngine;

public sealed class BirdSpecialAbilityHandler
{
	const float BLUE_SPLIT_SPAWN_OFFSET = 5;
	const float BLUE_SPLIT_RIGHT_ANGLE = 8;
	/// <summary>
	/// Roll angles in degrees about the flight direction; the two entries give two mini birds
	/// placed on opposite sides of the path.
	/// </summary>
	readonly float[] BLUE_SPLIT_FORWARD_ANGLES = new float[] { 120, -120 };

	readonly ARTransforms arTransforms;
	readonly InputHandler inputHandler;
	readonly LevelContext levelContext;
	readonly PalazzoTriggers palazzoTriggers;
	readonly PhysicsSettings physicsSettings;
	readonly LevelBlockFactory levelBlockFactory;
	readonly PalazzoComponentLevelBlock blueLevelBlockPrefab;

	public BirdSpecialAbilityHandler(
		ARTransforms arTransforms,
		InputHandler inputHandler,
		LevelContext levelContext,
		PalazzoTriggers palazzoTriggers,
		PhysicsSettings physicsSettings,
		LevelBlockFactory levelBlockFactory,
		PalazzoComponentLevelBlock[] levelBlockPrefabs)
	{
		this.arTransforms = arTransforms;
		this.inputHandler = inputHandler;
		this.levelContext = levelContext;
		this.palazzoTriggers = palazzoTriggers;
		this.physicsSettings = physicsSettings;
		this.levelBlockFactory = levelBlockFactory;

		// Only the first Blue prefab is kept; if the list holds none, the field stays null.
		for (int i = 0, ni = levelBlockPrefabs.Length; i < ni; i++)
		{
			if (levelBlockPrefabs[i].BlockType == BlockType.Blue)
			{
				blueLevelBlockPrefab = levelBlockPrefabs[i];

				break;
			}
		}
	}

	public void ActivateSpecialAbilities()
	{
		var birds = levelContext.birds;
		// ni is captured before the loop, so birds appended by the Blue case are not visited in
		// this same call.
		for (int i = 0, ni = birds.Count; i < ni; i++)
		{
			var bird = birds[i];

			if (bird.hasUsedSpecialAbility)
			{
				continue;
			}

			if (bird.flightState != BirdFlightState.InFlight)
			{
				continue;
			}

			switch (bird.levelBlock.BlockType)
			{
			case BlockType.Red:
				break;

			case BlockType.Yellow:
				if (!bird.hasImpacted)
				{
					bird.hasUsedSpecialAbility = true;

					palazzoTriggers.OnBirdActivateAbility(bird);

					inputHandler.PlayHapticOnce(HapticType.OnBirdSpecialAbility, InputType.TensionHand);

					bird.optionalSpeedTrail.gameObject.SetActive(true);
					bird.rb.mass *= physicsSettings.yellowDashDensityMul;
					// The dash keeps the direction of travel, but the new speed is the product of
					// the level scale and the two multipliers, whatever the bird's speed was
					// before.
					bird.rb.velocity = arTransforms.physicalLevelScaleUp * physicsSettings.birdVelocityMultiplier * physicsSettings.yellowDashVelocityMul * bird.rb.velocity.normalized;
				}

				break;

			case BlockType.Blue:
				if (!bird.hasImpacted)
				{
					bird.hasUsedSpecialAbility = true;

					palazzoTriggers.OnBirdActivateAbility(bird);

					inputHandler.PlayHapticOnce(HapticType.OnBirdSpecialAbility, InputType.TensionHand);

					// Spawn two mini birds on split trajectories.
					{
						var transform = bird.transform;

						var sourceVelocity = bird.rb.velocity;
						var sourceSpeed = sourceVelocity.magnitude;
						// sourceVelocity becomes a unit direction, and the stored speed is
						// reapplied to each child.
						sourceVelocity /= sourceSpeed;

						float r = +BLUE_SPLIT_RIGHT_ANGLE;
						var sourceRight = transform.right;

						// First tilt the direction 8 degrees about the bird's right axis. Each
						// forward angle then rolls that tilted vector around the flight direction,
						// giving two directions 8 degrees off the path and 120 degrees apart in
						// roll.
						var drA0 = Quaternion.AngleAxis(r, sourceRight) * sourceVelocity;

						// Children spawn five collider radii from the parent along their new
						// direction; for example, radius 0.1 gives an offset of 0.5 in the
						// parent's local space.
						float offset = bird.col.radius * BLUE_SPLIT_SPAWN_OFFSET;
						var originalPosition = transform.localPosition;
						var originalRotation = transform.localRotation;

						for (int n = 0, nn = BLUE_SPLIT_FORWARD_ANGLES.Length; n < nn; ++n)
						{
							var r0 = Quaternion.AngleAxis(BLUE_SPLIT_FORWARD_ANGLES[n], sourceVelocity) * drA0;

							var block = levelBlockFactory.Create(blueLevelBlockPrefab, transform.parent, originalPosition + offset * r0, originalRotation);

							block.gameObject.SetActive(true);

							var b = block.optionalBirdComponent;

							// Each child keeps the parent's speed, flight state and lifetime;
							// hasUsedSpecialAbility is set so it cannot split again.
							b.rb.velocity = sourceSpeed * r0;
							b.flightState = bird.flightState;
							b.stayAliveForSeconds = bird.stayAliveForSeconds;
							b.hasUsedSpecialAbility = true;

							// Registering the child in blocks, birds and characters lets the
							// handlers that iterate those lists tick it.
							levelContext.blocks.Add(block);
							levelContext.birds.Add(b);
							levelContext.characters.Add(b.character);

							palazzoTriggers.OnBirdLaunch(b);
						}
					}
				}

				break;

			case BlockType.Black:
				// Black has no hasImpacted check, so it also activates after a hit; it marks
				// itself impacted and sets its countdown to zero.
				bird.hasImpacted = true;
				inputHandler.PlayHapticOnce(HapticType.OnBirdSpecialAbility, InputType.TensionHand);

				bird.hasUsedSpecialAbility = true;
				bird.optionalExplosionCountdown = 0;

				break;

			default:
				// An unknown block type only logs an error, and the bird stays eligible on later
				// calls.
				PalazzoDebug.Error($"[BirdSpecialAbilityHandler::ActivateSpecialAbilities] Bird number '{i}' Unhandled type '{bird.levelBlock.BlockType}'");
				break;
			}
		}
	}
}
