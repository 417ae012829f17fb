/*
 * A pooled arrow. Shoot places it, aims it and gives it a ballistic velocity toward the target.
 * Each physics step it faces along its velocity until it hits something or three seconds pass.
 * Stop then hides it and calls returnProjectile, which hands it back to its pool.
 */
using UnityEngine;
using VoxelPlay;

public class Projectile : MonoBehaviour
{
    public Rigidbody rigidbody;
    public Collider collider;

    int damage = 2;
    [Range(0f, 5f)]
    public float forceMultiplier = 1f;
    float x;

    /// <summary>
    /// Time at which a flying arrow stops. It stays negative until the first shot.
    /// </summary>
    float TTL = -1f;
    /// <summary>
    /// The shooter. Hits on it are ignored, and it is passed as the damage source.
    /// </summary>
    Transform parent;

    public System.Action returnProjectile;

    public void Init(int damage)
    {
        this.damage = damage;
        gameObject.SetActive(false);
        rigidbody.isKinematic = true;
        x = transform.localEulerAngles.x;
    }

    private void FixedUpdate()
    {
        if (gameObject.activeSelf)
        {
            transform.forward = rigidbody.velocity;

            if (TTL > 0)
            {
                if (Time.time >= TTL)
                {
                    Stop();
                }
            }
        }
    }

    void Aim(Vector3 direction)
    {
        // Aims half a unit above the target, then flattens any downward pitch. A local x angle
        // between 0 and 180 points the nose down, so it is set to level.
        transform.forward = (direction - transform.position + new Vector3(0, 0.5f, 0)).normalized;
        var v3 = transform.eulerAngles;
        if (transform.localEulerAngles.x > 0 && transform.localEulerAngles.x < 180)
        {
            v3.x = 0;
        }
        transform.localEulerAngles = v3;
    }

    public void Shoot(Transform origin, Vector3 attackPosition, Vector3 target)
    {
        parent = origin;
        transform.position = attackPosition;

        Aim(target);
        
        rigidbody.isKinematic = false;
        gameObject.SetActive(true);

        // Force returns the speed in the arrow's local frame (up and forward), so it is turned
        // into world space here.
        rigidbody.velocity =  transform.TransformDirection(Force(target + new Vector3(0, 0.5f, 0)));

        TTL = Time.time + 3;
    }

    protected Vector3 Force(Vector3 target)
    {
        Vector3 targetXZ = target;
        targetXZ.y = 0;

        //Calculate distance from projectile to target on XZ axis
        Vector3 shootPositionXZ = transform.position;
        shootPositionXZ.y = 0;
        float distance = Vector3.Distance(shootPositionXZ, targetXZ);
        if (distance < 1)
            distance = 1;

        //Calculate the velocity needed to throw the object to the target at specified angle.
        float projectile_Velocity = 0;
        // After Aim the pitch is either 0 or upward, and an upward pitch reads above 270. An
        // upward shot uses a fixed 20 degrees; a level shot gets a tangent of 0.
        if (transform.localEulerAngles.x > 90)
        {
            projectile_Velocity = Mathf.Tan(20 * Mathf.Deg2Rad);
        }
        else
        {
            projectile_Velocity = Mathf.Tan(transform.localEulerAngles.x * Mathf.Deg2Rad);
        }

        //Calculates how much higher or lower the target is from the projectile level(how much to add to the throw velocity).
        float h = target.y - transform.position.y;
        // Horizontal speed comes from gravity times distance squared over -2·|h − d·tanθ|. The
        // absolute value keeps the root's argument positive. Example: distance 10, h 0 and 20
        // degrees give tan 0.364, a −7.28, Vxz ≈ 11.6 and Vy ≈ 4.2.
        float gravity = Physics.gravity.y * distance * distance;
        float a = -Mathf.Abs(2 * (h - distance * projectile_Velocity));
        Debug.Log($"{gravity} {a} {h} {distance} {projectile_Velocity}");

        float Vxz = Mathf.Sqrt(gravity / a);
        //Final velocity made from XZ and Y
        float Vy = projectile_Velocity * Vxz;

        return new Vector3(0, Vy, Vxz);
    }

    public virtual void Reset()
    {
        collider.enabled = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Skips its own collider and the shooter. Any other contact stops the arrow, even if
        // nothing is damaged.
        if (other != collider)
        {
            if(other.transform != parent)
            {
                if(other.gameObject == VoxelPlayEnvironment.instance.playerGameObject)
                {
                    // The player takes a fixed 2 points. Other targets take the damage given at
                    // Init.
                    VoxelPlayEnvironment.instance.player.player.Damage(2, Element.Normal);
                }
                else
                {
                    var c = other.GetComponentInParent<IDamageable>();
                    if (c != null)
                    {
                        c.Damage(damage, Element.Normal, parent);
                    }
                }

                Stop();
            }
        }
    }

    void Stop()
    {
        gameObject.SetActive(false);
        rigidbody.isKinematic = true;
        if (returnProjectile != null)
            returnProjectile();
    }
}
