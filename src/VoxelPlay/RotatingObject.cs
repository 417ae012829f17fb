using UnityEngine;

namespace VoxelPlay {
	public class RotatingObject : MonoBehaviour {

		/// <summary>
		/// Degrees per second; at 10 a full turn takes 36 seconds.
		/// </summary>
		public float speed = 10f;
		
		// Update is called once per frame
		void Update () {
			transform.Rotate (Misc.vector3forward * (Time.deltaTime * speed));
		}
	}
}
