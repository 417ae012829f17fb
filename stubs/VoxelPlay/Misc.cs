// Stand-in for the VoxelPlay engine: the Misc and FastMath helpers the game calls.
using UnityEngine;

namespace VoxelPlay {

	public static class Misc {
		public static readonly Vector3 vector3zero = Vector3.zero;
		public static readonly Vector3 vector3left = Vector3.left;
		public static readonly Vector3 vector3right = Vector3.right;
		public static readonly Vector3 vector3forward = Vector3.forward;
		/// <summary>A position that no voxel has, used as "none".</summary>
		public static readonly Vector3 vector3min = new Vector3 (float.MinValue, float.MinValue, float.MinValue);

		/// <summary>The centre of the voxel holding the position, e.g. (2.7, -0.2, 5) gives (2.5, -0.5, 5.5).</summary>
		public static Vector3 RedoVoxelPosition (Vector3 position) {
			return new Vector3 (Mathf.Floor (position.x) + 0.5f, Mathf.Floor (position.y) + 0.5f, Mathf.Floor (position.z) + 0.5f);
		}

		/// <summary>Turns the point around the pivot by angleY degrees about the vertical axis.</summary>
		public static Vector3 RotatePointAroundPivot (Vector3 point, Vector3 pivot, float angleY) {
			return Quaternion.Euler (0, angleY, 0) * (point - pivot) + pivot;
		}

		/// <summary>Is the target within angle degrees of the forward direction seen from the position?</summary>
		public static bool CheckAngle (Vector3 position, Vector3 forward, Vector3 target, float angle) {
			return Vector3.Angle (forward, target - position) <= angle;
		}

		/// <summary>Turns the transform about the vertical axis toward the target at speed degrees per second.</summary>
		public static void RotateTowards (Transform transform, Vector3 target, float speed) {
			Vector3 direction = target - transform.position;
			direction.y = 0;
			if (direction.sqrMagnitude < 1e-6f) return;
			transform.rotation = Quaternion.RotateTowards (transform.rotation, Quaternion.LookRotation (direction), speed * Time.deltaTime);
		}
	}

	public static class FastMath {
		public static int FloorToInt (float value) {
			int i = (int)value;
			return value < i ? i - 1 : i;
		}
	}

}
