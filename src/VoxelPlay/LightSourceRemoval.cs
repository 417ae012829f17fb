/*
 * When destroyed, asks the runtime-assigned environment to detach this object as a torch from its
 * chunk. It does nothing if no environment was set.
 */
using UnityEngine;

namespace VoxelPlay {
	public class LightSourceRemoval : MonoBehaviour {

		[System.NonSerialized]
		public VoxelPlayEnvironment env;
		[System.NonSerialized]
		public VoxelChunk chunk;

		void OnDestroy () {
			if (env != null) {
				env.TorchDetach (chunk, gameObject);
			}
		}
	}

}
