/*
 * Turns game, menu and scoreboard events into Fabric sound events, animator triggers and pooled
 * visual effects, and keeps those effects running frame by frame. Game code calls the public On*
 * methods, which post events through EventManager.Instance and pop score popups or particle
 * effects from pools chosen by each prefab's prefabPoolToken, adding them to active lists. Tick
 * has to be called once per frame: it animates score popups and counts down particle lifetimes,
 * pushing finished ones back to their pools, posts queued delayed sounds, and fires pig reaction
 * triggers whose delays have run out. The pause callback is static, so it holds whichever one the
 * most recently built instance received.
 */
namespace BrivaTor.Palazzo {
	using Fabric;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using TMPro;
	using UnityEngine;

	public sealed class PalazzoTriggers {
		readonly ARTransforms arTransforms;
		readonly DamageSettings damageSettings;
		readonly InputHandler inputHandler;
		readonly LevelContext levelContext;
		/// <summary>
		/// Static so the static OnPauseAudio and OnUnpauseAudio can reach it without an instance;
		/// every constructor call replaces it.
		/// </summary>
		static Action<bool> onPauseGame;
		/// <summary>
		/// Indexed by each effect's prefabPoolToken, both when popping from a prefab and when
		/// pushing a finished instance back, so the token must be a valid index into this array.
		/// </summary>
		readonly ComponentPrefabPool<ScoreEffectComponent>[] scoreEffectPrefabPoolLookup ;
		readonly ComponentPrefabPool<ParticleEffectComponent>[] particleEffectPrefabPoolLookup ;
		/// <summary>
		/// Score popups and particle effects currently out of their pools; Tick walks these lists
		/// and removes finished entries. The 128 is only a starting capacity, and the lists grow
		/// past it.
		/// </summary>
		readonly List<ScoreEffectComponent> activeScoreEffects = new List<ScoreEffectComponent>( 128 );
		readonly List<ParticleEffectComponent> activeParticleEffects = new List<ParticleEffectComponent>( 128 );
		/// <summary>
		/// Each entry pairs an event name with the seconds of unscaled time left before Tick posts
		/// it.
		/// </summary>
		readonly List<KeyValuePair<string , float>> delayedSounds = new List<KeyValuePair<string , float>>( 8 );

		readonly string [] zoneUpEvents ;
		readonly string [] zoneDownEvents ;

		/// <summary>
		/// Hashed once so the pig reaction methods can store a plain int in
		/// animationToPlayAfterDelay and Tick can fire it with SetTrigger(int).
		/// </summary>
		readonly int tauntID = Animator.StringToHash( "Taunt" );
		readonly int happyID = Animator.StringToHash( "Happy" );
		readonly int madID = Animator.StringToHash( "Mad" );
		readonly int scaredID = Animator.StringToHash( "Scared" );
		readonly int showOffID = Animator.StringToHash( "ShowOff" );
		readonly int flinchID = Animator.StringToHash( "Flinch" );
		readonly int fallID = Animator.StringToHash( "Fall" );

		public PalazzoTriggers( ARTransforms arTransforms , DamageSettings damageSettings , InputHandler inputHandler , LevelContext levelContext , Action<bool> onPauseGame , ComponentPrefabPool<ScoreEffectComponent>[] scoreEffectPrefabPoolLookup , ComponentPrefabPool<ParticleEffectComponent>[] particleEffectPrefabPoolLookup ) {
			this.arTransforms = arTransforms;
			this.damageSettings = damageSettings;
			this.inputHandler = inputHandler;
			this.levelContext = levelContext;
			// Written to the static field, so the callback outlives this instance and replaces any
			// set by an earlier one.
			PalazzoTriggers.onPauseGame = onPauseGame;
			this.scoreEffectPrefabPoolLookup = scoreEffectPrefabPoolLookup;
			this.particleEffectPrefabPoolLookup = particleEffectPrefabPoolLookup;
		}

		/// <summary>
		/// Must run once per frame. Score and particle effects age with scaled time, so they freeze
		/// while Time.timeScale is 0, while delayed sounds use unscaled time and keep counting
		/// down.
		/// </summary>
		public void Tick() {
			float deltaTimeScaled = Time.deltaTime;
			float deltaTimeUnscaled = Time.unscaledDeltaTime;

			for ( int i = 0 , count = activeScoreEffects.Count ; i < count ; ++i ) {
				ScoreEffectComponent scoreEffect = activeScoreEffects[i];
				// Progress is a 0 to 1 fraction of the popup's lifetime: with stayAliveForSeconds
				// 2 and a 0.02 s frame, each frame adds 0.01, so the popup finishes after 100 such
				// frames.
				scoreEffect.elapsedTimeNormalized += deltaTimeScaled / scoreEffect.stayAliveForSeconds;
				// One curve value drives all three axes, so the popup always scales uniformly.
				scoreEffect.effectTransform.localScale = scoreEffect.scaleAnimation.Evaluate( scoreEffect.elapsedTimeNormalized ) * Vector3.one;
				scoreEffect.scoreText.alpha = scoreEffect.alphaAnimation.Evaluate( scoreEffect.elapsedTimeNormalized );
				// Rebuilt from zero each frame, so x stays 0 and only the forward and height
				// curves move the text relative to its parent.
				Vector3 position = Vector3.zero;
				position.z = scoreEffect.forwardAnimation.Evaluate( scoreEffect.elapsedTimeNormalized );
				position.y = scoreEffect.heightAnimation.Evaluate( scoreEffect.elapsedTimeNormalized );
                scoreEffect.scoreText.transform.localPosition = position;
				// Checked after the curves are applied, so the last frame still shows the curves
				// at or past 1 before the popup is retired.
				if ( scoreEffect.elapsedTimeNormalized >= 1f ) {
                    // The text offset is cleared before pooling so a reused popup doesn't start
                    // from where its last use ended.
                    scoreEffect.scoreText.transform.localPosition = Vector3.zero;
					ComponentPrefabPool<ScoreEffectComponent> pool = this.scoreEffectPrefabPoolLookup[scoreEffect.prefabPoolToken];
					pool.Push( scoreEffect );
					// The index and count are passed by reference so the call can change which
					// entry the loop visits next and where it stops after the removal.
					PalazzoAux.ReplaceWithLast( activeScoreEffects , ref i , ref count );
				}
			}

			for ( int i = 0 , count = activeParticleEffects.Count ; i < count ; ++i ) {
				ParticleEffectComponent effect = activeParticleEffects[i];
				// ttl starts from the prefab's value in SpawnEffect and falls by scaled frame
				// time; at 0 or below the effect returns to its pool.
				effect.ttl -= deltaTimeScaled;
				if ( effect.ttl <= 0f ) {
					ComponentPrefabPool<ParticleEffectComponent> pool = this.particleEffectPrefabPoolLookup[effect.prefabPoolToken];
					pool.Push( effect );
					PalazzoAux.ReplaceWithLast( activeParticleEffects , ref i , ref count );
				}
			}

			for ( int i = 0 , count = delayedSounds.Count ; i < count ; ++i ) {
				// The remaining time is computed before deciding, so a sound queued with delay 0
				// is posted on the very next Tick.
				float ttl = delayedSounds[i].Value - deltaTimeUnscaled;
				if ( ttl <= 0f ) {
					EventManager.Instance.PostEvent( delayedSounds[i].Key );
					PalazzoAux.ReplaceWithLast( delayedSounds , ref i , ref count );
				} else {
					// KeyValuePair is an immutable struct, so the shortened delay is stored by
					// writing a new pair back into the list.
					delayedSounds[i] = new KeyValuePair<string , float>( delayedSounds[i].Key , ttl );
				}
			}

			// Only pigs in levelContext.pigs get their delayed reactions fired; the pig reaction
			// methods just store the trigger and delay.
			List<PalazzoComponentPig> pigs = levelContext.pigs;
			for ( int i = 0 , count = pigs.Count ; i < count ; ++i ) {
				PalazzoComponentPig pig = pigs[i];
				// A null trigger means no reaction is pending. After firing it is set back to
				// null, so each stored reaction plays once.
				if ( pig.animationToPlayAfterDelay != null ) {
					pig.delayBeforeAnimation -= deltaTimeScaled;
					// With delayBeforeAnimation 0.5 and 0.02 s frames, the trigger fires on the
					// 25th Tick after it was set.
					if ( pig.delayBeforeAnimation <= 0f ) {
						pig.anim.SetTrigger( pig.animationToPlayAfterDelay.Value );
						pig.animationToPlayAfterDelay = null;
					}
				}
			}
		}

		/// <summary>
		/// With no parent the parameter is set with a null game object rather than on a specific
		/// object.
		/// </summary>
		void SetSoundParameter( string eventName , string parameterName , float value , Component parent = null ) {
			EventManager.Instance.SetParameter( eventName , parameterName , value , parent == null ? null : parent.gameObject );
		}

		void PlaySound( Component obj , string eventName ) {
			EventManager.Instance.PostEvent( eventName , obj.gameObject );
		}

		/// <summary>
		/// Not posted now; Tick posts it once the delay has run down, unless ResetEventQueue clears
		/// it first.
		/// </summary>
		void PlaySoundAfterDelay( string eventName , float delay ) {
			delayedSounds.Add( new KeyValuePair<string , float>( eventName , delay ) );
		}

		void StopSound( Component obj , string eventName ) {
			EventManager.Instance.PostEvent( eventName , EventAction.StopSound , null , obj.gameObject );
		}

		/// <summary>
		/// Drops every pending delayed sound without posting it.
		/// </summary>
		void ResetEventQueue() {
			delayedSounds.Clear();
		}

		/// <summary>
		/// Places the popup 1 unit from the block toward the head position and turns it to face
		/// that direction.
		/// </summary>
		ScoreEffectComponent SpawnScoreEffect( Vector3 levelLocalPosition , ScoreEffectComponent prefab ) {
			// Direction from the block to the player's head in level space, used both to offset
			// the popup and as its facing.
			Vector3 toCamera = ( inputHandler.GetHeadLevelPosition() - levelLocalPosition ).normalized;
			ComponentPrefabPool<ScoreEffectComponent> pool = this.scoreEffectPrefabPoolLookup[prefab.prefabPoolToken];
			ScoreEffectComponent effect = pool.Pop( arTransforms.ARLevelRoot , levelLocalPosition + 1f * toCamera , Quaternion.LookRotation( toCamera ) );
			// A popup goes back to its pool only once this value reaches 1, so without the reset a
			// reused popup would be retired again on the next Tick.
			effect.elapsedTimeNormalized = 0f;
			activeScoreEffects.Add( effect );
			return effect;
		}

		ParticleEffectComponent SpawnEffect( Vector3 levelLocalPosition , ParticleEffectComponent prefab ) {
			ComponentPrefabPool<ParticleEffectComponent> pool = this.particleEffectPrefabPoolLookup[prefab.prefabPoolToken];
			// Popped under the AR level root, so the position set next is in level space.
			ParticleEffectComponent effect = pool.Pop( arTransforms.ARLevelRoot );
			effect.transform.localPosition = levelLocalPosition;
			// Reset from the prefab because a pooled instance comes back with its ttl already
			// counted down to 0 or below.
			effect.ttl = prefab.ttl;
			activeParticleEffects.Add( effect );
			return effect;
		}

		/// <summary>
		/// Does nothing until some instance has been constructed with a callback; true means pause.
		/// </summary>
		public static void OnPauseAudio() {
			if ( onPauseGame == null )
				return;
			onPauseGame( true );
		}

		public static void OnUnpauseAudio() {
			if ( onPauseGame == null )
				return;
			onPauseGame( false );
		}

		/// <summary>
		/// Posts the music start, sets the MusicLevel1 event's menu parameter to 1 with no object
		/// given, then posts the water loop.
		/// </summary>
		public void OnGameStart() {
			EventManager.Instance.PostEvent( "MusicStart" );
			SetSoundParameter( "MusicLevel1" , "menu" , 1f );
			EventManager.Instance.PostEvent( "waterloop" );
		}

		public void OnIntroStart( IntroComponent intro ) {
			intro.timeLine.gameObject.SetActive( true );
			intro.timeLine.Play();
			// The balloon sound is attached to intro.balloon so that OnIntroStop can stop it on
			// the same object.
			EventManager.Instance.PostEvent( "pigBalloon" , EventAction.PlaySound , intro.balloon );
		}

		public void OnIntroStop( IntroComponent intro ) {
			intro.timeLine.Stop();
			// The timeline is stopped before the whole intro object is deactivated.
			intro.gameObject.SetActive( false );
			EventManager.Instance.PostEvent( "pigBalloonStop" , EventAction.StopSound , intro.balloon );
		}

		public void OnOutroStart( OutroComponent outro ) {
			outro.balloonAnimator.SetTrigger( "PlayOutro" );
			EventManager.Instance.PostEvent( "Outrostart" , EventAction.PlaySound , outro.gameObject );
			EventManager.Instance.PostEvent( "outro" );
		}

		public void OnOutroSkip( OutroComponent outro ) {
			outro.balloonAnimator.SetTrigger( "AfterOutro" );
			EventManager.Instance.PostEvent( "OutroStop" , EventAction.StopSound , outro.gameObject );
		}

		public void OnPlayOutroClip( Transform obj , string sound ) {
			PlaySound( obj , sound );
		}

		public void OnStopOutroClip( Transform obj , string sound ) {
			StopSound( obj , sound );
		}

		public void OnEnterPartyPeak( OutroComponent outro ) {
			outro.balloonAnimator.SetBool( "CrashComplete" , false );
			outro.balloonAnimator.SetTrigger( "BeforeOutro" );
		}

		public void OnButtonHover( PalazzoButton button , bool isHover ) {
			// Only the start of a hover makes a sound; leaving a button does nothing.
			if ( isHover ) {
				PlaySound( button , "hoover" );
			}
		}

		public void OnButtonClick( PalazzoButton button ) {
			PlaySound( button , "klickbutton" );
		}

		public void OnDisabledButtonClick( PalazzoButton button ) {
			PlaySound( button , "LevelLocked" );
		}

		public void OnWorldImpact( WorldImpactComponent worldImpactComponent , Vector3 levelPosition ) {
			ParticleEffectComponent effect = SpawnEffect( levelPosition , worldImpactComponent.prefabImpactFx );
			// The sound is posted on the spawned effect's object so it plays from the impact
			// position.
			PlaySound( effect , worldImpactComponent.soundImpact );
		}

		public void OnImpact( Vector3 levelPosition , BlockTypeData blockTypeData , float impactMagnitude ) {
			string eventName;
			float normalizedImpactMagnitude;
			// Picks a tier by strict comparisons, so a magnitude exactly at impactMediumMax counts
			// as medium and exactly at impactLightMax as light. Within the tier, InverseLerp maps
			// the magnitude to 0..1 and clamps: with light max 5, medium max 10 and heavy max 20,
			// a magnitude of 15 takes the heavy sound at 0.5, and 25 gives 1.
			if ( impactMagnitude > damageSettings.impactMediumMax ) {
				eventName = blockTypeData.soundImpactHeavy;
				normalizedImpactMagnitude = Mathf.InverseLerp( damageSettings.impactMediumMax , damageSettings.impactHeavyMax , impactMagnitude );
			} else if ( impactMagnitude > damageSettings.impactLightMax ) {
				eventName = blockTypeData.soundImpactMedium;
				normalizedImpactMagnitude = Mathf.InverseLerp( damageSettings.impactLightMax , damageSettings.impactMediumMax , impactMagnitude );
			} else {
				eventName = blockTypeData.soundImpactLight;
				// The light tier starts at 1, so any magnitude of 1 or less gives 0.
				normalizedImpactMagnitude = Mathf.InverseLerp( 1f , damageSettings.impactLightMax , impactMagnitude );
			}
			ParticleEffectComponent effect = SpawnEffect( levelPosition , blockTypeData.prefabImpactFx );
			// The parameter is set on the effect before the sound is posted on that same object.
			SetSoundParameter( eventName , "ImpactMagnitude" , normalizedImpactMagnitude , effect );
			PlaySound( effect , eventName );
			PlaySound( effect , blockTypeData.soundImpactHit );
		}

		public void OnBirdImpactPig( Vector3 levelPosition , BlockTypeData blockTypeData ) {
			ParticleEffectComponent effect = SpawnEffect( levelPosition , blockTypeData.prefabHitFx );
		}

		public void OnTeleport() {
			EventManager.Instance.PostEvent( "teleport" );
		}

		public void OnHoverTeleportationPoint( TeleportationComponent teleportationComponent ) {
			PlaySound( teleportationComponent , "hoover" );
		}

		public void OnFadeOutStart( CameraFadeComponent camera ) {}

		public void OnFadeInDone( CameraFadeComponent camera ) {}

		/// <summary>
		/// The effect takes the caller's scale and is turned so its forward axis points from the AR
		/// camera toward it; the rotation is set in world space while the position is level-local.
		/// </summary>
		public void OnScoreboardObjectDespawn( Vector3 levelPosition , Vector3 localScale , ParticleEffectComponent prefabDespawnFx , string soundDespawn ) {
			ParticleEffectComponent effect = SpawnEffect( levelPosition , prefabDespawnFx );
			effect.transform.localScale = localScale;
			effect.transform.rotation = Quaternion.LookRotation( effect.transform.position - arTransforms.arCamera.position );
			PlaySound( effect , soundDespawn );
		}

		public void OnLevelBlockDestroy( PalazzoComponentLevelBlock levelBlock ) {
			ParticleEffectComponent effect = SpawnEffect( levelBlock.transform.localPosition , levelBlock.blockTypeData.prefabDestroyFx );
			PlaySound( effect , levelBlock.blockTypeData.soundDestroy );
			PlaySound( effect , levelBlock.blockTypeData.soundDestroyExtra );
		}

		public void OnLevelBlockSpawn( PalazzoComponentLevelBlock levelBlock ) {
			ParticleEffectComponent effect = SpawnEffect( levelBlock.transform.localPosition , levelBlock.blockTypeData.prefabSpawnFx );
			PlaySound( effect , levelBlock.blockTypeData.soundSpawn );
		}

		public void OnLevelBlockDespawn( PalazzoComponentLevelBlock levelBlock ) {
			ParticleEffectComponent effect = SpawnEffect( levelBlock.transform.localPosition , levelBlock.blockTypeData.prefabDespawnFx );
			PlaySound( effect , levelBlock.blockTypeData.soundDespawn );
		}

		public void OnBlockScore( PalazzoComponentLevelBlock levelBlock , int score , int scoreMultiplier ) {
			ScoreEffectComponent effect = SpawnScoreEffect( levelBlock.transform.localPosition , levelBlock.blockTypeData.scoreFx );
			// Formatted with group separators in the invariant culture: score 1500 with multiplier
			// 2 shows "3,000" on any device.
			effect.scoreText.text = ( scoreMultiplier * score ).ToString( "N0" , CultureInfo.InvariantCulture );
		}

		public void OnBirdScore( PalazzoComponentBird bird , int score ) {
			ScoreEffectComponent effect = SpawnScoreEffect( bird.transform.localPosition , bird.levelBlock.blockTypeData.scoreFx );
			// Bird scores are shown without a multiplier.
			effect.scoreText.text = score.ToString( "N0" , CultureInfo.InvariantCulture );
		}

		public void OnPigScore( PalazzoComponentPig pig , int score , int scoreMultiplier ) {
			ScoreEffectComponent effect = SpawnScoreEffect( pig.transform.localPosition , pig.levelBlock.blockTypeData.scoreFx );
			effect.scoreText.text = ( scoreMultiplier * score ).ToString( "N0" , CultureInfo.InvariantCulture );
		}

		public void OnSlingshotTensionStart( PalazzoComponentSlingshot slingshot ) {
			PlaySound( slingshot , "slingshot/stretch/hard" );
			PlaySound( slingshot , "slingshot/grab" );
		}

		public void OnSlingshotTensionStartBird( PalazzoComponentSlingshot slingshot , PalazzoComponentBird bird ) {
			PlaySound( slingshot , bird.soundStretch );
			bird.anim.SetTrigger( "IdleTension" );
			bird.anim.SetBool( "Tension" , true );
		}

		public void OnSlingshotTensionTick( PalazzoComponentSlingshot slingshot , float stringTensionNormalized , float tensionDeltaPerSecond ) {
			// Loudness follows both how far and how fast the string moves: tension 0.5 changing at
			// 0.1 per second gives 0.5, at 0.3 per second it clamps to 1, and a held string gives
			// 0.
			float stretchSoundVolume = Mathf.Clamp01( 10f * stringTensionNormalized * Mathf.Abs( tensionDeltaPerSecond ) );
			// Pitch tracks tension directly, on the same object the stretch sound was started on
			// in OnSlingshotTensionStart.
			SetSoundParameter( "slingshot/stretch/hard" , "SlingshotStretchPitch" , stringTensionNormalized , slingshot );
			SetSoundParameter( "slingshot/stretch/hard" , "SlingshotStretchVolume" , stretchSoundVolume , slingshot );
		}

		public void OnSlingshotTensionStop( PalazzoComponentSlingshot slingshot ) {
			StopSound( slingshot , "slingshot/stretch/hard" );
		}

		public void OnSlingshotTensionStopBird( PalazzoComponentSlingshot slingshot , PalazzoComponentBird bird ) {
			StopSound( slingshot , bird.soundStretch );
			bird.anim.SetBool( "Tension" , false );
		}

		public void OnSlingshotLaunch( PalazzoComponentSlingshot slingshot ) {
			PlaySound( slingshot , "slingshot/fire" );
			slingshot.anim.SetTrigger( "Release" );
		}

		public void OnDamageComponentDestroy( PalazzoComponentLevelBlock levelBlock , DamageComponent damage ) {
			ParticleEffectComponent effect = SpawnEffect( levelBlock.transform.localPosition , levelBlock.blockTypeData.prefabDestroyFx );
			PlaySound( effect , levelBlock.blockTypeData.soundDestroy );
		}

		public void OnDamageComponentSwitchState( DamageComponent damage ) {
			ParticleEffectComponent effect = SpawnEffect( damage.transform.localPosition , damage.levelBlock.blockTypeData.prefabDamageFx );
			PlaySound( effect , damage.levelBlock.blockTypeData.soundDamage );
		}

		/// <summary>
		/// Every pig reaction overwrites any pending one, so only the latest reaction set before
		/// its delay ends will play.
		/// </summary>
		public void OnPigSurviveAtLevelEnd( PalazzoComponentPig pig , float delay ) {
			pig.delayBeforeAnimation = delay;
			pig.animationToPlayAfterDelay = tauntID;
		}

		public void OnPigHappyReaction( PalazzoComponentPig pig , float delay ) {
			pig.delayBeforeAnimation = delay;
			pig.animationToPlayAfterDelay = happyID;
		}

		public void OnPigMadReaction( PalazzoComponentPig pig , float delay ) {
			pig.delayBeforeAnimation = delay;
			pig.animationToPlayAfterDelay = madID;
		}

		public void OnPigScaredReaction( PalazzoComponentPig pig , float delay ) {
			pig.delayBeforeAnimation = delay;
			pig.animationToPlayAfterDelay = scaredID;
		}

		public void OnPigShowOffReaction( PalazzoComponentPig pig , float delay ) {
			pig.delayBeforeAnimation = delay;
			pig.animationToPlayAfterDelay = showOffID;
		}

		public void OnPigFlinchReaction( PalazzoComponentPig pig , float delay ) {
			pig.delayBeforeAnimation = delay;
			pig.animationToPlayAfterDelay = flinchID;
		}

		public void OnPigScreamReactionStart( PalazzoComponentPig pig ) {
			PlaySound( pig , "minionpig/idle/fall" );
		}

		public void OnPigScreamReactionStop( PalazzoComponentPig pig ) {
			StopSound( pig , "minionpig/idle/fall" );
		}

		public void OnBossPigScreamReactionStart( PalazzoComponentPig bossPig ) {}

		public void OnBossPigScreamReactionStop( PalazzoComponentPig bossPig ) {}

		public void OnPigFallStart( PalazzoComponentPig pig ) {
			// A zero delay makes the fall trigger fire on the next Tick, still passing through the
			// delayed-trigger path and replacing any pending reaction.
			pig.delayBeforeAnimation = 0f;
			pig.animationToPlayAfterDelay = fallID;
		}

		public void OnPigFallStop( PalazzoComponentPig pig ) {}

		public void OnPigSpawn( PalazzoComponentPig pig ) {
			ParticleEffectComponent effect = SpawnEffect( pig.levelBlock.transform.localPosition , pig.levelBlock.blockTypeData.prefabSpawnFx );
			PlaySound( effect , pig.levelBlock.blockTypeData.soundSpawn );
			pig.anim.SetTrigger( "Spawn" );
		}

		public void OnBirdJumpToSlingshot( PalazzoComponentBird bird ) {
			bird.trail.Play();
			bird.anim.SetTrigger( "JumpFly" );
			PlaySound( bird , bird.soundJumpToSlingshot );
		}

		public void OnBirdLandInSlingshot( PalazzoComponentBird bird ) {
			bird.anim.SetTrigger( "IdleSlingshot" );
		}

		public void OnBirdLandInTensionHand( PalazzoComponentBird bird ) {
			bird.anim.SetTrigger( "IdleInTensionHand" );
		}

		public void OnBirdGrabbed( PalazzoComponentBird bird ) {
			PlaySound( bird , "slingshot/grab" );
			bird.anim.SetTrigger( "IdleInTensionHand" );
		}

		public void OnBirdDropped( PalazzoComponentBird bird ) {
			PlaySound( bird , bird.soundJumpToSlingshot );
			PlaySound( bird , "woosh" );
		}

		public void OnBirdLaunch( PalazzoComponentBird bird ) {
			// Collider and physics are switched on only here, so the bird is moved by the
			// rigidbody from launch on.
			bird.col.enabled = true;
			bird.rb.isKinematic = false;
			ParticleEffectComponent effect = SpawnEffect( bird.transform.localPosition , bird.prefabLaunchFx );
			bird.trail.Play();
			PlaySound( bird , bird.soundLaunch );
			bird.anim.SetTrigger( "fly" );
		}

		public void OnBirdActivateAbility( PalazzoComponentBird bird ) {
			bird.anim.SetTrigger( "SpecialAbility" );
			ParticleEffectComponent effect = SpawnEffect( bird.transform.localPosition , bird.prefabSpecialAbilityFx );
			PlaySound( bird , bird.soundSpecialAbility );

		}

		public void OnBirdSpawn( PalazzoComponentBird bird ) {
			ParticleEffectComponent effect = SpawnEffect( bird.transform.localPosition , bird.levelBlock.blockTypeData.prefabSpawnFx );
			PlaySound( bird , bird.levelBlock.blockTypeData.soundSpawn );
			bird.anim.SetTrigger( "Spawn" );
		}

		public void OnBirdStartFuse( PalazzoComponentBird bird ) {
			PalazzoComponentLevelBlock levelBlock = bird.levelBlock;
			// The fuse object is activated before Play and stopped before being deactivated; its
			// sound is tied to the same object so StopSound in OnBirdStopFuse finds it.
			bird.optionalFuseEffect.gameObject.SetActive( true );
			bird.optionalFuseEffect.Play();
			PlaySound( bird.optionalFuseEffect , levelBlock.blockTypeData.soundFuse );
		}

		public void OnBirdStopFuse( PalazzoComponentBird bird ) {
			PalazzoComponentLevelBlock levelBlock = bird.levelBlock;
			bird.optionalFuseEffect.Stop();
			bird.optionalFuseEffect.gameObject.SetActive( false );
			StopSound( bird.optionalFuseEffect , levelBlock.blockTypeData.soundFuse );
		}

		public void OnBirdHitTeleportationPoint( PalazzoComponentBird bird ) {
			PlaySound( bird , bird.soundHitTeleportationPoint );

		}

		public void OnBirdBlink( PalazzoComponentBird bird ) {
		}

		public void OnScoreboardWin( Scoreboard scoreboard , LevelSettings levelSettings ) {
			EventManager.Instance.PostEvent( "Win" );
			// Level music is queued 4 seconds of unscaled time after the win sound;
			// OnScoreboardClose cancels it if the scoreboard closes first.
			PlaySoundAfterDelay( levelSettings.levelMusic , 4f );
		}

		public void OnScoreboardLose( LoseScreen loseScreen , PalazzoComponentLevel level ) {
			EventManager.Instance.PostEvent( "Lose" );
			PlaySoundAfterDelay( level.levelSettings.levelMusic , 4f );
		}

		public void OnScoreboardClose() {
			// Closing the scoreboard drops every queued delayed sound, including music queued by a
			// win or loss.
			ResetEventQueue();
		}

		public void OnScoreboardStar( Scoreboard scoreboard , PalazzoComponentStar star ) {
			star.starFX.SetActive( true );
			// sharedMaterial swaps the renderer's material reference for the lit star material
			// without making a per-renderer copy.
			star.meshRenderer.sharedMaterial = scoreboard.litStar;
			star.animator.SetTrigger( "StarBlink" );
			PlaySound( star , star.audioEventName );
		}

		public void OnScoreboardCounterStart( Scoreboard scoreboard ) {
			PlaySound( scoreboard , "scoreboardstart" );
		}

		public void OnScoreboardCounterPause( Scoreboard scoreboard ) {
			PlaySound( scoreboard , "scoreboardpause" );
		}

		public void OnScoreboardCounterStop( Scoreboard scoreboard ) {
			StopSound( scoreboard , "scoreboardstop" );
		}

		public void OnScaleScoreObject( ScoreboardBreakdownComponent comp ) {
			PlaySound( comp , "tutorialshow" );
			PlaySound( comp , "OnScaleScoreObject" );
			// Only components flagged with hasAnimation get the trigger.
			if ( comp.hasAnimation ) {
				comp.anim.SetTrigger( comp.animationTrigger );
			}
		}

		public void OnEnterLevelSelect() {
			EventManager.Instance.PostEvent( "enterlevelselect" );
		}

		public void OnSelectLevel( PalazzoComponentLevel level ) {
			EventManager.Instance.PostEvent( "hitlevelselect" );
		}

		public void OnStartLevel( PalazzoComponentLevel level ) {
			EventManager.Instance.PostEvent( level.levelSettings.levelMusic );
		}

		public void OnGameDataReset() {
		}

		public void OnSwitchWorld( WorldType world , Transform right , Transform left ) {
			// Each world case starts that world's ambience on the right and left objects and stops
			// the ambience of the others; WorldType.Start also posts the level select sound.
			switch ( world ) {
				case WorldType.Start: {

					EventManager.Instance.PostEvent( "waterloop" );
					EventManager.Instance.PostEvent( "amb/stonestop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/stonestop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/starstop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/starstop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/snowstop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/snowstop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "enterlevelselect" );
					break;
				}
				case WorldType.Beach: {
					EventManager.Instance.PostEvent( "waterloop" );
					EventManager.Instance.PostEvent( "waterloopR" , EventAction.PlaySound , right.gameObject );
					EventManager.Instance.PostEvent( "waterloopL" , EventAction.PlaySound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/stonestop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/stonestop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/starstop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/starstop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/snowstop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/snowstop" , EventAction.StopSound , left.gameObject );
					break;
				}
				case WorldType.Cliff: {

					EventManager.Instance.PostEvent( "amb/stonestartR" , EventAction.PlaySound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/stonestartL" , EventAction.PlaySound , left.gameObject );
					EventManager.Instance.PostEvent( "waterloopR" , EventAction.PlaySound , right.gameObject );
					EventManager.Instance.PostEvent( "waterloopL" , EventAction.PlaySound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/starstop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/starstop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/snowstop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/snowstop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "waterloopintrostop" , EventAction.StopSound );
					break;
				}
				case WorldType.Snow: {
					EventManager.Instance.PostEvent( "amb/snowstartR" , EventAction.PlaySound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/snowstartL" , EventAction.PlaySound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/stonestop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/stonestop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/starstop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/starstop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "waterloopstop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "waterloopstop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "waterloopintrostop" , EventAction.StopSound );
					break;
				}
				case WorldType.Peak: {
					EventManager.Instance.PostEvent( "amb/starstartR" , EventAction.PlaySound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/starstartL" , EventAction.PlaySound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/stonestop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/stonestop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "waterloopstop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "waterloopstop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "amb/snowstop" , EventAction.StopSound , right.gameObject );
					EventManager.Instance.PostEvent( "amb/snowstop" , EventAction.StopSound , left.gameObject );
					EventManager.Instance.PostEvent( "waterloopintrostop" , EventAction.StopSound );
					break;
				}
				default:
					// Unlisted worlds change no sound and only log.
					PalazzoDebug.Log( $"[PalazzoTriggers::OnSwitchWorld] unhandled world {world}" );
					break;
			}
		}

		public void OnUnlockWorld() {
			EventManager.Instance.PostEvent( "UnlockWorld" );
		}

		public void OnTutorialSpawn( TutorialComponent tutorial ) {
			PlaySound( tutorial , "tutorialshow" );
		}

		public void OnTutorialDespawn( TutorialComponent tutorial ) {
		}
	}
}
