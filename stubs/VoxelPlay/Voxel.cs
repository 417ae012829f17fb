// Stand-in for the VoxelPlay engine: voxel data (Voxel, VoxelChunk, VoxelHitInfo).
using UnityEngine;

namespace VoxelPlay {

	/// <summary>
	/// One cell of a chunk. typeIndex points into VoxelPlayEnvironment.voxelDefinitions; 0 is empty.
	/// </summary>
	public struct Voxel {
		public int typeIndex;
		/// <summary>Quarter turns around the vertical axis, 0 to 3.</summary>
		public byte rotation;
		/// <summary>0 (dry) to 15 (full of water).</summary>
		public byte waterLevel;
		/// <summary>Damage taken so far, off the kind's resistancePoints.</summary>
		public float damage;

		public static readonly Voxel Empty = new Voxel ();

		public bool isEmpty => typeIndex == 0;
		public bool hasWater => waterLevel > 0;
		public int GetWaterLevel () => waterLevel;
		public VoxelDefinition type => VoxelPlayEnvironment.instance?.voxelDefinitions[typeIndex];

		/// <summary>Makes this a fresh voxel of the kind (empty for null); a water kind comes full.</summary>
		public void Set (VoxelDefinition type) {
			this = Empty;
			typeIndex = VoxelPlayEnvironment.instance.AddVoxelDefinition (type);
			if (type != null && type.renderType == RenderType.Water) {
				waterLevel = 15;
			}
		}
	}

	/// <summary>
	/// 16x16x16 voxels; index = y * 256 + z * 16 + x. position is the centre.
	/// </summary>
	public class VoxelChunk : MonoBehaviour {
		public Vector3 position;
		[System.NonSerialized] public Voxel[] voxels;
		public bool isRendered;
	}

	public struct VoxelHitInfo {
		/// <summary>null when nothing was hit.</summary>
		public VoxelChunk chunk;
		public int voxelIndex;
		public Voxel voxel;
		public Vector3 voxelCenter;
		/// <summary>The face that was entered (zero when the ray starts inside the voxel).</summary>
		public Vector3 normal;
		public Vector3 point;
		public float distance;
	}

}
