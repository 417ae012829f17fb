/*
 * Drives a first-person player in a voxel world: movement, swimming and drowning, looking around,
 * breaking and placing voxels, attacking mobs and dragging inventory items. Awake hooks the
 * controller and the chunk filter into the environment with the CharacterController turned off,
 * and the coroutine started in OnEnable turns it back on once the current chunk is ready. Both
 * update loops do nothing until then. FixedUpdate runs Move, RotateView and Swim and re-aims the
 * shared hitInfo through GetMousePoisition. Update handles jumping, held-button mining through Hit
 * and drowning damage. Taps go through OnPress, which then attacks, interacts or calls PlaceItem,
 * all reading that same hitInfo.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;
using VoxelPlay;
using Random = UnityEngine.Random;


[RequireComponent(typeof(CharacterController))]
public class FPController : MonoBehaviour, IButtonPressing {
	#region Private variables

	VoxelPlayEnvironment env;

	/// <summary>
	/// Copied from the environment in Start; Hit and ButtonLongReleased report mining progress to
	/// it as a fraction through SetPreload.
	/// </summary>
	[System.NonSerialized] public PreloaderCircle preloader;

	public Player player;
	public CharacterController characterController;
	public Animator animator;
	public SkinnedMeshRenderer handsMesh;
	public SkinnedMeshRenderer avatarMesh;
	/// <summary>
	/// Invoked once per Update, but only while the player is alive and the CharacterController is
	/// enabled.
	/// </summary>
	public Action UpdateSubscription;
	/// <summary>
	/// Set and cleared by ButtonLongPressed and ButtonLongReleased; while it is true, Update
	/// repeats Hit every timeBetweenHits seconds.
	/// </summary>
	bool buttonLongPress;

	[Header("Camera")] [Range(0, 180)]
	public float cameraRestriction = 90f;

	public Camera camera;
	Transform cameraTransform;
	/// <summary>
	/// shouldRotate is false while the inventory is open or after opening a table, furnace or
	/// chest, and that stops movement, look and mining; isUsingCamera is true between UsingMouse
	/// down and up, and it blocks mining.
	/// </summary>
	bool shouldRotate, isUsingCamera;


	[Header("Audio")] [SerializeField]
	AudioSource audioSource;

	[SerializeField]
	AudioSource audioSourceFootsteps;

	AudioClip[] footstepSounds;


	[Header("Movement")] public float physicsMultiplier = 3f;
	public float swimPhysicsMultiplier = 3f;

	[SerializeField] float jumpForce = 5f;

	[SerializeField] float footstepInterval = 0.5f;
	/// <summary>
	/// A value of -1 means no walk is in progress; a positive value is the time at which the next
	/// footstep plays.
	/// </summary>
	float timerFootsteps = -1f;
	/// <summary>
	/// Upward push left over from a jump. Move adds it each physics step and lowers it by gravity,
	/// and it never goes below 0.
	/// </summary>
	float jumpAcceleration;
	bool isInWater;
	bool isUnderwater;

	Vector3 lastPosition;
	/// <summary>
	/// Set by Move and RotateView, cleared in FixedUpdate after the aim ray and step offset are
	/// refreshed.
	/// </summary>
	bool positionChanged;
	/// <summary>
	/// Buffer for OverlapSphereNonAlloc; only the number of hits is used, so five slots are enough.
	/// </summary>
	[NonSerialized] Collider[] colliderCheck;

	Vector3 moveDir;
	bool previouslyGrounded;
	bool canJump;
	VoxelDefinition currentVoxelStanding;
	CollisionFlags collisionFlags;


	/// <summary>
	/// Chooses between swapping and throwing away when a drag ends in SwitchItems.
	/// </summary>
	[Header("Inventory")] bool pointerOutsideInventory;
	/// <summary>
	/// The value -1 means no drag is active or no slot is under the pointer.
	/// </summary>
	int draggedIndex = -1, pointerOverIndex = -1;
	bool draggedChest, pointerOverChest;


	[Header("Hit")] [Range(0f, 2f)]
	public float timeBetweenHits = 0.5f;

	/// <summary>
	/// Time of the last hit; Hit scales damage by the time elapsed since then, and DamageNPC uses
	/// it as its cooldown.
	/// </summary>
	float hitTimer = -1f;

	VoxelHitInfo hitInfo;

	/// <summary>
	/// Misc.vector3min is the sentinel for "nothing highlighted"; Hit refuses to act while the
	/// sentinel is set.
	/// </summary>
	Vector3 lastVoxelHighlightPos = Misc.vector3min;
	Vector3 lastTouch = Misc.vector3min;


	float timeToUnload = 20f;

	public bool limitArea;
	public Vector3 areaLimit;
	public VoxelDefinition air;
	public Action<string> SetItemName;
	public UnderWaterShow underWaterShow;

	/// <summary>
	/// Chunk-creation hook that confines the world to a box centred on the origin, since it
	/// compares absolute coordinates. Take areaLimit.x = 64: a chunk centred at x = 70 lies in the
	/// 8-unit margin and is filled with air, while one at x = 80 is destroyed. isAboveSurface is
	/// always reported true.
	/// </summary>
	void LimitChunkToArea(Vector3 chunkCenter, out bool overrideDefaultContents, Voxel[] voxels, out bool isAboveSurface) {
		if (!limitArea) {
			overrideDefaultContents = false;
			isAboveSurface = true;
			return;
		}

		var mx = Mathf.Abs(chunkCenter.x);
		var my = Mathf.Abs(chunkCenter.y);
		var mz = Mathf.Abs(chunkCenter.z);
		if (mx > areaLimit.x || my > areaLimit.y || mz > areaLimit.z) {
			overrideDefaultContents = true;
			if (my <= areaLimit.y + 8 && mx <= areaLimit.x + 8 && mz <= areaLimit.z + 8) {
				for (int i = 0; i < voxels.Length; i++) {
					voxels[i].Set(air);
				}
			}
			else {
				VoxelPlayEnvironment.instance.ChunkDestroy(chunkCenter);
			}
		}
		else {
			overrideDefaultContents = false;
		}

		isAboveSurface = true;
	}

	#endregion


	#region Unity

    /// <summary>
    /// Runs before OnEnable, so env is already set when OnEnable reads it. It also sets hitTimer so
    /// the first hit is timed from start-up.
    /// </summary>
    void Awake() {
	    InteractablesManager.Init();
	    MobStarter.Init();
	    Application.targetFrameRate = 30;
	    env = VoxelPlayEnvironment.instance;
	    // Caps the width and keeps the aspect ratio: with maxScreenWidth 1280, a 2560x1440 screen
	    // gives a ratio of 0.5625 and becomes 1280x720.
	    if (Screen.width > env.maxScreenWidth) {
		    var ratio = (float)Screen.height / Screen.width;
			Screen.SetResolution(env.maxScreenWidth, (int)(env.maxScreenWidth * ratio), Screen.fullScreen);
	    }
	    colliderCheck = new Collider[5];
	    shouldRotate = true;
	    // Stays off until WaitForCurrentChunkCoroutine turns it on; until then both Update and
	    // FixedUpdate return at once.
	    characterController.enabled = false;
	    env.buttonPressing = this;
	    env.player = this;
	    env.OnChunkBeforeCreate += LimitChunkToArea;

		hitTimer = Time.time;

		player.ToolInHandChanged += ChangeAnimation;
		player.Init();
    }

    void ChangeAnimation(ToolType newTool) {
	    // A torch in hand uses the sword's animation value.
	    animator.SetInteger("AnimEnum", newTool == ToolType.Torch ? (int)ToolType.Sword : (int)newTool);
	    animator.SetTrigger("ChangeHand");
    }

	void OnEnable() {
		if (!camera) {
			camera = GetComponentInChildren<Camera>();
		}
		cameraTransform = camera.transform;

		if (!characterController) {
			characterController = GetComponentInChildren<CharacterController>();
		}

		if (!animator) {
			animator = GetComponent<Animator>();
		}

		env.playerInventory = player;
		env.characterController = characterController;
		env.audioSource = GetComponent<AudioSource>();
		// Started by name, so it can only be stopped by that same string.
		StartCoroutine("WaitForCurrentChunkCoroutine");

		if (characterController.isGrounded) {
			currentVoxelStanding = env.GetVoxel(characterController.transform.position + Vector3.down, false, true).type;
			footstepSounds = currentVoxelStanding.footfalls;
		}

		previouslyGrounded = characterController.isGrounded;
	}

    void Start() {
	    preloader = env.preloader;
    }

	/// <summary>
	/// Polls up to 20 times, 0.2 s apart, for a rendered current chunk, so it waits at most about 4
	/// s. Without a save file it then sets the player 0.9 above the terrain height. Only after that
	/// does it enable movement, record a spawn point if none exists and start the mob AI.
	/// </summary>
	IEnumerator WaitForCurrentChunkCoroutine() {
		WaitForSeconds w = new WaitForSeconds(0.2f);
		for (int k = 0; k < 20; k++) {
			if (env.gameLoaded && env.saveFileIsLoaded) {
				VoxelChunk currentChunk = env.GetCurrentChunk();
				if (currentChunk != null && currentChunk.isRendered) break;
			}

			yield return w;
		}

		timeToUnload = Time.time + 5;
		if (!env.hasSavefile) {
			yield return w;
			Vector3 pos = characterController.transform.position;
			pos.y = env.GetHeight(pos) + 0.9f;
			characterController.transform.position = pos;
		}

		characterController.enabled = true;
		if (player.spawnPoint == Vector3.zero) {
			player.spawnPoint = transform.position;
		}

		env.worldLoaded = true;
		MobStarter.StartAI();
	}

	/// <summary>
	/// Drowning: timeInWater goes from -1, set by FixedUpdate whenever the head is dry, to 0 on the
	/// first submerged frame, then counts up. Past timeTillStartDrown, timeTillNextDrownDamage goes
	/// from -1 to 0 and deals drowningDamagePerSecond after each full second. Swim forces
	/// timeInWater to 20 while the head is inside a solid voxel.
	/// </summary>
	void Update() {
		if (player.GetHealth() <= 0 || !characterController.enabled) return;
		UpdateSubscription?.Invoke();
		if (CrossPlatformInputManager.GetButtonDown("UsingMouse")) isUsingCamera = true;
		if (CrossPlatformInputManager.GetButtonUp("UsingMouse")) isUsingCamera = false;

		if (CrossPlatformInputManager.GetButtonDown("Jump")) {
			Jump();
		}

		if (!isUsingCamera && shouldRotate && buttonLongPress && Time.time >= hitTimer + timeBetweenHits) {
			Hit();
		}
		if (headInWater) {
			if (player.timeInWater < 0) {
				player.timeInWater = 0;
			}
			else {
				player.timeInWater += Time.deltaTime;
			}

			if (player.timeInWater >= player.timeTillStartDrown) {
				if (player.timeTillNextDrownDamage >= 0) {
					player.timeTillNextDrownDamage += Time.deltaTime;
					if (player.timeTillNextDrownDamage >= 1) {
						player.Damage(player.drowningDamagePerSecond, Element.Water);
						player.timeTillNextDrownDamage = 0;
						return;
					}
				}
				else {
					player.timeTillNextDrownDamage = 0;
				}
			}
		}
    }

	void FixedUpdate() {
		if (player.GetHealth() <= 0 || !characterController.enabled) return;
		if (player.restoreHealth) {
			player.RestoreHealth();
		}
		if (shouldRotate) {
			// The vertical axis is always 0 here, so underwater climbing comes only from the
			// camera's forward direction.
			Move(CrossPlatformInputManager.GetAxis("Horizontal"), 0, CrossPlatformInputManager.GetAxis("Vertical"));
			RotateView(CrossPlatformInputManager.GetAxis("Mouse X"),
				CrossPlatformInputManager.GetAxis("Mouse Y")); // Or using Input.GetAxis ("Mouse X") is also OK
		}

		// While standing still the water state is polled at most every 0.5 s instead of every
		// physics step; leaving water, standing or moving, resets both drowning timers to -1.
		if (!positionChanged && Time.time >= timeSinceSwimUpdate) {
			Swim();
		}
		if (headInWater) {
			if (player.timeInWater < 0) {
				player.timeInWater = 0;
			}
		}
		else {
			player.timeInWater = -1f;
			player.timeTillNextDrownDamage = -1;
		}

		// Re-aims only after movement or turning. The sphere (radius 0.39) is probed half a step
		// ahead and 0.45 below on layers 0 and 1; any overlap there raises stepOffset to 1.1, so
		// the controller can climb a one-block ledge.
		if (positionChanged || lastPosition != characterController.transform.position) {
			GetMousePoisition();
			lastPosition = characterController.transform.position;
			var move = new Vector3(moveDir.x, -0.9f, moveDir.z) * 0.5f;
			if (Physics.OverlapSphereNonAlloc(characterController.transform.position + move, 0.39f, colliderCheck, 3) != 0) {
				characterController.stepOffset = 1.1f;
			}
			else {
				characterController.stepOffset = 0.15f;
			}

			positionChanged = false;
		}
	}

	#endregion


	#region Movement

	void Move(Vector3 movement) {
		Move(movement.x, movement.y, movement.z);
	}


	float speed;
	bool headInWater;
	/// <summary>
	/// Inputs of 0.1 or less in magnitude count as 0. The speed sent to the animator is |x|+|z|, so
	/// x 0.5 and z 0.8 give 1.3. moveDir is rebuilt on every call as this step's displacement, so
	/// falling speed does not build up. Only the jump term carries over from one step to the next.
	/// </summary>
	void Move(float x, float y, float z) {
		if (Mathf.Abs(x) <= 0.1f) x = 0;
		if (Mathf.Abs(y) <= 0.1f) y = 0;
		if (Mathf.Abs(z) <= 0.1f) z = 0;

		positionChanged = x != 0 || z != 0 || !characterController.isGrounded;

		speed = Mathf.Abs(x) + Mathf.Abs(z);
		animator.SetFloat("speed", speed);

		if (positionChanged) {
			Swim();
		}
		
		if (isUnderwater) {
			moveDir = characterController.transform.right * x + cameraTransform.up * y + cameraTransform.forward * z;
			// For small input this adds gravity.y times swimPhysicsMultiplier, which is -29.43
			// with default gravity and multiplier 3, before the time and swimSpeed scaling.
			if (moveDir.sqrMagnitude < 0.5f) {
				// Bousyancy
				moveDir.y += Physics.gravity.y * swimPhysicsMultiplier;
			}

			moveDir *= Time.fixedDeltaTime;
			moveDir *= player.swimSpeed;
		}
		else {
			moveDir = (characterController.transform.right * x + characterController.transform.up * y +
			           characterController.transform.forward * z) * Time.fixedDeltaTime;
			moveDir *= isInWater ? player.swimSpeed : player.moveSpeed;
			moveDir.y += Physics.gravity.y * physicsMultiplier * Time.fixedDeltaTime;
			// With jumpForce 5, multiplier 3 and fixedDeltaTime 0.02, the push drops by 0.5886
			// each step (5, 4.41, 3.82 and so on) and is clamped to 0 on the ninth step.
			if (jumpAcceleration > 0) {
				moveDir.y += jumpAcceleration * physicsMultiplier * Time.fixedDeltaTime;
				jumpAcceleration += Physics.gravity.y * physicsMultiplier * Time.fixedDeltaTime;
			}
			if (jumpAcceleration < 0) {
				jumpAcceleration = 0;
			}
		}


		CheckCurrentVoxel();
		if (!isUnderwater) {
			ProgressFootsteps();
			DoLandingSound();
		}

		// Captured before this step's Move, so the DoLandingSound call in the next step sees
		// whether the controller was grounded one step earlier.
		previouslyGrounded = characterController.isGrounded;

		collisionFlags = characterController.Move(moveDir);
		
		
		if (!isUnderwater) {
			if (!characterController.isGrounded) {
				if (moveDir.y < 0) {
					player.fallValue += -moveDir.y;
				}
			}
			else {
				// The cast applies to the difference only: fallValue 5.7 with a threshold of 3
				// gives (int)2.7 = 2 blocks, times fallDamagePerBlock.
				if (player.fallValue >= player.startingFallDamageValue) {
					player.Damage((int) (player.fallValue - player.startingFallDamageValue) * player.fallDamagePerBlock,
						Element.Normal);
				}

				player.fallValue = 0;
			}
		}
		else {
			player.fallValue = 0;
		}


		// Hitting a ceiling cancels the rest of the jump.
		if ((collisionFlags & CollisionFlags.Above) != 0) {
			jumpAcceleration = 0;
		}
	}

	/// <summary>
	/// Only arms jumpAcceleration; Move applies it. canJump is refreshed by Swim.
	/// </summary>
	public void Jump() {
		if (characterController.isGrounded && canJump) {
			jumpAcceleration = jumpForce;
		}
	}

	#endregion


	#region Swim

	/// <summary>
	/// Holds the time of the next allowed poll, not the time elapsed.
	/// </summary>
	float timeSinceSwimUpdate = 0f;
	/// <summary>
	/// The head counts as underwater inside a solid, non-custom voxel without water, or below the
	/// water surface. Level/15 is that surface's height in the block: camera y 10.4 with level 9
	/// gives a surface at 10.6, so the head is under. The local currentVoxelStanding hides the
	/// field and probes 1.5 below only when the field is null.
	/// </summary>
	void Swim() {
		var headVoxel = env.GetVoxel(cameraTransform.position, false, true);
		if (!headVoxel.isEmpty && headVoxel.type.renderType != RenderType.Custom && !headVoxel.hasWater) {
			headInWater = true;
			player.timeInWater = 20f; 
		}
		else {
			headInWater = headVoxel.hasWater &&
			              cameraTransform.position.y < Mathf.Floor(cameraTransform.position.y) + headVoxel.GetWaterLevel() / 15f;
		}

		// voxel standed
		VoxelDefinition currentVoxelStanding;
		if (!this.currentVoxelStanding) {
			currentVoxelStanding = env.GetVoxel(characterController.transform.position - characterController.transform.up * 1.5f, false, true).type;
		}
		else {
			currentVoxelStanding = this.currentVoxelStanding;
		}

		// player voxel
		Voxel voxelCenter = env.GetVoxel(characterController.transform.position - characterController.transform.up * 0.5f, false, true);
		isInWater = voxelCenter.hasWater;
		isUnderwater = isInWater && (headVoxel.GetWaterLevel() >= 13 || currentVoxelStanding.renderType == RenderType.Water);
		// Out of water you can always jump; in water you can only jump while the head voxel itself
		// holds no water.
		canJump = !isInWater || (isInWater && !headVoxel.hasWater);
		if (isInWater) {
			footstepSounds = player.waterFootstepSounds;
			player.fallValue = 0;
		}

		if (underWaterShow) {
			if (headVoxel.GetWaterLevel() >= 3 || isUnderwater) {
				underWaterShow.SetWaterLevel(headVoxel.GetWaterLevel(), voxelCenter.GetWaterLevel(), headVoxel.type.diveColor);
			}
			else {
				underWaterShow.SetWaterLevel();
			}
		}

		timeSinceSwimUpdate = Time.time + 0.5f;
	}

	#endregion


	#region Plane setup

	void RotateView(Vector2 rotation) {
		RotateView(rotation.x, rotation.y);
	}

	/// <summary>
	/// Yaw turns the body and pitch turns only the camera. eulerAngles.x runs from 0 to 360, and
	/// looking up reads as 360 minus the angle. A nonzero y means the pitch passed the vertical.
	/// Either case snaps the camera to the limit on the side it was moving toward. In FixedUpdate,
	/// Time.deltaTime returns the fixed step.
	/// </summary>
	void RotateView(float rotX, float rotY) {
		if (Mathf.Abs(rotX) > 0.001f || Mathf.Abs(rotY) > 0.001f) {
			positionChanged = true;
		}

		if (Mathf.Abs(rotX) > 0.001f) {
			transform.Rotate(Vector3.up, rotX * player.rotationSpeed * Time.deltaTime);
		}

		if (Mathf.Abs(rotY) < 0.001f) {
			return;
		}

		var rot = cameraTransform.localRotation * Quaternion.Euler(-rotY * player.rotationSpeed * Time.deltaTime, 0f, 0f);
		float xRot = rot.eulerAngles.x;

		if (Mathf.Abs(rot.eulerAngles.y) > 0.01f || (xRot > cameraRestriction && xRot < 360 - cameraRestriction)) {
			rot = Quaternion.Euler(rotY > 0 ? 360 - cameraRestriction : cameraRestriction, 0f, 0f);
		}

		cameraTransform.localRotation = rot;
	}

	/// <summary>
	/// The first footstep comes after half an interval, then one follows each full interval: with
	/// 0.5 s steps, at 0.25 s, 0.75 s and so on. Stopping resets the timer to -1.
	/// </summary>
	void ProgressFootsteps() {
		if (positionChanged && characterController.isGrounded &&
		    (Mathf.Abs(moveDir.x) > 0.001f || Mathf.Abs(moveDir.z) > 0.001f)) {
			if (timerFootsteps <= 0) {
				timerFootsteps = Time.time + footstepInterval * 0.5f;
			}
			else if (Time.time >= timerFootsteps) {
				PlayFootStepAudio();
				timerFootsteps = Time.time + footstepInterval;
			}
		}
		else {
			audioSourceFootsteps.Stop();
			timerFootsteps = -1;
		}
	}

	/// <summary>
	/// Index 0 holds the last clip played and is skipped, then swapped with the new pick, so no
	/// clip plays twice in a row unless the array has only one. The swap reorders the shared array
	/// that footstepSounds refers to.
	/// </summary>
	void PlayFootStepAudio() {
		if (!audioSource || footstepSounds == null || footstepSounds.Length == 0 || !characterController.isGrounded ||
		    (Mathf.Abs(moveDir.x) <= 0.001f && Mathf.Abs(moveDir.z) <= 0.001f)) {
			audioSourceFootsteps.Stop();
			return;
		}

		// pick & play a random footstep sound from the array,
		// excluding sound at index 0
		int n = footstepSounds.Length == 1 ? 0 : Random.Range(1, footstepSounds.Length);
		audioSourceFootsteps.clip = footstepSounds[n];
		audioSourceFootsteps.Play();
		// move picked sound to index 0 so it's not picked next time
		footstepSounds[n] = footstepSounds[0];
		footstepSounds[0] = audioSourceFootsteps.clip;
	}

	/// <summary>
	/// Fires on the step the controller becomes grounded. A null standing voxel, which
	/// CheckCurrentVoxel sets while airborne, is probed again here.
	/// </summary>
	void DoLandingSound() {
		if (!previouslyGrounded && characterController.isGrounded) {
			if (!currentVoxelStanding) {
				currentVoxelStanding = env.GetVoxel(characterController.transform.position + Vector3.down, false, true).type;
				if (!isInWater) {
					footstepSounds = currentVoxelStanding.footfalls;
				}
			}

			if (isInWater) {
				PlayAudio(player.waterFootstepSounds[0]);
			}
			else if (currentVoxelStanding) {
				PlayAudio(currentVoxelStanding.landingSound);
			}
		}
	}

	public void Respawn() {
		transform.position = player.spawnPoint;
		player.Respawn();
		// Resets Time.timeScale to normal speed.
		Time.timeScale = 1;
	}

	#endregion

	#region Inventory

	public void InventoryOpen(bool isOpen) {
		// With the inventory open, movement, look and held mining stop.
		shouldRotate = !isOpen;
	}

	#endregion


	/// <summary>
	/// Only runs on steps that moved. It clears the voxel while airborne so that landing probes it
	/// again, and while in water it keeps the water footsteps.
	/// </summary>
	void CheckCurrentVoxel() {
		if (!positionChanged) return;
		if (!characterController.isGrounded) {
			currentVoxelStanding = null;
			return;
		}

		var voxel = env.GetVoxel(characterController.transform.position + Vector3.down, false, true).type;
		if (currentVoxelStanding != voxel) {
			currentVoxelStanding = voxel;
			if (!isInWater) {
				footstepSounds = currentVoxelStanding.footfalls;
			}
		}
	}

	void PlayAudio(AudioClip clip) {
		if (audioSource && clip) audioSource.PlayOneShot(clip);
	}

	/// <summary>
	/// Damage is per second times the time since the last hit. ButtonLongPressed moves hitTimer
	/// back by half the interval: a press at t=10 with a 0.5 s interval hits at 10.25 for 0.5 s
	/// worth of damage. Partial progress is 1 - pending/resistance, so 6 left of 10 shows 0.4.
	/// </summary>
	void Hit() {
		if (hitInfo.chunk != null && lastVoxelHighlightPos != Misc.vector3min) {
			VoxelDefinition vd = hitInfo.voxel.type;
			bool isTool;
			float damage = player.GetDamage(vd.requiredMaterial, vd.requiredTool, out isTool);
			// Only collectable voxels count as a proper tool hit, which grants experience and the
			// tool's progress fraction.
			isTool &= vd.canBeCollected;

			Vector3 voxelPosition = hitInfo.voxelCenter;
			float pendingDamage = env.DamageVoxelFast(ref hitInfo, damage * (Time.time - hitTimer), false, false, isTool, false
			);
			if (pendingDamage <= 0) {
				PlayAudio(hitInfo.voxel.type.destructionSound);

				if (isTool) {
					player.AddExperience(ActionExperience.Destroy, 1);
				}

				if (player.holdingTool != ToolType.Hand) {
					player.UseToolInHand(1);
				}

				if (preloader) {
					preloader.SetPreload(isTool ? 1 : 0, 1);
				}

				InteractablesManager.DestroyVoxel(vd.type, voxelPosition);
				// A broken torch no longer keeps blocks out of its cell.
				InteractablesManager.RemoveDynamicItem(voxelPosition);
				if (vd.modelPieces.Length != 0) {
					InteractablesManager.DestroyVoxel(voxelPosition); 	
				} else if (vd.renderType == RenderType.Custom || vd.renderType == RenderType.CustomRotate) {
					InteractablesManager.DestroyVoxel(voxelPosition);
				}
				// Aims anew once the other piece of a model is gone too.
				GetMousePoisition();
			}
			else {
				animator.SetTrigger("Hit");

				if (preloader)
					preloader.SetPreload(isTool ? (1f - pendingDamage / vd.resistancePoints) : 0, isTool ? (damage / vd.resistancePoints) : 1);
			}

			hitTimer = Time.time;
		}
	}

	public void PlayAttackAudio() {
		if (hitInfo.voxel.type != null) {
			PlayAudio(hitInfo.voxel.type.impactSound);
		}
	}

	/// <summary>
	/// Mob attack takes priority; otherwise the aimed voxel decides between interacting, setting a
	/// spawn point or placing.
	/// </summary>
	void OnPress() {
		if (DamageNPC()) return;
		if (hitInfo.chunk == null) return;
		switch (hitInfo.voxel.type.type) {
			case VoxelType.CraftingTable:
			case VoxelType.Furnace:
			case VoxelType.Chest:
				InteractablesManager.Interact(hitInfo.voxel.type.type, hitInfo.voxelCenter, hitInfo.voxel.type.typeVariable);
				// Opening these stops movement and look until InventoryOpen(false) sets
				// shouldRotate back.
				shouldRotate = false;
				break;
			case VoxelType.Door:
				InteractablesManager.Interact(hitInfo.voxel.type.type, hitInfo.voxelCenter, hitInfo.voxel.type.typeVariable);
				break;
			case VoxelType.Bed:
				player.NewSpawnPoint(hitInfo.point);
				break;
			default:
				PlaceItem();
				break;
		}
	}

	/// <summary>
	/// Aims from the screen centre, not the touch point, and shares hitTimer with mining as its
	/// cooldown.
	/// </summary>
	bool DamageNPC() {
		var damaged = false;
		RaycastHit hit;
		// cast ray from the center of the screen
		// Damage if enemy found
		if (Time.time >= hitTimer + player.damageSpeed && Physics.Raycast(camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out hit, player.reachRadius,
			    LayerMask.GetMask("Mob") | LayerMask.GetMask("Monster"))) {
			Debug.Log(hit.collider.name);
			if (hit.collider.GetComponent<IDamageable>() is IDamageable monster) {
				monster.Damage(player.GetDamage(), Element.Normal, transform);
				hitTimer = Time.time;
				animator.SetTrigger("Hit");
				damaged = true;
			}
		}

		return damaged;
	}

	/// <summary>
	/// Places the selected quick-access item in the cell next to the aimed face. Torches skip the
	/// check that keeps non-torch items at least 0.5 squared distance from the body, camera and a
	/// point 0.9 below. A multi-part model also needs its second cell to be free, flora or water.
	/// </summary>
	void PlaceItem() {
		if (player.quickAccessSelectedIndex != -1 && player.inventory[player.quickAccessSelectedIndex].item != null &&
		    player.inventory[player.quickAccessSelectedIndex].item.category != ITEM_CATEGORY.NonPlaceableItem &&
		    player.inventory[player.quickAccessSelectedIndex].item.category != ITEM_CATEGORY.Tool) {
			Vector3 pos = Misc.RedoVoxelPosition(hitInfo.voxelCenter + hitInfo.normal);
			bool canPlace = player.inventory[player.quickAccessSelectedIndex].item.category == ITEM_CATEGORY.Torch;
			canPlace = canPlace || Vector3.SqrMagnitude(pos - characterController.transform.position) >= 0.5f && Vector3.SqrMagnitude(pos - Camera.main.transform.position) >= 0.5f &&
			       Vector3.SqrMagnitude(pos - (characterController.transform.position - new Vector3(0,0.9f,0))) >= 0.5f;
			canPlace = canPlace && InteractablesManager.CheckDynamicItem(pos);
			Vector3 pos2 = pos;
			
			if (canPlace &&
			    player.inventory[player.quickAccessSelectedIndex].item.category == ITEM_CATEGORY.Voxel) {
				if (player.inventory[player.quickAccessSelectedIndex].item.voxelType.modelPieces.Length != 0) {
					var y = cameraTransform.rotation.eulerAngles.y;
					// The camera yaw is snapped to 0, 90, 180 or 270, in the same sectors as the
					// orientation below, so a multi-part model's extra cell can be checked for free
					// space before placing.
					if (y <= 45 || y >= 315) {
						// Sector mapping: 100° gives (int)55/90 + 1 = 1, then 90°; 200° gives
						// 180°; 300° gives 270°.
						y = 0;
					} else y = (int) (y - 45) / 90 + 1;

					y *= 90;
					pos2 = Misc.RotatePointAroundPivot(pos + player.inventory[player.quickAccessSelectedIndex].item.voxelType.modelDirection, pos, y);
					pos2 = Misc.RedoVoxelPosition(pos2);
					canPlace = canPlace && InteractablesManager.CheckDynamicItem(pos2);
					if (canPlace) {
						var v = env.GetVoxel(pos2, false, false);
						canPlace = canPlace && (v.isEmpty || v.type.renderType == RenderType.CutoutCross || v.hasWater);
					}
				}
			}

			if (canPlace) {
				var emptyVoxel = env.GetVoxel(pos, false).isEmpty;
				// Aiming at flora replaces that cell instead of the neighbour.
				if (hitInfo.voxel.type.renderType == RenderType.CutoutCross) {
					// Destroy Flora if exists
					env.VoxelDestroy(hitInfo.chunk, hitInfo.voxelIndex);
					emptyVoxel = true;
					pos = hitInfo.voxelCenter;
				}

				bool promoted = false;
				// Placing a voxel on top of one of the same type swaps that voxel for its promoted
				// type instead of stacking.
				if (hitInfo.normal == Vector3.up && hitInfo.voxel.type.promotesTo != null &&
				    hitInfo.voxel.type == player.inventory[player.quickAccessSelectedIndex].item.voxelType) {
					// promote Dirt to Grass
					env.VoxelDestroy(hitInfo.chunk, hitInfo.voxelIndex);
					pos = hitInfo.voxelCenter;
					promoted = true;
				}

				switch (player.inventory[player.quickAccessSelectedIndex].item.category) {
					case ITEM_CATEGORY.Voxel:
						var orientation = 3;
						if (player.inventory[player.quickAccessSelectedIndex].item.voxelType.placeFacingPlayer) {
							var y = cameraTransform.rotation.eulerAngles.y;
							if (y <= 45f || y >= 315) {
								orientation = 3;
							}
							else {
								// Same sectors as above, shifted: 100° gives 0, 200° gives 1, 300°
								// gives 2, and facing near 0° gives 3.
								orientation = (int) (y - 45) / 90;
							}
						}

						env.VoxelPlace(pos, promoted ? player.inventory[player.quickAccessSelectedIndex].item.voxelType.promotesTo : player.inventory[player
							.quickAccessSelectedIndex].item.voxelType, false, orientation, hitInfo.normal == Vector3.up
						);
						var model = player.inventory[player.quickAccessSelectedIndex].item.voxelType;
						if (model.modelPieces.Length != 0) {
							// The second piece goes beside the first as checked above, moved with it when
							// it replaced flora; both are registered so that breaking either removes both,
							// and a door so that a tap opens both.
							pos2 += pos - Misc.RedoVoxelPosition(hitInfo.voxelCenter + hitInfo.normal);
							env.VoxelPlace(pos2, model.modelPieces[0], false, orientation);
							env.GetVoxelIndex(pos, out VoxelChunk chunk, out int index);
							env.GetVoxelIndex(pos2, out VoxelChunk chunk2, out int index2);
							InteractablesManager.AddVoxel(pos, chunk, index, pos2);
							InteractablesManager.AddVoxel(pos2, chunk2, index2, pos);
							if (model.type == VoxelType.Door) InteractablesManager.RegisterDoor(pos, chunk, index, pos2, chunk2, index2);
						}
						PlayAudio(player.inventory[player.quickAccessSelectedIndex].item.voxelType.buildSound);
						break;
					case ITEM_CATEGORY.Torch:
						// Needs an empty target cell and a fresh successful aim.
						if (emptyVoxel && GetMousePoisition()) {
							env.VoxelPlace(pos, promoted ? player.inventory[player.quickAccessSelectedIndex].item.voxelType.promotesTo : player.inventory[player
								.quickAccessSelectedIndex].item.voxelType, false, 0, hitInfo.normal == Vector3.up
							);
							InteractablesManager.AddDynamicItem(hitInfo.voxelCenter + hitInfo.normal);
						}
						else {
							// No torch is placed, so none is used and no experience is given.
							return;
						}

						break;
				}

				// Uses one item, refreshes the aim for the new block and grants experience.
				player.RemoveItem(1);
				GetMousePoisition();
				player.AddExperience(ActionExperience.Place, 1);
			}
		}
	}

	/// <summary>
	/// Ray from the current pointer within reachRadius; it updates the shared hitInfo and moves the
	/// highlight only when the aimed cell changes.
	/// </summary>
	bool GetMousePoisition() {
		lastTouch = CrossPlatformInputManager.mousePosition;
		if (env.RayCast(camera.ScreenPointToRay(lastTouch), out hitInfo, player.reachRadius, 0)) {
			if (hitInfo.voxelCenter != lastVoxelHighlightPos) {
				VoxelHighlight(hitInfo);
			}

			return true;
		}

		VoxelHighlight();
		return false;
	}

	void VoxelHighlight() {
		if (lastVoxelHighlightPos != Misc.vector3min) {
			lastVoxelHighlightPos = Misc.vector3min;
			env.VoxelHighlight(false);
		}
	}

	void VoxelHighlight(VoxelHitInfo hitInfo) {
		if (hitInfo.voxelCenter != lastVoxelHighlightPos) {
			lastVoxelHighlightPos = hitInfo.voxelCenter;
			env.VoxelHighlight(hitInfo, Color.white, 10f, 1f);
		}
	}


	/// <summary>
	/// Forwards the item's name to whatever listener is attached to SetItemName.
	/// </summary>
	public void ShowItemName(bool isChest, int index) {
		SetItemName?.Invoke(player.GetItemName(isChest, index));
	}


	/// <summary>
	/// Starts a drag with the origin slot also recorded as the slot under the pointer.
	/// </summary>
	public void DragItem(bool item1Chest, int item1Index) {
		draggedIndex = item1Index;
		draggedChest = item1Chest;

		pointerOverIndex = item1Index;
		pointerOverChest = item1Chest;
	}


	/// <summary>
	/// Tracked only during a drag.
	/// </summary>
	public void OverItem(bool item2Chest, int item2Index) {
		if (draggedIndex != -1) {
			pointerOverIndex = item2Index;
			pointerOverChest = item2Chest;
		}
	}

	public void OutItem(bool item2Chest, int item2Index) {
		// Only leaving the slot currently recorded clears it, so an exit from some earlier slot is
		// ignored.
		if (draggedIndex != -1 && item2Chest == pointerOverChest && item2Index == pointerOverIndex) {
			pointerOverIndex = -1;
		}
	}

	public void PointerOutsideInventory(bool isOutside) {
		pointerOutsideInventory = isOutside;
	}

	/// <summary>
	/// Dropping on no slot inside the inventory falls back to the origin, so nothing is swapped;
	/// dropping outside throws the item at the player's position. The drag always ends here.
	/// </summary>
	public void SwitchItems() {
		if (!pointerOutsideInventory) {
			if (pointerOverIndex == -1) {
				pointerOverIndex = draggedIndex;
				pointerOverChest = draggedChest;
			}

			if (pointerOverIndex != draggedIndex || pointerOverChest != draggedChest) {
				player.SwitchItems(draggedIndex, draggedChest, pointerOverIndex, pointerOverChest);
			}

			pointerOverIndex = -1;
		}
		else {
			player.ThrowAwayItems(draggedChest, draggedIndex, characterController.transform.position);
		}

		draggedIndex = -1;
	}


	public void ButtonPress() {
		OnPress();
	}

	/// <summary>
	/// Moves hitTimer back half an interval so the first mining hit comes sooner.
	/// </summary>
	public void ButtonLongPressed() {
		buttonLongPress = true;
		hitTimer = Time.time - timeBetweenHits / 2;
	}

	public void ButtonLongReleased() {
		buttonLongPress = false;
		// Resets the progress display to empty.
		preloader.SetPreload(0, 1);
	}
}
