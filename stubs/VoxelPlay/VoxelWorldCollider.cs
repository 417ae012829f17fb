// Stand-in for the VoxelPlay engine: the world collider (solid voxels for Physics and the
// character controllers) and the pickups that CreateRecoverableVoxel drops.
using UnityEngine;

namespace VoxelPlay {

	/// <summary>
	/// Added to the environment's object: Physics queries and moving bodies meet the solid voxels of
	/// the chunks made so far.
	/// </summary>
	public class VoxelWorldCollider : Collider {
		[System.NonSerialized] public VoxelPlayEnvironment env;

		/// <summary>Everything but empty, water and CutoutCross (flora, torches) voxels.</summary>
		public static bool IsSolid (Voxel voxel) {
			if (voxel.isEmpty || voxel.hasWater) return false;
			RenderType renderType = voxel.type.renderType;
			return renderType != RenderType.Water && renderType != RenderType.CutoutCross;
		}

		public override bool OverlapsBox (Vector3 min, Vector3 max) {
			int x1 = FastMath.FloorToInt (max.x), y1 = FastMath.FloorToInt (max.y), z1 = FastMath.FloorToInt (max.z);
			// A voxel touching the box only at a face does not count: the box must reach into it.
			if (max.x == x1) x1--;
			if (max.y == y1) y1--;
			if (max.z == z1) z1--;
			for (int y = FastMath.FloorToInt (min.y); y <= y1; y++)
				for (int z = FastMath.FloorToInt (min.z); z <= z1; z++)
					for (int x = FastMath.FloorToInt (min.x); x <= x1; x++)
						if (IsSolid (env.GetVoxel (new Vector3 (x, y, z), false))) return true;
			return false;
		}

		public override bool OverlapsSphere (Vector3 centre, float radius) {
			for (int y = FastMath.FloorToInt (centre.y - radius); y <= FastMath.FloorToInt (centre.y + radius); y++)
				for (int z = FastMath.FloorToInt (centre.z - radius); z <= FastMath.FloorToInt (centre.z + radius); z++)
					for (int x = FastMath.FloorToInt (centre.x - radius); x <= FastMath.FloorToInt (centre.x + radius); x++)
						if (IsSolid (env.GetVoxel (new Vector3 (x, y, z), false)) && Physics.InSphere (new Bounds (new Vector3 (x + 0.5f, y + 0.5f, z + 0.5f), Vector3.one), centre, radius)) return true;
			return false;
		}

		public override bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default;
			if (!env.WalkRay (ray, maxDistance, IsSolid, out VoxelHitInfo hit)) return false;
			hitInfo = new RaycastHit { point = hit.point, normal = hit.normal, distance = hit.distance, collider = this };
			return true;
		}
	}

	/// <summary>
	/// A dropped item. It falls onto solid voxels, is collected into the player's inventory once
	/// the player is within reach after the first seconds (what does not fit stays), and vanishes
	/// when its life time is over.
	/// </summary>
	public class RecoverableVoxel : MonoBehaviour {
		public ItemDefinition item;
		public int quantity;
		/// <summary>-1 is the item's own durability.</summary>
		public int durability = -1;
		/// <summary>Seconds from the drop until it vanishes.</summary>
		public float lifeTime = 60f;

		/// <summary>Seconds a dropped item waits before it can be collected.</summary>
		public const float PICKUP_DELAY = 3f;
		public const float PICKUP_DISTANCE = 1.5f;
		const float FALL_SPEED = 5f;
		float age;

		void Update () {
			age += Time.deltaTime;
			if (age >= lifeTime) {
				Destroy (gameObject);
				return;
			}
			VoxelPlayEnvironment env = VoxelPlayEnvironment.instance;
			if (env == null) return;

			Vector3 p = transform.position;
			if (!VoxelWorldCollider.IsSolid (env.GetVoxel (p + Vector3.down * 0.25f, false))) {
				p.y -= FALL_SPEED * Time.deltaTime;
				if (VoxelWorldCollider.IsSolid (env.GetVoxel (p + Vector3.down * 0.25f, false))) {
					p.y = Mathf.Floor (p.y - 0.25f) + 1.25f;
				}
				transform.position = p;
			}

			CharacterController player = env.characterController;
			if (age < PICKUP_DELAY || !player || env.playerInventory == null) return;
			// Measured from the nearest point of the player's body, feet to head.
			Vector3 body = player.transform.position;
			body.y = Mathf.Clamp (p.y, body.y - player.height / 2, body.y + player.height / 2);
			if ((body - p).sqrMagnitude <= PICKUP_DISTANCE * PICKUP_DISTANCE) {
				quantity = env.playerInventory.AddItem (item, durability, quantity);
				if (quantity <= 0) Destroy (gameObject);
			}
		}
	}

}
