/*
 * Runs a bee boss fight that stays hidden until the player enters its trigger. That starts a
 * cinematic queue, and Update polls until the queue ends, then calls StartBoss, which reveals the
 * boss and starts the NextAttack loop. The loop runs two platform attacks and then a charge,
 * repeating, while Update turns the boss toward the player, raises the lava, knocks back a player
 * who comes close and steers the camera. GuardianBlock hits lower health, and at zero health or
 * after 25 attacks DeathCinematic hands over to HiveBossCinematic and destroys the boss. PauseBoss
 * and ResumeBoss switch the shared paused flag.
 */
using UnityEngine;
using System.Collections;

public class BeeBoss : MonoBehaviour
{
    private Rigidbody body;
    private Vector3 dir;
    private Transform target;
    private Animator anim;
    public Transform arena;
    public Transform lava;
    public GameObject destroyPlatform;
    public GameObject groundAttackPrefab;
    private GameObject groundAttack;
    public GameObject targetAnimation;
    public Transform focusPoint;
    public Transform chargeLine;
    public GameObject spawnParticles;

    /// <summary>
    /// True from StartBoss onward; the Update fight logic and the player trigger check both depend
    /// on it.
    /// </summary>
    [HideInInspector] public bool activated = false;
    private bool paused = false;
    /// <summary>
    /// Set when the player triggers the intro and cleared by StartBoss; Update polls it each frame.
    /// </summary>
    private bool isInCinematic = false;

    public Cinematic[] startCinematics;
    float speed = 3.5f;
    float rotSpeed = 1.5f;
    /// <summary>
    /// Number of GuardianBlock hits the boss can take.
    /// </summary>
    byte health = 3;
    /// <summary>
    /// Counts finished attacks; it picks the pattern, adds the ground wave and double charges, and
    /// ends the fight at 25.
    /// </summary>
    private int attackCount = 0;

    /// <summary>
    /// Cleared during a charge so the camera follows only the player.
    /// </summary>
    private bool cameraOnBoss = true;

    private void Start()
    {
        Debug.Log("组件BeeBoss--------Start()");
        body = GetComponent<Rigidbody>();
        target = PlayerController.t;
        anim = transform.GetChild(0).GetComponent<Animator>();
        // The animator stays off until the player triggers the intro.
        anim.enabled = false;
        chargeLine.gameObject.SetActive(false);
        // The collider and both visual children stay hidden until StartBoss, so the boss cannot be
        // hit or knock the player back before then.
        GetComponent<CapsuleCollider>().enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);
    }

    private void Update()
    {
        if (isInCinematic && !CinematicManager.instance.isRunning)
        {
            StartBoss();
        }
        if (activated && !paused)
        {
            // Look at target
            Vector3 dir = target.position - transform.position;
            // Rotates only around y; Atan2(x, z) gives the heading measured from the +z axis.
            Quaternion rot = Quaternion.Euler(0f, Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, 0f);
            // Turns at most 1.5 degrees per frame, not scaled by frame time.
            rot = Quaternion.RotateTowards(transform.rotation, rot, rotSpeed);
            transform.rotation = rot;
            // Lava moving
            lava.position += Vector3.up * 0.2f * Time.deltaTime;
            // Player damaging
            if (Vector3.SqrMagnitude(target.position - transform.position) < 25f)
            {
                // Fires when the player is within 5 units, since 25 is a squared distance.
                KnockbackPlayer();
            }
            // Camera
            Vector3 camPos;
            Vector3 camFocus;
            // Keeps the framed two-shot unless a charge is under way or the player is more than 20
            // units past the boss along z.
            if (cameraOnBoss && transform.position.z - target.position.z > -20f)
            {
                float dist = Mathf.Min(Vector3.Distance(target.position, transform.position), 20f);
                float xOffset = target.position.x - 250f;
                // For example, at distance 10 with the player at x 260, the camera sits at (255,
                // 18, player z minus 25).
                camPos = new Vector3(250f + xOffset * 0.5f, 15f + dist * 0.3f, target.position.z - 20f - dist * 0.5f);
                camFocus = (target.position + transform.position) / 2f;
            }
            else
            {
                camPos = target.position + new Vector3(0f, 20f, -20f);
                camFocus = target.position;
            }
            // Lerping by twice the frame time eases the camera and focus point toward their goals
            // instead of snapping.
            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, camPos, Time.deltaTime * 2f);
            focusPoint.position = Vector3.Lerp(focusPoint.position, camFocus, Time.deltaTime * 2f);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!activated && other.CompareTag("Player"))
        {
            isInCinematic = true;
            PlayerController.instance.StopVelocity();
            // Moves the player to (250, 0, 0), the arena center used by the charge circle and
            // camera.
            target.position = new Vector3(250f, 0f, 0f);
            GameManager.instance.SwitchMusic(0);
            CinematicManager.instance.StartCinematicQueue(startCinematics);
            anim.enabled = true;
        }
        else if (other.CompareTag("GuardianBlock"))
        {
            health--;
            // Health 2 gives speed 4 and health 1 gives 4.5.
            speed = (health == 1) ? 4.5f : 4f;
            if (health == 0)
            {
                // Waits one second before the death handover.
                Invoke("DeathCinematic", 1f);
            }
        }
    }

    private void StartBoss()
    {
        Debug.Log("组件BeeBoss--------StartBoss()");
        isInCinematic = false;
        activated = true;
        GameManager.instance.SwitchMusic(2);
        Camera.main.GetComponent<CameraController>().focusTarget = focusPoint;
        Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.FixedFocus;
        GetComponent<CapsuleCollider>().enabled = true;
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(true);
        // Both intro objects must exist, since Destroy is called on what Find returns.
        Destroy(transform.Find("Cinematic").gameObject);
        Destroy(GameObject.Find("Level/Boss 1/Begining").gameObject);
        spawnParticles.GetComponent<ParticleSystem>().Play();
        Destroy(spawnParticles, 3f);
        StartCoroutine(NextAttack());
    }

    private IEnumerator NextAttack()
    {
        Debug.Log("组件BeeBoss--------NextAttack()");
        yield return new WaitForSeconds(0.5f);
        while (true)
        {
            yield return new WaitForSeconds(1f);
            // While the fight is paused the loop idles, so ResumeBoss has only to clear the flag.
            if (paused) continue;
            // The pattern by count is: 0 and 1 platform attacks, 2 a charge, 3 and 4 platform
            // attacks, 5 a charge. From count 14, each charge turn charges twice.
            if (attackCount % 3 != 2)
            {
                yield return StartCoroutine(DestroyPlatformAttack());
            }
            else
            {
                yield return StartCoroutine(ChargeAttack());
                if (attackCount > 12)
                {
                    yield return StartCoroutine(ChargeAttack());
                }
            }
            attackCount++;
            if (attackCount >= 25)
            {
                DeathCinematic();
            }
        }
    }

    private IEnumerator DestroyPlatformAttack()
    {
        // Move to center
        yield return StartCoroutine(Move(transform.position + Vector3.up * 5f, 1f));
        // Target nearest platform
        Transform targetPlatform = FindNearestPlatform();
        // The indicator appears on the chosen platform before the boss dives.
        Instantiate(targetAnimation, targetPlatform.position + Vector3.up * 0.1f, Quaternion.identity); // Targeting indicator
        anim.SetBool("active", true);
        // pow squares progress, so the dive starts slowly and speeds up.
        yield return StartCoroutine(Move(targetPlatform.position, 1f, true));
        anim.SetBool("active", false);
        Instantiate(destroyPlatform, targetPlatform.position, Quaternion.identity); // Destroy platforms particle
        Destroy(targetPlatform.gameObject);
        Camera.main.GetComponent<CameraController>().ShakeScreen(2f, 1.5f);
        // A spreading ground wave follows each platform attack once the count passes 8.
        if (attackCount > 8)
        {
            StartCoroutine(GroundAttackCollider());
        }
    }

    private IEnumerator ChargeAttack()
    {
        cameraOnBoss = false;
        // With the collider off, KnockbackPlayer returns early, so repositioning neither hurts nor
        // can be hit.
        GetComponent<CapsuleCollider>().enabled = false; // Invincible
        // Move to a random destination
        float angle = Random.Range(0, 628) / 100f;
        yield return StartCoroutine(Move(new Vector3(250f + 55f * FastMath.Cos(angle), 0f, 55f * FastMath.Sin(angle)), 1f));
        GetComponent<CapsuleCollider>().enabled = true;
        Vector3 dir = (target.position - transform.position).normalized;
        // The boss charges 25 units past the player's position.
        float dist = Vector3.Distance(target.position, transform.position) + 25f; // 25 is the distance that the center of the line is from the boss
        float chargeLineAngle = (Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg) - 90f;
        chargeLine.gameObject.SetActive(true);
        // The warning line sits at the midpoint between boss and player, shifted 20 units along
        // the charge direction.
        chargeLine.position = new Vector3((target.position.x + transform.position.x) / 2f + dir.x * 20f, 0.1f, (target.position.z + transform.position.z) / 2f + dir.z * 20f);
        chargeLine.eulerAngles = new Vector3(90f, chargeLineAngle, 0f);
        chargeLine.localScale = new Vector3(dist, 5f, 1f);
        anim.SetBool("active", true);
        yield return StartCoroutine(Move(new Vector3(transform.position.x + dir.x * dist, 0f, transform.position.z + dir.z * dist), 1.5f));
        anim.SetBool("active", false);
        chargeLine.gameObject.SetActive(false);
        cameraOnBoss = true;
    }

    private IEnumerator Move(Vector3 target, float duration, bool pow = false)
    {
        float endTime = Time.time + duration;
        Vector3 startPos = transform.position;
        while (Time.time < endTime)
        {
            // u runs from 0 at the start to nearly 1 at endTime.
            float u = 1 - (endTime - Time.time) / duration;
            u = pow ? Mathf.Pow(u, 2f) : u;
            transform.position = Vector3.Lerp(startPos, target, u);
            yield return new WaitForEndOfFrame();
        }
    }

    public Transform FindNearestPlatform()
    {
        // Squared distance, so only platforms within about 224 units can replace the default index
        // 0.
        float minDist = 50000f;
        int nearestPlatformId = 0;
        for (int i = 0; i < arena.childCount; i++)
        {
            float dist = Vector3.SqrMagnitude(target.position - arena.GetChild(i).position);
            if (dist < minDist)
            {
                nearestPlatformId = i;
                minDist = dist;
            }

        }
        return arena.GetChild(nearestPlatformId);
    }

    private IEnumerator GroundAttackCollider()
    {
        groundAttack = Instantiate(groundAttackPrefab, transform.position, Quaternion.Euler(90f, 0f, 0f));
        SphereCollider coll = groundAttack.GetComponent<SphereCollider>();
        float endTime = Time.time + 2f;
        float radius = 2f;
        while (Time.time < endTime)
        {
            // The radius grows 20 units per second, from 2 to about 42 over two seconds.
            radius += Time.deltaTime * 20f;
            coll.radius = radius;
            // The collider is on only while the player is less than 2 units above the wave and
            // outside its inner 2-unit band, so jumping over the ring avoids it.
            coll.enabled = ((target.position.y - groundAttack.transform.position.y < 2f && Vector3.Distance(target.position, groundAttack.transform.position) > (radius - 2f)));
            yield return new WaitForEndOfFrame();
        }
        Destroy(groundAttack);
    }

    private void DeathCinematic()
    {
        Debug.Log("组件BeeBoss--------DeathCinematic()");
        // Stops the attack loop and any running move or wave coroutine before handing over.
        StopAllCoroutines();
        FindObjectOfType<HiveBossCinematic>().Phase1End();
        Destroy(groundAttack);
        Destroy(gameObject);
    }

    private void KnockbackPlayer()
    {
        if (!GetComponent<CapsuleCollider>().enabled)
        {
            return;
        }
        // Player damaging
        Vector2 dir = (new Vector2(PlayerController.t.position.x, PlayerController.t.position.z) - new Vector2(transform.position.x, transform.position.z)).normalized;
        // Pushes the player 25 units per axis away from the boss on the ground plane and 20 up.
        PlayerController.instance.SetDash(new Vector3(dir.x * 25f, 20f, dir.y * 25f));
    }
    public void PauseBoss()
    {
        Debug.Log("组件BeeBoss--------PauseBoss()");
        paused = true;
        // Only sets the flag; the NextAttack loop checks it each second and idles while it is set.
        anim.SetInteger("attack", 0);
    }

    public void ResumeBoss()
    {
        Debug.Log("组件BeeBoss--------ResumeBoss()");
        paused = false;
        // Restarts track 1, not the boss track 2 set by StartBoss.
        GameManager.instance.SwitchMusic(1);
    }
}
