/*
 * Drives one enemy that chases the player's transform while it is within range and reachable, and
 * otherwise rests with friction on. Start squares the range, caches components and launches the
 * throw loop; Update picks active or idle each frame and sets the rigidbody velocity directly. The
 * `dead` flag, set only by HitByPlayer (directly or from a water trigger), ends both coroutines'
 * loops, and Dispawn later destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour {
    public enum MovementType { Walk, Jump, Fly, Throw, Swim };
    public MovementType movementType;

    public byte speed = 8;
    public byte jump = 10;
    public byte gravity = 25;
    public float groundCheckDistance = 0.5f;
    public float range = 20;
    public float attackVolume = 0.6f, deathVolume = 0.6f;
    public float deathAnimationTime = 1;

    private Rigidbody body;
    private Vector3 dir;
    private float yVelocity;
    private bool isGrounded;
    public GameObject projectile;

    public LayerMask groundCheckLayers;
    private float activeRange;
    private Transform target;

    private Vector3 startPos;

    public AudioClip attackSound, deathSound;
    public GameObject deathFX;
    public AudioClip explosionSound;

    Animator anim;
    bool lastActive;
    bool dead;
    
    /// <summary>
    /// Bounds of the last box trigger tagged Swim that this swimmer entered; they are used for its
    /// range test and surface height.
    /// </summary>
    Bounds waterBounds;
    private void Start() {
        body = GetComponent<Rigidbody>();
        target = PlayerController.t;
        SetRange(range);
        anim = transform.GetChild(0).GetComponent<Animator>();
        startPos = transform.position;
        body.velocity = Vector3.down;

        if (movementType == MovementType.Throw && projectile != null)
            StartCoroutine(ThrowProjectile());

        SetFricition(true);
    }

    void Update() {
        if (dead || target == null)
            return;

        // Squared distance is compared against the larger activeRange once active, so with range
        // 20 the enemy wakes inside 20 units but stays active out to 25. Ground movers also need
        // the target above their own height minus 2 minus jump, and swimmers need the point one
        // unit below the target inside the water.
        bool active = (transform.position - target.position).sqrMagnitude < (lastActive ? activeRange : range) && (movementType == MovementType.Fly || movementType == MovementType.Swim || transform.position.y - 2 - jump < target.position.y) && (movementType == MovementType.Swim ? waterBounds.Contains(target.position + new Vector3(0, -1)) : true);

        if (active) {
            GroundCheck();

            if (!lastActive) {
                anim.SetBool("active", true);
                StartCoroutine("AttackSound");
                SetFricition(false);
            }

            // Jump enemies hop again on every grounded frame; in the air, yVelocity falls by
            // gravity per second.
            if (isGrounded)
                if (movementType == MovementType.Jump && active)
                    yVelocity = jump;
                else
                    yVelocity = 0;
            else
                yVelocity -= gravity * Time.deltaTime;

            var toTarget = target.position - transform.position;
            // The yaw is taken from the horizontal offset, and the turn is limited to 5 degrees
            // per frame.
            var q = Quaternion.Euler(0, Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg, 0);
            q = Quaternion.RotateTowards(transform.rotation, q, 5);

            // Flyers aim one unit below the target.
            if (movementType == MovementType.Fly)
                dir = (toTarget + Vector3.down).normalized * speed;
            else if (movementType == MovementType.Swim) {
                // A swimmer above the water surface sinks at one unit per second until it is back
                // inside.
                if (transform.position.y > waterBounds.max.y)
                    dir = Vector3.down;
                else
                    dir = toTarget.normalized * speed;
            } else
                dir = q * new Vector3(0, yVelocity, speed) + Vector3.down;

            body.velocity = dir;

            transform.rotation = q;

        } else {
            // On leaving the active state, swimmers are snapped to the water surface and friction
            // is restored so the idle body holds still.
            if (lastActive) {
                anim.SetBool("active", false);
                StopCoroutine("AttackSound");
                if (movementType == MovementType.Swim)
                    transform.position = new Vector3(transform.position.x, waterBounds.max.y, transform.position.z);
                SetFricition(true);
            }

            // Because gravity is a byte, this is true for any nonzero value.
            if (gravity >= 0.1f)
                body.velocity = Vector3.down * 4;
            else
                body.velocity = Vector3.zero;
        }

        lastActive = active;
    }

    /// <summary>
    /// Started by name so StopCoroutine("AttackSound") can stop it; the integer Random.Range waits
    /// 2 to 5 whole seconds.
    /// </summary>
    IEnumerator AttackSound() {
        while (!dead) {
            GameManager.instance.CreateSound(attackSound, transform.position, 80, 120, attackVolume);

            yield return new WaitForSeconds(Random.Range(2, 6));
        }
    }

    /// <summary>
    /// Runs from Start for the enemy's whole life and only throws while active; the jump value
    /// doubles as the interval in seconds.
    /// </summary>
    IEnumerator ThrowProjectile() {
        while (!dead) {
            if (lastActive) {
                Instantiate(projectile, transform.position + Vector3.up, Quaternion.LookRotation(PlayerController.t.position - transform.position));
                anim.SetTrigger("throw");
            }
            
            yield return new WaitForSeconds(jump);
        }
    }

    void GroundCheck() {
        isGrounded = Physics.Raycast(transform.position, Vector3.down, out _, groundCheckDistance, groundCheckLayers, QueryTriggerInteraction.Ignore);
    }

    /// <summary>
    /// Repeated hits are ignored. Every child collider is disabled and only the root one is
    /// re-enabled, so the body still lands, but it no longer touches the target. Disabling the
    /// component stops Update, while the queued Invoke still fires.
    /// </summary>
    public void HitByPlayer() {
        if (dead)
            return;

        dead = true;

        if (deathSound != null)
            GameManager.instance.CreateSound(deathSound, transform.position, 90, 130, deathVolume);

        anim.SetBool("dead", true);

        foreach (Collider c in this.gameObject.GetComponentsInChildren<Collider>())
            c.enabled = false;
        GetComponent<Collider>().enabled = true;
        if (target.GetComponent<Collider>() != null)
            Physics.IgnoreCollision(GetComponent<Collider>(), target.GetComponent<Collider>());

        body.velocity = Vector3.down * 20;

        Invoke("Dispawn", deathAnimationTime);
        enabled = false;
    }

    /// <summary>
    /// Non-swimmers die on entering water.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Swim")) {
            if (movementType == MovementType.Swim)
                waterBounds = other.GetComponent<BoxCollider>().bounds;
            else
                HitByPlayer();
        }
    }

    void Dispawn() {
        Instantiate(deathFX, transform.position + Vector3.up, Quaternion.identity);
        GameManager.instance.CreateSound(explosionSound, transform.position, 90, 110, 0.8f, 50);
        Destroy(this.gameObject);
    }

    public void ResetPos() {
        transform.position = startPos;
    }

    /// <summary>
    /// A range of 20 stores 400 in range and 625 in activeRange, both squared for comparison with
    /// sqrMagnitude.
    /// </summary>
    public void SetRange(float newRange) {
        activeRange = newRange + 5;
        range = newRange * newRange;
        activeRange *= activeRange;
    }

    /// <summary>
    /// Friction is on while idle so the enemy holds its place; it is off while chasing so the enemy
    /// slides along surfaces.
    /// </summary>
    void SetFricition(bool friction) {
        if (this.GetComponent<CapsuleCollider>() != null) {
            this.GetComponent<CapsuleCollider>().material.staticFriction = friction ? 1 : 0;
            this.GetComponent<CapsuleCollider>().material.frictionCombine = friction ? PhysicMaterialCombine.Maximum : PhysicMaterialCombine.Minimum;
        }
    }

    public void SetTarget(Transform newTarget) {
        target = newTarget;
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = new Color(0.5f, 0, 1);
        // While playing, range holds a squared value, so its root is drawn.
        Gizmos.DrawWireSphere(transform.position, Application.isPlaying ? Mathf.Sqrt(range) : range);
    }
}
