/*
 * Pools a fixed number of death effects created in Awake. SetPartciles takes one from the pool,
 * places and plays it with the death sound, and each effect returns itself when it finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleStarter : MonoBehaviour
{
    public static ParticleStarter instance;

    public GameObject particlePrefab;
    public int particleNum = 4;
    public AudioClip deathSound;

    List<Particle> particlesPool;
    List<Particle> particles;

    void Awake()
    {
        if (instance)
        {
            // A second instance removes only this component, and the first stays the one others
            // reach.
            Destroy(this);
        }
        else
        {
            instance = this;
            particles = new List<Particle>();
            particlesPool = new List<Particle>();
            for (int i = 0; i < particleNum; i++)
            {
                var p = Instantiate(particlePrefab);
                p.SetActive(false);
                particles.Add(p.GetComponent<Particle>());
                particles[particles.Count - 1].Set(this);
            }
            particlesPool.AddRange(particles);
        }
    }

    public void SetPartciles(Vector3 position)
    {
        // When every effect is in use, the request is dropped with no effect and no sound.
        if(particlesPool.Count > 0)
        {
            // Takes from the end so that removal does not shift the list.
            var p = particlesPool[particlesPool.Count - 1];
            particlesPool.RemoveAt(particlesPool.Count - 1);
            p.transform.position = position;
            p.Play();
            AudioSource.PlayClipAtPoint(deathSound, position);
        }
    }

    public void ReturnParticle(Particle particle)
    {
        particlesPool.Add(particle);
    }
}
