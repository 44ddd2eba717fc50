/*
 * Builds a level from a template prefab and later tears it down, spreading both over frames as
 * coroutines run on the supplied MonoBehaviour. Create clones the template's settings into a new
 * level object, then SpawnLevelBlockByBlock makes one block per active LevelBlockProxy, nearest
 * the origin first. It holds pigs, birds and teleportation points back, copies balloon,
 * attachment, fan and teleportation settings from the proxies, and turns physics on only at the
 * end. Destroy runs NukeLevelFromOrbit, which removes pigs, then birds, then the remaining blocks
 * furthest first, and resets the LevelContext. The proxy lists and lookup dictionary are shared
 * scratch state cleared at the end of a spawn, so two spawns must not run at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public sealed class LevelFactory
{
	/// <summary>
	/// Wait objects are static and reused by every coroutine of every instance, so a yield does not
	/// create a new one.
	/// </summary>
	private static readonly WaitForSeconds spawnBlockDuration = new WaitForSeconds(0.015f);
	private static readonly WaitForSeconds spawnPigAndBirdDelay = new WaitForSeconds(0.25f);
	private static readonly WaitForSeconds spawnPigDuration = new WaitForSeconds(0.15f);
	private static readonly WaitForSeconds spawnBirdDuration = new WaitForSeconds(0.15f);

	private static readonly WaitForSeconds despawnPigDuration = new WaitForSeconds(0.015f);
	private static readonly WaitForSeconds despawnBirdDuration = new WaitForSeconds(0.015f);
	private static readonly WaitForSeconds despawnBlockDuration = new WaitForSeconds(0.015f);

	/// <summary>
	/// Hosts the spawn and despawn coroutines, which run only while Unity keeps this behaviour
	/// alive and active.
	/// </summary>
	private readonly MonoBehaviour monoBehaviour;
	private readonly ARTransforms arTransforms;
	private readonly PalazzoTriggers palazzoTriggers;
	private readonly PalazzoComponentLevel[] levelPrefabs;
	private readonly LevelBlockFactory levelBlockFactory;

	/// <summary>
	/// Scratch lists filled from the template by GetComponentsInChildren and emptied when a spawn
	/// ends; the capacities only presize them.
	/// </summary>
	private readonly List<LevelBlockProxy> levelBlockProxyCache = new List<LevelBlockProxy>(256);
	/// <summary>
	/// Maps each template proxy to the block built from it, so the later passes that find proxies
	/// through their add-on components can reach the spawned block.
	/// </summary>
	private readonly Dictionary<LevelBlockProxy, PalazzoComponentLevelBlock> levelBlockLookupCache = new Dictionary<LevelBlockProxy, PalazzoComponentLevelBlock>(256, new LevelBlockProxyComparer());
	private readonly List<LevelBlockProxyBalloon> levelBlockProxyBalloonCache = new List<LevelBlockProxyBalloon>(32);
	private readonly List<LevelBlockProxyAttachment> levelBlockProxyAttachmentCache = new List<LevelBlockProxyAttachment>(32);
	private readonly List<LevelBlockProxyFan> levelBlockProxyFanCache = new List<LevelBlockProxyFan>(32);
	private readonly List<LevelBlockProxyTeleportationPoint> levelBlockProxyTeleportationPointCache = new List<LevelBlockProxyTeleportationPoint>(32); 

	public LevelFactory(MonoBehaviour monoBehaviour, ARTransforms arTransforms, PalazzoTriggers palazzoTriggers, PalazzoComponentLevel[] levelPrefabs, LevelBlockFactory levelBlockFactory)
	{
		this.monoBehaviour = monoBehaviour;
		this.arTransforms = arTransforms;
		this.palazzoTriggers = palazzoTriggers;
		this.levelPrefabs = levelPrefabs;
		this.levelBlockFactory = levelBlockFactory;
	}

	/// <summary>
	/// levelIndex must be a valid index into levelPrefabs. The settings are cloned so that values
	/// written during the spawn, such as scoreStar1, land on the copy and not on the template.
	/// </summary>
	public void Create(LevelContext levelContext, int levelIndex)
	{
		PalazzoComponentLevel levelPrefab = levelPrefabs[levelIndex];

		levelContext.world = levelPrefab.levelSettings.world;
		levelContext.levelIndex = levelIndex;
		levelContext.level = new GameObject(levelPrefab.name).AddComponent<PalazzoComponentLevel>();
		levelContext.level.levelSettings = levelPrefab.levelSettings.Clone();
		// The handle stays in levelSpawnEffect until the coroutine sets it back to null as its
		// last step.
		levelContext.levelSpawnEffect = monoBehaviour.StartCoroutine(SpawnLevelBlockByBlock(levelContext, levelIndex));
	}

	public void Destroy(LevelContext levelContext)
	{
		levelContext.levelSpawnEffect = monoBehaviour.StartCoroutine(NukeLevelFromOrbit(levelContext));
	}

	[Conditional("UNITY_EDITOR")]
	public void DebugCreate(LevelContext levelContext, int levelIndex)
	{
		PalazzoComponentLevel levelPrefab = levelPrefabs[levelIndex];

		levelContext.world = levelPrefab.levelSettings.world;
		levelContext.levelIndex = levelIndex;
		levelContext.level = new GameObject(levelPrefab.name).AddComponent<PalazzoComponentLevel>();
		levelContext.level.levelSettings = levelPrefab.levelSettings.Clone();

		IEnumerator yieldEnumerator = SpawnLevelBlockByBlock(levelContext, levelIndex);
		while (yieldEnumerator.MoveNext())
		{
		}
	}

	[Conditional("UNITY_EDITOR")]
	public void DebugDestroy(LevelContext levelContext)
	{
		IEnumerator yieldEnumerator = NukeLevelFromOrbit(levelContext);
		while (yieldEnumerator.MoveNext())
		{
		}
	}

	private static int ShortestDistanceToOrigo(LevelBlockProxy r1, LevelBlockProxy r2)
	{
		// Returns -1 when r1 is nearer the world origin by squared distance, otherwise 1; it never
		// returns 0, so equal distances get no fixed order.
		return r1.transform.position.sqrMagnitude < r2.transform.position.sqrMagnitude ? -1 : 1;
	}

	private static int FurthestDistanceToOrigo(PalazzoComponentLevelBlock r1, PalazzoComponentLevelBlock r2)
	{
		// Same measure with the signs swapped, so the furthest block sorts first.
		return r1.transform.position.sqrMagnitude < r2.transform.position.sqrMagnitude ? 1 : -1;
	}

	private IEnumerator SpawnLevelBlockByBlock(LevelContext levelContext, int levelIndex)
	{
		PalazzoComponentLevel levelPrefab = levelPrefabs[levelIndex];
		Transform levelTransform = levelContext.level.transform;

		// With worldPositionStays false, the level keeps its local pose under the AR root.
		levelTransform.SetParent(arTransforms.ARLevelRoot, false);

		List<PalazzoComponentLevelBlock> blocks = levelContext.blocks;
		List<DamageComponent> damages = levelContext.damages;
		List<FanComponent> fans = levelContext.fans;
		List<BalloonComponent> balloons = levelContext.balloons;
		List<PalazzoComponentPig> pigs = levelContext.pigs;
		List<PalazzoComponentBird> birds = levelContext.birds;
		List<InteractiveCharacterComponent> characters = levelContext.characters;
		List<TeleportationComponent> teleportationPoints = levelContext.teleportationPoints;

		// Takes only active proxies. Sorting near to far makes the level appear from the centre
		// outward.
		levelPrefab.GetComponentsInChildren(false, levelBlockProxyCache);
		levelBlockProxyCache.Sort(ShortestDistanceToOrigo);

		yield return null;

		// Example: 100 proxies give 100/24 = 4, so a wait comes on every fourth index. 30 proxies
		// give 1, which is raised to 2. iBlock counts held-back proxies too, so a wait falls only
		// when an ordinary block lands on a multiple.
		int blocksPerTick = Mathf.Max(2, levelBlockProxyCache.Count / 24);

		for (int iBlock = 0, nBlock = levelBlockProxyCache.Count; iBlock < nBlock; iBlock++)
		{
			LevelBlockProxy blockProxy = levelBlockProxyCache[iBlock];
			Transform tfm = blockProxy.transform;
			// Uses the proxy's local pose, so each block sits relative to the level transform as
			// it did in the template.
			PalazzoComponentLevelBlock block = levelBlockFactory.Create(blockProxy.levelBlockPrefab, levelTransform, tfm.localPosition, tfm.localRotation);

			blocks.Add(block);
			levelBlockLookupCache.Add(blockProxy, block);

			// The collider stays off and the body stays kinematic until the final pass, so nothing
			// collides or falls while the level is still building.
			block.col.enabled = false;

			Rigidbody rb = block.optionalRigidbody;
			if (rb != null)
			{
				rb.isKinematic = true;
			}

			DamageComponent dmg = block.optionalDamageComponent;
			if (dmg != null)
			{
				damages.Add(dmg);
			}

			FanComponent fan = block.optionalFanComponent;
			if (fan != null)
			{
				fans.Add(fan);
			}

			BalloonComponent bln = block.optionalBalloonComponent;
			if (bln != null)
			{
				// Scale is proxy scale times prefab scale per axis, e.g. (2,2,2) with (0.5,1,1)
				// gives (1,2,2).
				block.transform.localScale = Vector3.Scale(blockProxy.transform.localScale, blockProxy.levelBlockPrefab.transform.localScale);
				balloons.Add(bln);
			}

			// Birds are checked before pigs, so a block with both counts only as a bird. Both stay
			// hidden until their staggered loops below.
			PalazzoComponentBird bird = block.optionalBirdComponent;
			if (bird != null)
			{
				birds.Add(bird);
				characters.Add(bird.character);
				block.gameObject.SetActive(false);
			}
			else
			{
				PalazzoComponentPig pig = block.optionalPigComponent;
				if (pig != null)
				{
					pigs.Add(pig);
					characters.Add(pig.character);
					block.gameObject.SetActive(false);
				}
				else
				{
					TeleportationComponent teleportationPoint = block.optionalTeleportationComponent;
					if (teleportationPoint != null)
					{
						Transform teleportationPointTransform = teleportationPoint.transform;
						// Forward is set to the negated PalazzoAux.x0z of the point's local
						// position, and the proxy's forward is matched to it.
						teleportationPointTransform.forward = -PalazzoAux.x0z(teleportationPointTransform.localPosition);

						teleportationPoints.Add(teleportationPoint);

						LevelBlockProxyTeleportationPoint activePointBlockProxy = blockProxy.GetComponent<LevelBlockProxyTeleportationPoint>();
						activePointBlockProxy.transform.forward = teleportationPointTransform.forward;

						// Only the proxy equal to the settings' startPoint becomes Current.
						if (activePointBlockProxy == levelContext.level.levelSettings.startPoint)
						{
							teleportationPoint.state = TeleportationPointState.Current;
						}
						else
						{
							teleportationPoint.state = TeleportationPointState.Idle;
						}

						TeleportationHandler.HidePoint(teleportationPoint);
					}
					else
					{
						// Only ordinary blocks are shown here and get OnLevelBlockSpawn; pigs and
						// birds get their own triggers later, and teleportation points get none.
						block.gameObject.SetActive(true);
						if (iBlock % blocksPerTick == 0)
						{
							yield return spawnBlockDuration;
						}

						palazzoTriggers.OnLevelBlockSpawn(block);
					}
				}
			}
		}

		// Example: 3 pigs give 15000.
		levelContext.level.levelSettings.scoreStar1 = 5000 * pigs.Count;

		yield return spawnPigAndBirdDelay;
		
		for (int iPig = 0, nPigs = pigs.Count; iPig < nPigs; iPig++)
		{
			yield return spawnPigDuration;

			PalazzoComponentPig pig = pigs[iPig];
			pig.gameObject.SetActive(true);

			palazzoTriggers.OnPigSpawn(pig);
		}

		levelPrefab.GetComponentsInChildren(false, levelBlockProxyBalloonCache);
		for (int b = 0, e = levelBlockProxyBalloonCache.Count; b < e; b++)
		{
			LevelBlockProxyBalloon balloonProxy = levelBlockProxyBalloonCache[b];
			// The indexer throws KeyNotFoundException if this proxy's LevelBlockProxy was not
			// spawned.
			PalazzoComponentLevelBlock block = levelBlockLookupCache[balloonProxy.GetComponent<LevelBlockProxy>()];
			BalloonComponent balloon = block.optionalBalloonComponent;
			balloon.buoyancyMultiplier = balloonProxy.buoyancyMultiplier;
		}

		levelPrefab.GetComponentsInChildren(false, levelBlockProxyAttachmentCache);
		for (int b = 0, e = levelBlockProxyAttachmentCache.Count; b < e; b++)
		{
			LevelBlockProxyAttachment blockProxyAttachment = levelBlockProxyAttachmentCache[b];

			LevelBlockProxy blockProxy = blockProxyAttachment.GetComponent<LevelBlockProxy>();
			LevelBlockProxy connectedBlockProxy = blockProxyAttachment.connectedBlock;

			// Relies on the attached block carrying a BalloonComponent and on the connected proxy
			// having been spawned.
			PalazzoComponentLevelBlock block = levelBlockLookupCache[blockProxy];
			PalazzoComponentLevelBlock connectedBlock = levelBlockLookupCache[connectedBlockProxy];

			BalloonComponent balloon = block.optionalBalloonComponent;
			SpringJoint joint = balloon.joint;
			joint.connectedBody = connectedBlock.optionalRigidbody;
			// Anchors the rope at the bottom of the balloon's collider, and maxDistance is the
			// current anchor gap, so the spring starts slack at the template's layout. A disabled
			// collider has empty bounds, so it is on while they are read.
			block.col.enabled = true;
			joint.anchor = block.col.bounds.extents.y * Vector3.down;
			block.col.enabled = false;
			joint.connectedAnchor = blockProxyAttachment.connectedAnchor;
			joint.maxDistance = Vector3.Magnitude(block.transform.TransformPoint(joint.anchor) - connectedBlock.transform.TransformPoint(joint.connectedAnchor));
			// Stores the connected body's up axis in world space at spawn time.
			balloon.startUpVector = joint.connectedBody.transform.TransformVector(Vector3.up);
			EnvironmentPhysicsHandler.DrawRope(block.optionalBalloonComponent, connectedBlock.optionalRigidbody, arTransforms.physicalLevelScaleUp);
		}

		for (int iBird = 0, nBirds = birds.Count; iBird < nBirds; iBird++)
		{
			yield return spawnBirdDuration;

			PalazzoComponentBird bird = birds[iBird];
			bird.gameObject.SetActive(true);

			palazzoTriggers.OnBirdSpawn(bird);
		}

		// Birds and teleportation points stay kinematic with their colliders off; every other
		// block, pigs included, becomes dynamic here.
		for (int iBlock = 0, nBlocks = blocks.Count; iBlock < nBlocks; iBlock++)
		{
			PalazzoComponentLevelBlock block = blocks[iBlock];
			if (block.optionalBirdComponent != null || block.optionalTeleportationComponent != null)
			{
				continue;
			}

			Rigidbody rb = block.optionalRigidbody;
			if (rb != null)
			{
				rb.isKinematic = false;
			}

			block.col.enabled = true;
		}

		levelPrefab.GetComponentsInChildren(false, levelBlockProxyFanCache);
		for (int b = 0, e = levelBlockProxyFanCache.Count; b < e; b++)
		{
			LevelBlockProxyFan blockProxy = levelBlockProxyFanCache[b];
			PalazzoComponentLevelBlock block = levelBlockLookupCache[blockProxy.GetComponent<LevelBlockProxy>()];
			FanComponent fan = block.optionalFanComponent;
			fan.range = blockProxy.range;
			fan.outwardsForce = blockProxy.outwardsForce;
			fan.speed = blockProxy.speed;
			fan.speedVariationAmplitude = blockProxy.speedVariationAmplitude;
			fan.speedVariationFrequency = blockProxy.speedVariationFrequency;

			// Range is expressed in the fan's local z units. Example: range 6 and z scale 2 give
			// 3, so the windFX depth becomes 0.03 and the vortex depth becomes 3 /
			// windVortexCol.size.z.
			float rangeScale = fan.range / fan.transform.localScale.z;
			fan.windFX.localScale = new Vector3(fan.windFX.localScale.x, fan.windFX.localScale.x, 0.01f * rangeScale);
			fan.windVortex.transform.localScale = new Vector3(1f, 1f, (1f / fan.windVortexCol.size.z) * rangeScale);

			ParticleSystem[] fanFX = fan.GetComponentsInChildren<ParticleSystem>();
			// Speed 75 gives 1, 300 is clamped to 2, and 20 is clamped to 0.5. Setting
			// simulationSpeed through the MainModule copy changes the system itself.
			float desiredFanSpeed = Mathf.Clamp(fan.speed / 75f, 0.5f, 2f);
			for (int iSystem = 0, nSystems = fanFX.Length; iSystem < nSystems; iSystem++)
			{
				var main = fanFX[iSystem].main;
				main.simulationSpeed = desiredFanSpeed;
			}
		}

		levelPrefab.GetComponentsInChildren(false, levelBlockProxyTeleportationPointCache);
		for (int b = 0, e = levelBlockProxyTeleportationPointCache.Count; b < e; b++)
		{
			LevelBlockProxyTeleportationPoint blockProxy = levelBlockProxyTeleportationPointCache[b];
			PalazzoComponentLevelBlock block = levelBlockLookupCache[blockProxy.GetComponent<LevelBlockProxy>()];
			TeleportationComponent teleportationPoint = block.optionalTeleportationComponent;
			teleportationPoint.useCustomPlacement = blockProxy.useCustomPlacement;

			// Offsets are copied only with custom placement; otherwise the prefab's values stay.
			if (blockProxy.useCustomPlacement)
			{
				teleportationPoint.birdPlatformOffset = blockProxy.birdPlatformOffset;
				teleportationPoint.birdPlatformRotation = blockProxy.birdPlatformRotation;
			}
		}

		// The dictionary must be empty before the next spawn, or Add throws on a repeated proxy.
		levelBlockProxyCache.Clear();
		levelBlockLookupCache.Clear();
		levelBlockProxyBalloonCache.Clear();
		levelBlockProxyFanCache.Clear();
		levelBlockProxyAttachmentCache.Clear();
		levelBlockProxyTeleportationPointCache.Clear();

		levelContext.isInitialized = true;
		levelContext.levelSpawnEffect = null;
	}

	private IEnumerator NukeLevelFromOrbit(LevelContext levelContext)
	{
		List<PalazzoComponentLevelBlock> blocks = levelContext.blocks;
		List<DamageComponent> damages = levelContext.damages;
		List<InteractiveCharacterComponent> characters = levelContext.characters;

		// The pig list is read again on each pass, and ReplaceWithLast receives the loop index and
		// count by ref, since entries are removed while the loop runs.
		for (int iPig = 0, nPigs = levelContext.pigs.Count; iPig < nPigs; iPig++)
		{
			yield return despawnPigDuration;

			List<PalazzoComponentPig> pigs = levelContext.pigs;
			PalazzoComponentPig pig = pigs[iPig];
			PalazzoComponentLevelBlock block = pig.levelBlock;

			palazzoTriggers.OnLevelBlockDespawn(block);

			// The pig's block leaves blocks, damages and characters before it is destroyed, so the
			// later block pass does not reach it.
			PalazzoAux.ReplaceWithLast(blocks, block);
			PalazzoAux.ReplaceWithLast(damages, block.optionalDamageComponent);
			PalazzoAux.ReplaceWithLast(characters, pig.character);
			PalazzoAux.ReplaceWithLast(pigs, ref iPig, ref nPigs);
			
			levelBlockFactory.Destroy(block);
		}

		for (int iBird = 0, nBirds = levelContext.birds.Count; iBird < nBirds; iBird++)
		{
			yield return despawnBirdDuration;

			List<PalazzoComponentBird> birds = levelContext.birds;
			PalazzoComponentBird bird = birds[iBird];
			PalazzoComponentLevelBlock block = bird.levelBlock;

			palazzoTriggers.OnLevelBlockDespawn(block);

			PalazzoAux.ReplaceWithLast(blocks, block);
			PalazzoAux.ReplaceWithLast(characters, bird.character);
			PalazzoAux.ReplaceWithLast(birds, ref iBird, ref nBirds);
			
			levelBlockFactory.Destroy(block);
		}

		// The remaining blocks go furthest first, the reverse of the spawn order.
		blocks.Sort(FurthestDistanceToOrigo);

		// Example: 60 blocks give 5, and 20 give 1, which is raised to 2.
		int blocksPerTick = Mathf.Max(2, blocks.Count / 12);
		for (int iBlock = 0, nBlocks = blocks.Count; iBlock < nBlocks; iBlock++)
		{
			PalazzoComponentLevelBlock block = blocks[iBlock];
			// A block that still carries a bird or pig component is destroyed with no wait and no
			// despawn trigger.
			if (block.optionalBirdComponent == null && block.optionalPigComponent == null)
			{
				if (iBlock % blocksPerTick == 0)
				{
					yield return despawnBlockDuration;
				}

				palazzoTriggers.OnLevelBlockDespawn(block);
			}
			levelBlockFactory.Destroy(block);
		}

		// Every block should have left the level by now; leftover children are only logged.
		if (levelContext.level.transform.childCount > 0)
		{
			PalazzoDebug.Error("[LevelFactory::Destroy] Resource management failure! Level contains lingering child gameobjects!");
		}

		// Unity removes the object at the end of the frame, not at this call.
		UnityEngine.Object.Destroy(levelContext.level.gameObject);

		levelContext.level = null;
		levelContext.levelSpawnEffect = null;

		// Scores, counters and lists are reset so the same LevelContext can take the next Create.
		levelContext.pigScore = 0;
		levelContext.blockScore = 0;

		levelContext.unusedBirdScore = 0;
		levelContext.birdCountLaunched = 0;

		levelContext.blocks.Clear();
		levelContext.damages.Clear();
		levelContext.fans.Clear();
		levelContext.balloons.Clear();
		levelContext.pigs.Clear();
		levelContext.birds.Clear();
		levelContext.characters.Clear();
		levelContext.teleportationPoints.Clear();

		levelContext.isInitialized = false;
	}
}
