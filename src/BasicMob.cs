/*
 * Runs a mob's health, hits, melee or arrow attacks, sounds and save record alongside a
 * StateController that drives its AI. Damage with an attacker records a knockback direction and a
 * chase target, then the plain Damage applies the hit and may start the HitLand knockback and the
 * FlashMob coroutine. Reaching zero health goes through Die, which stops the AI, drops loot and
 * destroys the object. The rigidbody stays kinematic except while a knockback runs. SaveMob writes
 * the id, health, position and chase flag, and LoadMob reads the same order starting after the id.
 */
using System.Collections;
using VoxelPlay;
using UnityEngine;
using System.IO;

public class BasicMob : MonoBehaviour, IDamageable
{
    [Header("Basics")]
    public string mobName = "Mob";
    public string id = "ID";
    public int defaultHealth;
    public bool isNeutral;
    public int experience = 15;

    [Header("Movement")]
    public float moveSpeed = 5f;
    public float rotationSpeed = 120f;

    [Header("Looking")]
    [Tooltip("Radius of look")]
    public float lookSphereCastRadius = 2f;
    public float lookAngle = 60f;
    public float searchingTurnSpeed = 90f;
    public float searchDuration = 15f;

    [Header("Attack")]
    [Tooltip("Attack range aka distance needed to reach to start attack")]
    public float attackRange;
    [Tooltip("Radius where attack registers")]
    public float attackRadius;
    [Tooltip("Time between attacks")]
    public float attackRate;
    public int attackDamage = 2;
    /// <summary>
    /// Local offset from the mob; Attack turns it into a world point with TransformPoint.
    /// </summary>
    public Vector3 attackPosition;
    public ShootArrow arrows;

    [Tooltip("Time to calm down after been hurt")]
    public float freakoutTime = 4f;
    public bool canTakeFallDamage = true;

    [Header("Components")]
    public Rigidbody rigidbody;
    public Collider mobCollider;
    public StateController controller;

    [Header("Audio")]
    public AudioClip[] deathSounds;
    public AudioClip[] hitSounds;
    public AudioClip[] idleSounds;
    public AudioClip[] attackSounds;
    private float idleTimer;

    /// <summary>
    /// -1 marks health as not yet set, and Awake then replaces it with defaultHealth.
    /// </summary>
    protected int health = -1;
    public AudioSource audio;

    [Header("Misc")]
    public LootTable dropLoot;
    public ItemDefinition[] food;
    public SkinnedMeshRenderer mesh;
    public Material defaultMaterial;
    public Material flashMaterial;

    [System.NonSerialized] public bool tookDamage;

    Vector3 attackNormal;
    /// <summary>
    /// Health already moved off -1 before Awake is kept. The first idle sound comes 4 to 15 whole
    /// seconds after spawn, since Random.Range with ints excludes the upper bound.
    /// </summary>
    protected void Awake()
    {
        if (rigidbody)
        {
            rigidbody.isKinematic = true;
        }
        if(health == -1)
        {
            health = defaultHealth;
        }

        if (!mobCollider)
        {
            mobCollider = GetComponentInChildren<Collider>();
        }

        if (arrows)
        {
            arrows.Init();
        }

        idleTimer = Time.time + Random.Range(4, 16);
    }

    /// <summary>
    /// Hits on a dead mob and zero damage are ignored. Negative damage heals, capped at
    /// defaultHealth: health 10, defaultHealth 20 and damage -15 give 25, which is cut to 20. A hit
    /// that reaches zero calls Die and skips the hit sound and flash.
    /// </summary>
    public void Damage(int damage, Element damageElement)
    {
        if (health > 0 && damage != 0)
        {
            health -= damage;

            tookDamage = true;

            if (health >= defaultHealth)
                health = defaultHealth;

            if (health <= 0)
            {
                Die();
            }
            else
            {
                if (hitSounds.Length != 0)
                {
                    audio.clip = hitSounds[Random.Range(0, hitSounds.Length)];
                    audio.Play();
                }

                if (rigidbody)
                {
                    // Sun damage skips knockback and flash. A hit (fall damage included) while a
                    // knockback runs, when the body is not kinematic, starts no second knockback.
                    if (damageElement != Element.Sun)
                    {
                        if (rigidbody.isKinematic)
                            StartCoroutine(HitLand());
                        StartCoroutine(FlashMob());
                    }
                }
            }
        }
    }

    /// <summary>
    /// The push points away from the attacker and upward, because the attacker's point is dropped
    /// to two units below the mob. An attacker at (0,5,0) and a mob at (3,1,0) give attackNormal
    /// (3,2,0).
    /// </summary>
    public virtual void Damage(int damage, Element damageElement, Transform attacker)
    {
        Vector3 normalDir = attacker.position;
        normalDir.y = transform.position.y - 2;
        attackNormal = transform.position - normalDir;

        // attackNormal must be set before this call, because HitLand starts inside it and applies
        // the impulse before its first yield.
        Damage(damage, damageElement);

        // The first attacker becomes the target, and later attackers don't replace it.
        if (!controller.chaseTarget)
        {
            controller.chaseTarget = attacker;
        }

        // The player gets experience when the hit leaves health at zero or below.
        if (health <= 0 && attacker == VoxelPlayEnvironment.instance.player.transform)
        {
            VoxelPlayEnvironment.instance.playerLevel.AddExperience(experience);
        }
    }

    /// <summary>
    /// Shows flashMaterial for half a second, or until the mob dies, then puts defaultMaterial
    /// back.
    /// </summary>
    IEnumerator FlashMob()
    {
        float timer = Time.time + 0.5f;

        if (mesh)
        {
            mesh.material = flashMaterial;
        }

        do
        {
            yield return null;
        } while (health > 0 && timer > Time.time);

        if (mesh)
        {
            mesh.material = defaultMaterial;
        }
    }

    public void Heal(int heal)
    {

    }

    /// <summary>
    /// The death sound plays through PlayClipAtPoint, so it keeps playing after the object is
    /// destroyed 0.1 seconds later.
    /// </summary>
    public void Die()
    {
        MobStarter.RemoveAI(controller);

        if (deathSounds.Length != 0)
        {
            AudioSource.PlayClipAtPoint(deathSounds[Random.Range(0, deathSounds.Length)], transform.position);
        }

        ParticleStarter.instance.SetPartciles(transform.position);
        controller.StopAI();

        if (dropLoot)
        {
            dropLoot.DropLoot(transform.position);
        }

        Destroy(gameObject, 0.1f);
    }

    public int GetHealth()
    {
        return health;
    }

    /// <summary>
    /// Resetting stateTimeElapsed restarts the attack-rate countdown. A mob with arrows shoots at
    /// its chase target. Otherwise every collider on the Mob, Player or Monster layers within
    /// attackRadius of attackPosition is hit.
    /// </summary>
    public void Attack()
    {
        controller.stateTimeElapsed = 0;

        if (arrows)
        {
            arrows.Shoot(transform, transform.TransformPoint(attackPosition), controller.chaseTarget);
        }
        else
        {
            Collider[] colliders = Physics.OverlapSphere(transform.TransformPoint(attackPosition), attackRadius, LayerMask.GetMask("Mob") | LayerMask.GetMask("Player") | LayerMask.GetMask("Monster"));

            if (colliders != null)
            {
                for (int i = 0; i < colliders.Length; i++)
                {
                    // Skips the mob's own collider and any collider with the same tag, so mobs
                    // sharing a tag don't hit each other.
                    if (colliders[i] != mobCollider && !colliders[i].CompareTag(mobCollider.tag))
                    {
                        if (colliders[i].CompareTag("Player"))
                        {
                            // The player takes damage without an attacker. Other targets get this
                            // transform, so they can be knocked back and may target this mob.
                            VoxelPlayEnvironment.instance.player.player.Damage(attackDamage, Element.Normal);
                        }
                        else
                        {
                            colliders[i].GetComponentInParent<IDamageable>()?.Damage(attackDamage, Element.Normal, transform);
                        }
                    }
                }
            }
        }
    }

    public void PlayAttackSounds()
    {
        if(attackSounds.Length != 0)
        {
            audio.clip = attackSounds[Random.Range(0, attackSounds.Length)];
            audio.Play();
        }
    }

    /// <summary>
    /// Knockback lets physics move the mob until the y change between frames drops below 0.0001,
    /// then restores kinematic mode and, if the mob still lives, the AI.
    /// </summary>
    IEnumerator HitLand()
    {
        controller.StopAI();

        rigidbody.isKinematic = false;

        rigidbody.AddForce(attackNormal, ForceMode.Impulse);

        float oldY = transform.position.y;
        float startY = oldY;
        float newY = oldY;

        do
        {
            yield return null;

            oldY = newY;
            newY = transform.position.y;

        } while (Mathf.Abs(oldY - newY) > 0.0001f);

        // A drop of more than 3 units deals the drop height as damage, truncated to an int:
        // falling from 10 to 5.5 deals 4.
        if(startY - newY > 3)
        {
            Damage((int)(startY - newY), Element.Normal);
        }

        rigidbody.isKinematic = true;

        // A mob that died meanwhile keeps its AI stopped.
        if (health > 0)
            controller.RestartAI();
    }

    /// <summary>
    /// Once idleTimer passes, plays a random idle sound and schedules the next one 6 to 19 seconds
    /// later.
    /// </summary>
    public virtual void DoStuff()
    {
        if(Time.time >= idleTimer)
        {
            if (idleSounds.Length != 0)
            {
                audio.clip = idleSounds[Random.Range(0, idleSounds.Length)];
                audio.Play();
            }

            idleTimer = Time.time + Random.Range(6, 20);
        }
    }

    /// <summary>
    /// Only living mobs are written, as id, health, position and whether the player is the chase
    /// target.
    /// </summary>
    public void SaveMob(BinaryWriter bw)
    {
        if (health > 0)
        {
            bw.Write(id);
            bw.Write(health);
            SaveSystem.EncodeVector3Binary(bw, transform.position);
            bw.Write(controller.chaseTarget == VoxelPlayEnvironment.instance.player.transform);
        }
    }

    /// <summary>
    /// Reads health, position and the chase flag, checking for end of stream before each. A stream
    /// already at its end destroys the mob.
    /// </summary>
    public void LoadMob(BinaryReader br)
    {
        if(br.BaseStream.Position != br.BaseStream.Length)
        {
            health = br.ReadInt32();

            if (br.BaseStream.Position != br.BaseStream.Length)
            {
                transform.position = SaveSystem.DecodeVector3Binary(br);

                if (br.BaseStream.Position != br.BaseStream.Length)
                {
                    if (br.ReadBoolean())
                    {
                        controller.chaseTarget = VoxelPlayEnvironment.instance.player.transform;
                    }
                }
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
