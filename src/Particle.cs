/*
 * A pooled effect. Play shows and starts it, and six seconds later it hides, stops and hands
 * itself back to the pool given by Set.
 */
using UnityEngine;

public class Particle : MonoBehaviour
{
    public ParticleSystem particle;
    ParticleStarter pool;

    public void Set(ParticleStarter pool)
    {
        this.pool = pool;
    }

    public void Play()
    {
        gameObject.SetActive(true);
        particle.Play(true);
        Invoke("Return", 6f);
    }
    void Return()
    {
        gameObject.SetActive(false);
        particle.Stop(true);
        pool.ReturnParticle(this);
    }
}
