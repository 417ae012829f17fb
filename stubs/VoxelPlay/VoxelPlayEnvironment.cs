// Stand-in for the VoxelPlay engine: the engine part of VoxelPlayEnvironment. Chunks around the
// player (flat terrain unless OnChunkBeforeCreate fills them), voxel access and edits, ray walks,
// pickups, the time of day and a binary save of the changed voxels. The game's part of the class
// is in src/VoxelPlay/VoxelPlayEnvironment.cs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace VoxelPlay {

	public partial class VoxelPlayEnvironment : MonoBehaviour {

		public static VoxelPlayEnvironment instance;

		public WorldDefinition world;
		/// <summary>Index 0 is the empty voxel; a kind is added the first time it is used (AddVoxelDefinition).</summary>
		[NonSerialized] public List<VoxelDefinition> voxelDefinitions;
		/// <summary>Chunks made on each side of the player's chunk, on every axis.</summary>
		public int visibleChunksDistance = 2;
		public CharacterController characterController;
		public AudioSource audioSource;

		/// <summary>Load persistentDataPath/VoxelPlay/saveFilename.bytes when the world starts.</summary>
		public bool loadSavedGame;
		public string saveFilename = "savegame";
		/// <summary>gameLoaded: the start area exists. hasSavefile: a save was read at start. saveFileIsLoaded: the load step is over.</summary>
		[NonSerialized] public bool gameLoaded, hasSavefile, saveFileIsLoaded;

		/// <summary>Hours, 0 to 24, moving at world.dayCycleSpeed.</summary>
		public float currentTime;
		public float fogDistance = 100;
		/// <summary>The voxel VoxelHighlight shows (nothing is drawn here); chunk is null when none.</summary>
		[NonSerialized] public VoxelHitInfo highlightedVoxel;

		public event VoxelChunkBeforeCreationEvent OnChunkBeforeCreate;
		public event VoxelChunkEvent OnChunkAfterCreate;
		/// <summary>For the game's part: called with persistentDataPath/VoxelPlay/saveFilename after SaveGameBinary wrote the voxel file.</summary>
		partial void OnGameSaved (string path);
		/// <summary>For the game's part: called with the same path at the end of LoadGameBinary (at start when loadSavedGame is set, file or not).</summary>
		partial void OnGameLoaded (string path);

		public GameObject playerGameObject => characterController ? characterController.gameObject : null;

		const int CHUNK_SIZE = 16;
		readonly Dictionary<(int x, int y, int z), VoxelChunk> chunks = new Dictionary<(int, int, int), VoxelChunk> ();
		/// <summary>Chunks removed by ChunkDestroy, which are not made again.</summary>
		readonly HashSet<(int, int, int)> removedChunks = new HashSet<(int, int, int)> ();
		/// <summary>The voxels placed, destroyed or turned, per chunk and voxel index: what a save holds.</summary>
		readonly Dictionary<(int x, int y, int z), Dictionary<int, Voxel>> changes = new Dictionary<(int, int, int), Dictionary<int, Voxel>> ();
		readonly Dictionary<VoxelDefinition, int> definitionIndex = new Dictionary<VoxelDefinition, int> ();
		bool started;

		string savePath => Application.persistentDataPath + "/VoxelPlay/" + saveFilename;

		#region Lifecycle

		void Awake () {
			instance = this;
			VoxelDefinition empty = ScriptableObject.CreateInstance<VoxelDefinition> ();
			empty.name = "Empty";
			voxelDefinitions = new List<VoxelDefinition> { empty };
			gameObject.AddComponent<VoxelWorldCollider> ().env = this;
		}

		void OnDestroy () {
			if (instance == this) instance = null;
		}

		/// <summary>
		/// The world starts on the first frame, so the scene can hand over the world, the save name
		/// and the player before.
		/// </summary>
		void Update () {
			if (!started) {
				StartWorld ();
			} else {
				MakeChunksAround (PlayerPosition ());
			}
			if (world != null) {
				currentTime = Mathf.Repeat (currentTime + Time.deltaTime * world.dayCycleSpeed, 24f);
			}
		}

		void StartWorld () {
			started = true;
			if (world != null) {
				AddVoxelDefinition (world.surfaceVoxel);
				AddVoxelDefinition (world.groundVoxel);
				if (world.voxelDefinitions != null) {
					foreach (VoxelDefinition vd in world.voxelDefinitions) AddVoxelDefinition (vd);
				}
				if (world.items != null) {
					foreach (ItemDefinition item in world.items) if (item != null) AddVoxelDefinition (item.voxelType);
				}
			}
			if (loadSavedGame) {
				LoadGameBinary ();
			} else {
				saveFileIsLoaded = true;
			}
			MakeChunksAround (PlayerPosition ());
			gameLoaded = true;
		}

		Vector3 PlayerPosition () {
			if (characterController) return characterController.transform.position;
			Camera cam = Camera.main;
			return cam ? cam.transform.position : transform.position;
		}

		/// <summary>Registers the kind (if new) and returns its index; null is the empty voxel, 0.</summary>
		public int AddVoxelDefinition (VoxelDefinition vd) {
			if (vd == null) return 0;
			if (!definitionIndex.TryGetValue (vd, out int index)) {
				index = voxelDefinitions.Count;
				voxelDefinitions.Add (vd);
				definitionIndex [vd] = index;
			}
			return index;
		}

		#endregion

		#region Chunks

		static (int, int, int) ChunkKey (int x, int y, int z) => (x >> 4, y >> 4, z >> 4);
		static int VoxelIndex (int x, int y, int z) => (y & 15) * 256 + (z & 15) * 16 + (x & 15);
		static (int x, int y, int z) ChunkKey (VoxelChunk chunk) =>
			(FastMath.FloorToInt (chunk.position.x) >> 4, FastMath.FloorToInt (chunk.position.y) >> 4, FastMath.FloorToInt (chunk.position.z) >> 4);

		void MakeChunksAround (Vector3 position) {
			var (cx, cy, cz) = ChunkKey (FastMath.FloorToInt (position.x), FastMath.FloorToInt (position.y), FastMath.FloorToInt (position.z));
			int d = visibleChunksDistance;
			for (int y = -d; y <= d; y++)
				for (int z = -d; z <= d; z++)
					for (int x = -d; x <= d; x++)
						GetChunk ((cx + x, cy + y, cz + z), true);
		}

		VoxelChunk GetChunk ((int x, int y, int z) key, bool create) {
			if (chunks.TryGetValue (key, out VoxelChunk chunk)) return chunk;
			if (!create || !started || removedChunks.Contains (key)) return null;

			Vector3 center = new Vector3 (key.x * CHUNK_SIZE + 8, key.y * CHUNK_SIZE + 8, key.z * CHUNK_SIZE + 8);
			Voxel[] voxels = new Voxel[CHUNK_SIZE * CHUNK_SIZE * CHUNK_SIZE];
			bool overrideContents = false;
			OnChunkBeforeCreate?.Invoke (center, out overrideContents, voxels, out bool isAboveSurface);
			if (removedChunks.Contains (key)) return null;
			if (!overrideContents && world != null) {
				for (int y = 0; y < CHUNK_SIZE; y++) {
					int wy = key.y * CHUNK_SIZE + y;
					if (wy >= world.groundLevel) break;
					Voxel v = Voxel.Empty;
					v.Set (wy == world.groundLevel - 1 ? world.surfaceVoxel : world.groundVoxel);
					for (int i = 0; i < CHUNK_SIZE * CHUNK_SIZE; i++) voxels [y * 256 + i] = v;
				}
			}
			if (changes.TryGetValue (key, out var changed)) {
				foreach (var pair in changed) voxels [pair.Key] = pair.Value;
			}

			GameObject go = new GameObject ("Chunk " + key);
			go.transform.SetParent (transform, false);
			go.transform.position = center;
			chunk = go.AddComponent<VoxelChunk> ();
			chunk.position = center;
			chunk.voxels = voxels;
			chunks [key] = chunk;
			chunk.isRendered = true;
			OnChunkAfterCreate?.Invoke (chunk);
			return chunk;
		}

		/// <summary>Removes the chunk at the position (also one being made) and does not make it again.</summary>
		public void ChunkDestroy (Vector3 position) {
			var key = ChunkKey (FastMath.FloorToInt (position.x), FastMath.FloorToInt (position.y), FastMath.FloorToInt (position.z));
			removedChunks.Add (key);
			if (chunks.TryGetValue (key, out VoxelChunk chunk)) {
				chunks.Remove (key);
				Destroy (chunk.gameObject);
			}
		}

		/// <summary>The chunk the player is in.</summary>
		public VoxelChunk GetCurrentChunk () {
			Vector3 p = PlayerPosition ();
			return GetChunk (ChunkKey (FastMath.FloorToInt (p.x), FastMath.FloorToInt (p.y), FastMath.FloorToInt (p.z)), false);
		}

		#endregion

		#region Voxels

		public bool GetVoxelIndex (Vector3 position, out VoxelChunk chunk, out int voxelIndex, bool createChunkIfNotExists = true) {
			int x = FastMath.FloorToInt (position.x), y = FastMath.FloorToInt (position.y), z = FastMath.FloorToInt (position.z);
			chunk = GetChunk (ChunkKey (x, y, z), createChunkIfNotExists);
			voxelIndex = VoxelIndex (x, y, z);
			return chunk != null;
		}

		/// <summary>The voxel at the position; Voxel.Empty where no chunk is made. Every chunk made is rendered here.</summary>
		public Voxel GetVoxel (Vector3 position, bool createChunkIfNotExists = true, bool onlyRenderedVoxels = false) {
			return GetVoxelIndex (position, out VoxelChunk chunk, out int index, createChunkIfNotExists) ? chunk.voxels [index] : Voxel.Empty;
		}

		/// <summary>The top of the highest solid voxel in the column, or the world's ground level where none is made.</summary>
		public float GetHeight (Vector3 position) {
			int x = FastMath.FloorToInt (position.x), z = FastMath.FloorToInt (position.z);
			int cx = x >> 4, cz = z >> 4, top = int.MinValue;
			foreach (var key in chunks.Keys) {
				if (key.x == cx && key.z == cz && key.y > top) top = key.y;
			}
			for (int cy = top; top != int.MinValue && chunks.TryGetValue ((cx, cy, cz), out VoxelChunk chunk); cy--) {
				for (int y = CHUNK_SIZE - 1; y >= 0; y--) {
					if (VoxelWorldCollider.IsSolid (chunk.voxels [VoxelIndex (x, y, z)])) return cy * CHUNK_SIZE + y + 1;
				}
			}
			return world != null ? world.groundLevel : 0;
		}

		/// <summary>Writes the voxel and keeps it among the changes a save holds.</summary>
		void StoreVoxel (VoxelChunk chunk, int voxelIndex, Voxel voxel) {
			chunk.voxels [voxelIndex] = voxel;
			var key = ChunkKey (chunk);
			if (!changes.TryGetValue (key, out var changed)) changes [key] = changed = new Dictionary<int, Voxel> ();
			changed [voxelIndex] = voxel;
		}

		/// <summary>Puts a new voxel of the kind there, turned by rotation quarter turns (placedOnTop changes nothing here).</summary>
		public void VoxelPlace (Vector3 position, VoxelDefinition voxelType, bool playSound = false, int rotation = 0, bool placedOnTop = false) {
			if (!GetVoxelIndex (position, out VoxelChunk chunk, out int index)) return;
			Voxel voxel = Voxel.Empty;
			voxel.Set (voxelType);
			voxel.rotation = (byte)(rotation & 3);
			StoreVoxel (chunk, index, voxel);
			if (playSound && audioSource && voxelType != null) audioSource.PlayOneShot (voxelType.buildSound);
		}

		public void VoxelDestroy (VoxelChunk chunk, int voxelIndex) {
			if (chunk) StoreVoxel (chunk, voxelIndex, Voxel.Empty);
		}

		/// <summary>Sets the voxel's turn about the vertical axis to the rotation's quarter turns.</summary>
		public void VoxelRotate (VoxelChunk chunk, int voxelIndex, Vector3 rotation) {
			if (!chunk) return;
			Voxel voxel = chunk.voxels [voxelIndex];
			voxel.rotation = (byte)(Mathf.RoundToInt (rotation.y / 90f) & 3);
			StoreVoxel (chunk, voxelIndex, voxel);
		}

		/// <summary>
		/// Takes the damage off the voxel's resistance points and returns what is left. At zero the
		/// voxel is destroyed (hitInfo.voxel keeps what it was) and, with dropItem, its item is dropped.
		/// </summary>
		public float DamageVoxelFast (ref VoxelHitInfo hitInfo, float damage, bool addParticles = false, bool playSound = false, bool dropItem = false, bool showDamageCracks = false) {
			VoxelChunk chunk = hitInfo.chunk;
			if (!chunk || chunk.voxels [hitInfo.voxelIndex].isEmpty) return 0;
			chunk.voxels [hitInfo.voxelIndex].damage += damage;
			Voxel voxel = chunk.voxels [hitInfo.voxelIndex];
			hitInfo.voxel = voxel;
			VoxelDefinition vd = voxel.type;
			float left = vd.resistancePoints - voxel.damage;
			if (playSound && audioSource) audioSource.PlayOneShot (left > 0 ? vd.impactSound : vd.destructionSound);
			if (left > 0) return left;

			VoxelDestroy (chunk, hitInfo.voxelIndex);
			if (dropItem && world != null && world.items != null) {
				ItemDefinition item = Array.Find (world.items, i => i != null && i.voxelType == vd);
				if (item != null) CreateRecoverableVoxel (hitInfo.voxelCenter, item, Color.white);
			}
			return 0;
		}

		/// <summary>Torches here are voxels, so no torch object is attached to a chunk: nothing to detach.</summary>
		public void TorchDetach (VoxelChunk chunk, GameObject gameObject) {
		}

		#endregion

		#region Rays, highlight, fog

		/// <summary>Walks the voxels along the ray to the first one that is neither empty nor water (any opacity counts).</summary>
		public bool RayCast (Ray ray, out VoxelHitInfo hitInfo, float maxDistance = 30f, int minOpaque = 0) {
			return WalkRay (ray, maxDistance, v => !v.isEmpty && !v.hasWater, out hitInfo);
		}

		internal bool WalkRay (Ray ray, float maxDistance, Predicate<Voxel> hits, out VoxelHitInfo hitInfo) {
			hitInfo = default;
			// Nothing is made beyond a few chunks, so a longer walk finds nothing.
			maxDistance = Mathf.Min (maxDistance, 256f);
			Vector3 o = ray.origin, d = ray.direction.normalized;
			if (d == Vector3.zero) return false;
			int[] cell = { FastMath.FloorToInt (o.x), FastMath.FloorToInt (o.y), FastMath.FloorToInt (o.z) };
			int[] step = new int[3];
			float[] next = new float[3], delta = new float[3];
			for (int i = 0; i < 3; i++) {
				step [i] = d [i] > 0 ? 1 : -1;
				delta [i] = d [i] != 0 ? Mathf.Abs (1f / d [i]) : float.PositiveInfinity;
				next [i] = d [i] != 0 ? ((d [i] > 0 ? cell [i] + 1 : cell [i]) - o [i]) / d [i] : float.PositiveInfinity;
			}
			Vector3 normal = Vector3.zero;
			float t = 0;
			while (t <= maxDistance) {
				VoxelChunk chunk = GetChunk (ChunkKey (cell [0], cell [1], cell [2]), false);
				int index = VoxelIndex (cell [0], cell [1], cell [2]);
				if (chunk != null && hits (chunk.voxels [index])) {
					hitInfo.chunk = chunk;
					hitInfo.voxelIndex = index;
					hitInfo.voxel = chunk.voxels [index];
					hitInfo.voxelCenter = new Vector3 (cell [0] + 0.5f, cell [1] + 0.5f, cell [2] + 0.5f);
					hitInfo.normal = normal;
					hitInfo.point = o + d * t;
					hitInfo.distance = t;
					return true;
				}
				int a = next [0] < next [1] ? (next [0] < next [2] ? 0 : 2) : (next [1] < next [2] ? 1 : 2);
				t = next [a];
				next [a] += delta [a];
				cell [a] += step [a];
				normal = Vector3.zero;
				normal [a] = -step [a];
			}
			return false;
		}

		public void VoxelHighlight (bool visible) {
			if (!visible) highlightedVoxel = default;
		}

		public void VoxelHighlight (VoxelHitInfo hitInfo, Color color, float edgeWidth = 0, float opacity = 1) {
			highlightedVoxel = hitInfo;
		}

		/// <summary>Hands fogDistance to the materials; nothing is drawn here, so nothing more to do.</summary>
		public void UpdateFogMaterialProperties () {
		}

		#endregion

		#region Pickups

		/// <summary>
		/// Drops a pickup holding the item at the position; the player collects it within reach
		/// (RecoverableVoxel). A durability of -1 means the item's own.
		/// </summary>
		public GameObject CreateRecoverableVoxel (Vector3 position, ItemDefinition item, Color color, float scale = 1f, int quantity = 1, int durability = -1, float lifeTime = 60f) {
			if (item == null || quantity <= 0) return null;
			GameObject go = new GameObject ("Recoverable " + item.name);
			go.transform.position = position;
			go.transform.localScale = Vector3.one * scale;
			RecoverableVoxel pickup = go.AddComponent<RecoverableVoxel> ();
			pickup.item = item;
			pickup.quantity = quantity;
			pickup.durability = durability;
			pickup.lifeTime = lifeTime;
			return go;
		}

		#endregion

		#region Save and load

		/// <summary>
		/// Writes saveFilename.bytes: version, time of day, player position and rotation, then each
		/// changed voxel as chunk x, y, z, voxel index, kind name ("" for empty), rotation, water level.
		/// </summary>
		public void SaveGameBinary () {
			string path = savePath;
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			using (BinaryWriter bw = new BinaryWriter (File.Open (path + ".bytes", FileMode.Create))) {
				bw.Write (1);
				bw.Write (currentTime);
				Transform player = characterController ? characterController.transform : null;
				Vector3 p = player ? player.position : Vector3.zero;
				Quaternion r = player ? player.rotation : Quaternion.identity;
				foreach (float f in new[] { p.x, p.y, p.z, r.x, r.y, r.z, r.w }) bw.Write (f);
				int count = 0;
				foreach (var changed in changes.Values) count += changed.Count;
				bw.Write (count);
				foreach (var chunk in changes) {
					foreach (var pair in chunk.Value) {
						bw.Write (chunk.Key.x);
						bw.Write (chunk.Key.y);
						bw.Write (chunk.Key.z);
						bw.Write (pair.Key);
						bw.Write (pair.Value.isEmpty ? "" : voxelDefinitions [pair.Value.typeIndex].name);
						bw.Write (pair.Value.rotation);
						bw.Write (pair.Value.waterLevel);
					}
				}
			}
			OnGameSaved (path);
		}

		/// <summary>
		/// Reads saveFilename.bytes if it exists (the chunks are made again with its voxels and the
		/// player is put back), then calls OnGameLoaded either way. Returns whether a save was read.
		/// </summary>
		public bool LoadGameBinary () {
			string path = savePath;
			hasSavefile = File.Exists (path + ".bytes");
			if (hasSavefile) {
				foreach (VoxelChunk chunk in chunks.Values) Destroy (chunk.gameObject);
				chunks.Clear ();
				removedChunks.Clear ();
				changes.Clear ();
				var byName = new Dictionary<string, int> ();
				for (int i = voxelDefinitions.Count - 1; i > 0; i--) byName [voxelDefinitions [i].name] = i;
				using (BinaryReader br = new BinaryReader (File.OpenRead (path + ".bytes"))) {
					br.ReadInt32 ();
					currentTime = br.ReadSingle ();
					Vector3 p = new Vector3 (br.ReadSingle (), br.ReadSingle (), br.ReadSingle ());
					Quaternion r = new Quaternion (br.ReadSingle (), br.ReadSingle (), br.ReadSingle (), br.ReadSingle ());
					if (characterController) {
						characterController.transform.position = p;
						characterController.transform.rotation = r;
					}
					for (int count = br.ReadInt32 (); count > 0; count--) {
						var key = (br.ReadInt32 (), br.ReadInt32 (), br.ReadInt32 ());
						int index = br.ReadInt32 ();
						string kind = br.ReadString ();
						Voxel voxel = Voxel.Empty;
						voxel.rotation = br.ReadByte ();
						voxel.waterLevel = br.ReadByte ();
						if (kind.Length > 0 && !byName.TryGetValue (kind, out voxel.typeIndex)) {
							Debug.LogWarning ("VoxelPlay: saved voxel of unknown kind " + kind);
							continue;
						}
						if (!changes.TryGetValue (key, out var changed)) changes [key] = changed = new Dictionary<int, Voxel> ();
						changed [index] = voxel;
					}
				}
			}
			saveFileIsLoaded = true;
			OnGameLoaded (path);
			return hasSavefile;
		}

		#endregion
	}

}
