/*
 * Drifts this transform left at one unit per second and wraps cloud chunks around the player. Each
 * LateUpdate handles one chunk in round-robin order, so with N chunks each one is checked once
 * every N frames.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VoxelPlay {

	public class VoxelCloudsAnimator : MonoBehaviour {

        [System.NonSerialized]
        public List<VoxelChunk> cloudChunks;
        /// <summary>
        /// cloudCount is fixed in Start, so cloudChunks must be assigned before then, and chunks
        /// added later are never visited.
        /// </summary>
        int cloudCount, cloudIndex;

        void Start () {
            cloudCount = cloudChunks.Count;
        }
        
        void LateUpdate() {
            if (cloudChunks != null && cloudChunks[cloudIndex]!=null) { 
                transform.position += Misc.vector3left * Time.deltaTime;
                Transform cloudTransform = cloudChunks[cloudIndex].transform;
                Vector3 playerPos = VoxelPlayEnvironment.instance.characterController!=null ? VoxelPlayEnvironment.instance.characterController.transform.position : Misc.vector3zero;
                // A chunk more than 512 units left of the player jumps 1024 units right; for
                // example, with the player at x 0, a chunk at x -600 moves to 424. Without a
                // character controller, the player is taken to be at the origin.
                if (cloudTransform.position.x < playerPos.x - 512f)
                    cloudTransform.position += Misc.vector3right * 1024f;
                cloudChunks[cloudIndex].position = cloudTransform.position;
            }
            cloudIndex++;
            if (cloudIndex >= cloudCount)
                cloudIndex = 0;
        }

	}

}
