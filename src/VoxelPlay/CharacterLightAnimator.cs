/*
 * Makes the attached light flicker. Each frame while the light is enabled, Perlin noise sampled
 * along time picks an intensity between the minimum and maximum fields.
 */
using UnityEngine;

namespace VoxelPlay {
	public class CharacterLightAnimator : MonoBehaviour {

		public float pointLightMaxIntensity =1.1f;
		public float pointLightMinIntensity =0.9f;

		Light pointLight;

		void Start () {
			pointLight = GetComponent<Light> ();
		}
		
		void Update () {
			if (pointLight.enabled) {
				float intensity = Mathf.PerlinNoise (0, Time.time * 2);
				pointLight.intensity = Mathf.Lerp (pointLightMinIntensity, pointLightMaxIntensity, intensity);
			}
		}
	}

}
