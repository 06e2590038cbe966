/*
 * A boss stays hidden and inert until the player touches its trigger, then plays a queue of start
 * cinematics and, once CinematicManager stops running, chases the player with Rigidbody velocity.
 * Update steers and moves the boss and launches the NearAttack or GroundAttack coroutines. The
 * shared fields currentAttack, hitAnim and paused decide whether it moves, turns, plays footsteps
 * or lets an attack finish. Each GuardianBlock contact costs one health and starts HitAnim, and at
 * zero health DeathCinematic spawns a key, enables the bridge and destroys the boss. Ground
 * attacks are timed from attackSequence, whose index advances only when a ground attack completes.
 */
using UnityEngine;
using System.Collections;

public class GuardianBoss : MonoBehaviour
{
    float speed = 3.5f;
    float rotSpeed = 1.5f;
    byte health = 3;
    Rigidbody body;
    Vector3 dir;
    Transform target;
    Animator anim;
    public GameObject groundAttackPrefab;
    float nextGroundAttack;
    GameObject groundAttack;
    public AudioClip hammerSound;
    float nextNearAttack;
    bool hitAnim;
    /// <summary>
    /// 0 means chasing, 1 a ground attack and 2 a near attack; Update stops the body unless this is
    /// 0, and freezes rotation only while it is 1.
    /// </summary>
    int currentAttack;
    [HideInInspector]
    public bool activated;
    bool paused;
    bool isInCinematic;
    /// <summary>
    /// Delays in seconds before the next ground attack, since each is added to Time.time;
    /// sequenceIndex wraps to 0 after the last entry, so the first attack comes 5 s after
    /// StartBoss.
    /// </summary>
    byte[] attackSequence = new byte[] { 5, 3, 5, 4, 2, 5, 3, 4, 6, 1, 4, 5 };
    byte sequenceIndex;
    public AudioClip footstepSound;
    public Cinematic[] startCinematics;
    public Cinematic deathCinematic;

    public GameObject keyPrefab;
    public GameObject minionPrefab;
    public GameObject bridge;

    /// <summary>
    /// ResumeBoss snaps the boss back here and puts the player 20 units forward and 1 up from it.
    /// </summary>
    Vector3 startPos;

    void Start()
    {
        Debug.Log("组件GuardianBoss-------Start()");
        body = GetComponent<Rigidbody>();
        // Stays off until StartBoss; HitAnim also turns it off for its 3 s stagger.
        GetComponent<CapsuleCollider>().enabled = false;
        target = PlayerController.t;
        anim = transform.GetChild(0).GetComponent<Animator>();
        anim.enabled = false;
        transform.GetChild(0).gameObject.SetActive(false); //disable model
        transform.GetChild(1).gameObject.SetActive(false); //disable fx
        startPos = transform.position;
    }

    void Update()
    {
        // isInCinematic is set only by the player trigger, so the boss starts on the first frame
        // after that when the cinematic manager reports it has finished.
        if (isInCinematic && !CinematicManager.instance.isRunning)
        {
            StartBoss();
        }
        if (activated && !paused)
        {
            Vector3 relativePos = target.position - transform.position;
            // Atan2(x, z) gives the yaw toward the player on the horizontal plane only, and
            // RotateTowards then limits the turn to 1.5 degrees per frame.
            Quaternion lookRotation = Quaternion.Euler(0, Mathf.Atan2(relativePos.x, relativePos.z) * Mathf.Rad2Deg, 0);
            lookRotation = Quaternion.RotateTowards(transform.rotation, lookRotation, rotSpeed);
            // Forward speed plus a constant -2 downward, rotated into world space; facing +Z at
            // speed 3.5 this is (0, -2, 3.5).
            dir = lookRotation * new Vector3(0, -2f, speed);
            if (currentAttack == 0 && !hitAnim)
            {
                body.velocity = dir;
                // Starting NearAttack sets currentAttack to 2 before its first yield, so if both
                // attacks are due in the same frame GroundAttack sees a nonzero value and exits.
                if ((target.position - transform.position).sqrMagnitude < 200f && nextNearAttack < Time.time) //15m
                {
                    StartCoroutine(NearAttack());
                }
                if (Time.time > nextGroundAttack)
                {
                    StartCoroutine(GroundAttack());
                }
            }
            else
            {
                body.velocity = Vector3.zero;
            }

            // Keeping rotation fixed during a ground attack makes the shockwave, spawned 15 units
            // along transform.forward, land where the boss faced at wind-up.
            if (currentAttack != 1 && !hitAnim)
            { //rotate towards target
                transform.rotation = lookRotation;
            }
            // This runs in every active frame whatever the attack state, so a player who stays
            // this close is launched again each frame.
            if ((target.position - transform.position).sqrMagnitude < 40f) //6.32m
            {
                KnockbackPlayer();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // activated stays false until StartBoss, so a player contact during the intro cinematic
        // starts the intro again.
        if (!activated && other.CompareTag("Player"))
        {
            isInCinematic = true;
            transform.GetChild(0).gameObject.SetActive(true); //wake up model
            transform.GetChild(1).gameObject.SetActive(true); //wake up fx
            PlayerController.instance.StopVelocity();
            PlayerController.t.position = transform.position + new Vector3(0, 25, 35);
            transform.Find("Enable Trigger").gameObject.SetActive(false);
            GameManager.instance.SwitchMusic(0);
            CinematicManager.instance.StartCinematicQueue(startCinematics);
            anim.enabled = true;
            Destroy(GameObject.Find("Tomb")); //destroy boss tomb fx
            GameObject.Find("Boss Spawn Particles").GetComponent<ParticleSystem>().Play();
            Camera.main.GetComponent<CameraController>().ShakeScreen(1, 2);
            GameManager.instance.ShowBossName("守护者", 0.5f);
            Invoke("WakeUpAnim", 2f);
        }
        else if (other.CompareTag("GuardianBlock"))
        {
            // During the 3 s stagger further blocks are ignored, so each stagger costs exactly one
            // health.
            if (!hitAnim)
            {
                health--;
                // After the decrement, 2 gives speed 4, 1 gives 4.5 and 0 falls to the default 4.
                switch (health)
                {
                    default:
                        speed = 4f;
                        break;
                    case 1:
                        speed = 4.5f;
                        break;
                }
                StartCoroutine(HitAnim());
                if (health == 0)
                {
                    // This fires while HitAnim is still in its 3 s wait, and DeathCinematic's
                    // StopAllCoroutines ends it before any minions spawn.
                    Invoke("DeathCinematic", 1f);
                }
            }
        }
    }

    void StartBoss()
    {
        isInCinematic = false;
        activated = true;
        GetComponent<CapsuleCollider>().enabled = true;
        nextGroundAttack = Time.time + attackSequence[sequenceIndex];
        GameManager.instance.SwitchMusic(2);

        //set camera
        Camera.main.GetComponent<CameraController>().focusTarget = transform.Find("Focus Point");
        Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Focus;
        Camera.main.GetComponent<CameraController>().focusMultiplier = 1.5f;

        StartCoroutine(FootstepSound());
    }

    void DeathCinematic()
    {
        Debug.Log("组件GuardianBoss-------DeathCinematic()");
        //stop attacks
        StopAllCoroutines();
        Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Free;
        CinematicManager.instance.StartCinematic(deathCinematic);
        Camera.main.transform.LookAt(transform);

        bridge.SetActive(true); //root bridge object
        // The key appears 1 unit above the boss with id 16.
        GameObject tempKey = Instantiate(keyPrefab, transform.position + Vector3.up, Quaternion.identity);
        tempKey.GetComponent<Collectible>().keyID = 16; //set key id
        // sharedMaterial changes the material asset itself, so every renderer using it turns
        // white.
        transform.GetChild(0).GetChild(0).GetComponent<Renderer>().sharedMaterial.color = Color.white; //make sure guardian is visible
        GameManager.instance.SwitchMusic(1);
        GameObject.Find("Boss Spawn Particles").transform.position = transform.position;
        GameObject.Find("Boss Spawn Particles").GetComponent<ParticleSystem>().Play();
        Destroy(GameObject.Find("Boss Spawn Particles"), 2f);
        // The particles outlive the boss by 2 s so their burst can play at the death position.
        Destroy(gameObject);
    }

    /// <summary>
    /// Clearing currentAttack makes a pending GroundAttack skip its own reset. After 3 s the ground
    /// timer restarts from the current index and three minions spawn about 5 units out, roughly 120
    /// degrees apart.
    /// </summary>
    IEnumerator HitAnim()
    {
        hitAnim = true;
        currentAttack = 0;
        GetComponent<CapsuleCollider>().enabled = false;
        anim.SetInteger("attack", 0);
        anim.SetTrigger("hit");
        yield return new WaitForSeconds(3f);
        nextGroundAttack = Time.time + attackSequence[sequenceIndex];
        GetComponent<CapsuleCollider>().enabled = true;
        hitAnim = false;
        SpawnMinion(new Vector3(5, 0, 0));
        SpawnMinion(new Vector3(-2.5f, 0, 4.5f));
        SpawnMinion(new Vector3(-2.5f, 0, -4.5f));
        // The footstep loop ended when hitAnim was set, so it must be started again.
        StartCoroutine(FootstepSound());
    }

    IEnumerator NearAttack()
    {
        if (currentAttack == 0)
        {
            currentAttack = 2;
            anim.SetInteger("attack", 2);
            yield return new WaitForSeconds(2.5f);
            // The next ground attack is rescheduled without advancing sequenceIndex.
            nextGroundAttack = Time.time + attackSequence[sequenceIndex];
            anim.SetInteger("attack", 0);
            nextNearAttack = Time.time + 1f;
            currentAttack = 0;
            StartCoroutine(FootstepSound());
        }
    }

    IEnumerator GroundAttack()
    {
        if (currentAttack == 0)
        {
            currentAttack = 1;
            anim.SetInteger("attack", 1);
            // For these 3 s Update holds velocity at zero and rotation fixed.
            yield return new WaitForSeconds(3f);
            // If the boss was hit or paused during the 3 s wind-up, the shockwave is cancelled, but
            // the sequence still advances.
            if (!hitAnim && !paused)
            {
                Camera.main.GetComponent<CameraController>().ShakeScreen(1, 1.5f);
                StartCoroutine("GroundAttackCollider");
                GameManager.instance.Create2DSound(hammerSound, 90, 110, 1f, false);
            }
            yield return new WaitForSeconds(1f);
            // Index 11 wraps to 0.
            sequenceIndex++;
            if (sequenceIndex >= attackSequence.Length)
            {
                sequenceIndex = 0;
            }
            nextGroundAttack = Time.time + attackSequence[sequenceIndex];
            // A hit or a resume has already cleared this attack, and another may have begun since.
            if (currentAttack == 1)
            {
                anim.SetInteger("attack", 0);
                currentAttack = 0;
                StartCoroutine(FootstepSound());
            }
        }
    }

    IEnumerator GroundAttackCollider()
    {
        groundAttack = Instantiate(groundAttackPrefab, transform.position + transform.forward * 15, Quaternion.Euler(90, 0, 0));
        SphereCollider col = groundAttack.GetComponent<SphereCollider>();
        float attackEndTime = Time.time + 5;
        float attackSize = 2f;
        while (Time.time < attackEndTime)
        {
            // The radius grows by 20 units per second from 2, reaching about 102 after 5 s.
            attackSize += Time.deltaTime * 20;
            col.radius = attackSize;
            // The collider is live only while the player is less than 2 units above the wave and
            // farther than radius - 2 from its centre, so only the outer 2-unit band hits. At
            // radius 10 a player 9 away is hit but one 7 away is not, and jumping over the band
            // avoids it.
            col.enabled = (target.position.y - groundAttack.transform.position.y < 2) && ((target.position - groundAttack.transform.position).sqrMagnitude > (attackSize - 2) * (attackSize - 2));
            yield return new WaitForEndOfFrame();
        }
        Destroy(groundAttack);
    }

    IEnumerator FootstepSound()
    {
        //loop while not attacking or paused
        while (!hitAnim && currentAttack == 0 && !paused)
        {
            GameManager.instance.Create2DSound(footstepSound, 90, 110, 1.0f, false);
            Camera.main.GetComponent<CameraController>().ShakeScreen(0.2f, 0.4f);
            yield return new WaitForSeconds(1.5f);
        }
    }

    void SpawnMinion(Vector3 pos)
    {
        GameObject tempMinion = Instantiate(minionPrefab, transform.position + pos, Quaternion.identity);
        tempMinion.GetComponent<Enemy>().SetRange(400);
        tempMinion.GetComponent<Enemy>().speed = 8;
    }

    void KnockbackPlayer()
    {
        // The push is horizontal, normalized to 25, plus 20 upward; a player directly above gets a
        // zero horizontal part.
        Vector2 dir = new Vector2(PlayerController.t.position.x, PlayerController.t.position.z) - new Vector2(transform.position.x, transform.position.z);
        dir = dir.normalized * 25;
        PlayerController.instance.SetDash(new Vector3(dir.x, 20, dir.y));
    }

    void WakeUpAnim()
    {
        anim.SetBool("activated", true);
    }

    public void PauseBoss()
    {
        Debug.Log("组件GuardianBoss-------PauseBoss()");
        paused = true;
        anim.SetInteger("attack", 0);
        // Stopping by name works because GroundAttackCollider was started with its string name.
        StopCoroutine("GroundAttackCollider");
        if (groundAttack != null)
        {
            Destroy(groundAttack);
        }
    }

    public void ResumeBoss()
    {
        Debug.Log("组件GuardianBoss-------ResumeBoss()");
        paused = false;
        // Clearing currentAttack makes a GroundAttack still waiting skip its end-of-attack reset.
        currentAttack = 0;
        nextGroundAttack = Time.time + attackSequence[sequenceIndex];
        transform.position = startPos;
        transform.rotation = Quaternion.identity;
        PlayerController.t.position = startPos + Vector3.forward * 20 + Vector3.up;
        GameManager.instance.SwitchMusic(1);
    }
}
