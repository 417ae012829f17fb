/*
 * Shows a death canvas and raises onDeath whenever reported player health is zero or less, and
 * hides the canvas again once health is positive; Respawn forwards to the environment's player.
 */
using UnityEngine;
using UnityEngine.Events;
using VoxelPlay;

public class ShowDeathScreen : MonoBehaviour
{
    public Canvas canvas;

    [SerializeField]
    public UnityEvent onDeath;

    void Start()
    {
        canvas.enabled = false;
        VoxelPlayEnvironment.instance.player.player.ChangeHealth += ChangeHealth;
    }

    public void ChangeHealth(int health)
    {
        // Zero counts as dead, so a health of exactly 0 already shows the canvas.
        if (health <= 0)
        {
            onDeath?.Invoke();
            canvas.enabled=true;
        }
        else
        {
            if (canvas.enabled)
            {
                canvas.enabled = false;
            }
        }

    }

    public void Respawn()
    {
        VoxelPlayEnvironment.instance.player.Respawn();
    }
}
