/*
 * Moves the camera each frame according to its mode. In Wait it only applies shake. Fixed and
 * FixedFocus only turn the camera toward the player or the focus target. Focus places the camera
 * behind the player, facing the target. Free orbits the player using touch drag, automatic
 * recentring and vehicle steering. Focus and Free pull the camera in front of walls through
 * WallCheck; every non-Wait frame then applies shake and toggles the water filter. Other scripts
 * switch mode and call SetCameraPos, CenterCamera or ShakeScreen, which act on the targetRot and
 * shake state that Update reads.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public enum CameraMode { Free, Fixed, Focus, Wait, FixedFocus }
    public CameraMode mode;
    /// <summary>
    /// Scales focusOffset in Focus mode.
    /// </summary>
    public float focusMultiplier = 1;
    public static float cameraDragSensitivity = 1f;
    public Transform player;
    public Transform focusTarget;
    public LayerMask wallCheckLayers;
    /// <summary>
    /// At multiplier 1 this puts the camera 2 units up and 6 units back, in a frame that faces the
    /// focus target.
    /// </summary>
    Vector3 focusOffset = new Vector3(0, 2, -6);
    float maxDistance = 8;
    float minDistance = 1;
    /// <summary>
    /// Time of the last drag. Starting at -2 makes lastCameraMove + 2 &lt; Time.time true from the
    /// first frame, so recentring begins at once.
    /// </summary>
    float lastCameraMove = -2;
    float vehicleDir;
    Vector3 playerDir;
    float shakeDuration, shakeEnd, shakeAmplitude;
    Vector3 lastShakeMove;
    bool centeringCamera;
    Quaternion lastRotation;
    Vector3 startPos;
    /// <summary>
    /// x is the orbit yaw and y the pitch, in degrees; Free mode builds its offset from
    /// Quaternion.Euler(y, x, 0).
    /// </summary>
    Vector2 targetRot;
    /// <summary>
    /// Smoothed steering input that biases yaw while driving; it is reused as roll under gyro
    /// controls.
    /// </summary>
    float vehicleCameraAngle;
    public static bool invertCamera = false;

    void Start()
    {
        startPos = transform.position;
        // Yaw is seeded from the camera's placed rotation so the first Free frame does not snap;
        // pitch starts at the default of 20.
        targetRot.x = transform.eulerAngles.y;
        targetRot.y = 20;
    }

    void Update()
    {
        if (mode == CameraMode.Wait)
        {
            Shake();
            return;
        }

        if (mode == CameraMode.Fixed)
            transform.LookAt(player);

        if (mode == CameraMode.Focus)
        {
            // The player-to-target direction is flattened, so focusOffset turns only about the
            // vertical axis. For example, a target due +x of the player turns (0,2,-6) into
            // (-6,2,0), which puts the camera on the side away from the target.
            transform.position = player.position + Quaternion.LookRotation(new Vector3(focusTarget.position.x - player.position.x, 0, focusTarget.position.z - player.position.z)) * focusOffset * focusMultiplier;
            // WallCheck runs before LookAt so the look direction is computed from the corrected
            // position.
            WallCheck();
            transform.LookAt(focusTarget);
        }

        if (mode == CameraMode.FixedFocus)
        {
            transform.LookAt(focusTarget);
        }

        if (mode == CameraMode.Free)
        {
            bool inVehicle = PlayerController.instance.inVehicle;
            // In a vehicle, velocity is read from the Rigidbody on the player's parent.
            Rigidbody rigidbody = !inVehicle ? player.GetComponent<Rigidbody>() : player.parent.GetComponent<Rigidbody>();
            Vector3 wantedPos = player.position + new Vector3(0, 0.7f, 0);
            float followSpeed = 8;

            float magnitude = new Vector2(rigidbody.velocity.x, rigidbody.velocity.z).magnitude;
            // On foot, speed only drives auto-rotation while the joystick is pushed sideways past
            // 0.25, so moving straight ahead or back leaves the yaw alone.
            magnitude = Mathf.Abs(Joystick.input.x) > 0.25f || inVehicle ? magnitude : 0;

            if (TouchButton.cameraDrag != Vector2.zero)
            {
                targetRot.x += TouchButton.cameraDrag.x * cameraDragSensitivity * (!invertCamera ? 1 : -1);
                // Pitch is clamped to -50..70 degrees. Both axes flip sign when invertCamera is
                // set, and dragging raises the follow speed to 12.
                targetRot.y = Mathf.Clamp(targetRot.y - TouchButton.cameraDrag.y * cameraDragSensitivity * (!invertCamera ? 1 : -1), -50, 70);
                followSpeed = 12;
                lastCameraMove = Time.time;
            }
            else if (lastCameraMove + 2 < Time.time)
            {
                // Recentring starts only after 2 seconds without a drag, and pitch snaps back to
                // 20.
                targetRot.y = 20;
                if (inVehicle)
                {
                    // The keyboard axis is used unless its magnitude is under 0.1; below that,
                    // touch steering takes over.
                    float steerInput = Mathf.Abs(Input.GetAxis("Horizontal")) < 0.1f ? TouchButton.vehicleDir.x : Input.GetAxis("Horizontal");
                    vehicleCameraAngle = Mathf.Lerp(vehicleCameraAngle, steerInput, Time.deltaTime * 2);
                    // Yaw turns toward sideways motion and toward steering, scaled by speed. At
                    // speed 10 with full steer, the steering term alone adds up to 4 degrees per
                    // frame.
                    targetRot.x += Vector3.Dot(transform.right, rigidbody.velocity.normalized) * magnitude * 0.4f + vehicleCameraAngle * magnitude * 0.4f;
                }
                else
                {
                    float angle = Vector3.Dot(transform.forward, -player.right);
                    // angle is the dot of the camera's forward with the player's left, in -1..1.
                    // Squaring it while keeping its sign softens small offsets: angle 0.5 at speed
                    // 4 adds 0.5² × 4 × 0.25 = 0.25 degrees per frame.
                    targetRot.x += Mathf.Sign(angle) * Mathf.Pow(angle, 2) * magnitude * 0.25f;
                }
            }

            // While TouchButton._camera is set, the orbit is reset behind the player every frame.
            if (TouchButton._camera)
                CenterCamera();

            Vector3 wantedCameraPos = wantedPos + Quaternion.Euler(targetRot.y, targetRot.x, 0) * new Vector3(0, 0, -6);
            // In a vehicle the position snaps with no smoothing.
            if (inVehicle)
                transform.position = wantedCameraPos;
            else
                transform.position = Vector3.Lerp(transform.position, wantedCameraPos, Time.deltaTime * followSpeed);

            WallCheck();
            // The look-ahead eases toward 2 units along the velocity once sqrMagnitude exceeds 10
            // (a speed of about 3.16), and toward zero otherwise.
            playerDir = Vector3.Lerp(playerDir, rigidbody.velocity.sqrMagnitude > 10 ? rigidbody.velocity.normalized * 2 : Vector3.zero, Time.deltaTime);
            Vector3 direction = transform.position - wantedPos;
            // If the camera ends up within 1 unit of the pivot, the look-ahead is dropped and the
            // camera looks straight at the pivot.
            if (direction.sqrMagnitude < 1)
                playerDir = Vector3.zero;

            transform.LookAt(wantedPos + playerDir);
            if (inVehicle && VehicleController.gyroControls)
            {
                // With gyro controls, device tilt rolls the camera by up to 40 degrees per unit of
                // acceleration.x.
                vehicleCameraAngle = Mathf.Lerp(vehicleCameraAngle, -Input.acceleration.x * 40, Time.deltaTime * 8);
                transform.Rotate(0, 0, vehicleCameraAngle);
            }
        }

        Shake();
        lastRotation = transform.rotation;

        GameManager.instance.ShowWaterFilter(PlayerController.waterBounds.Contains(transform.position));
    }

    /// <summary>
    /// Sphere-casts with radius 0.15 from 0.8 units above the player toward the camera, on
    /// wallCheckLayers, ignoring triggers. On a hit, the camera moves to the sphere's centre at
    /// impact; with no hit the position is unchanged.
    /// </summary>
    void WallCheck()
    {
        Vector3 from = player.position + new Vector3(0, 0.8f, 0);
        Vector3 to = transform.position;
        Vector3 dir = to - from;

        RaycastHit hit = new RaycastHit();
        Ray ray = new Ray(from, dir);

        if (Physics.SphereCast(ray, 0.15f, out hit, dir.magnitude, wallCheckLayers, QueryTriggerInteraction.Ignore))
        {
            transform.position = from + hit.distance * ray.direction;
        }
    }

    /// <summary>
    /// Starts or restarts a shake. A duration of 0 sets shakeEnd to now, so no shake frames run.
    /// </summary>
    public void ShakeScreen(float amplitude, float duration)
    {
        shakeAmplitude = amplitude;
        shakeDuration = duration;
        shakeEnd = Time.time + shakeDuration;
        lastShakeMove = Vector3.zero;
    }

    void Shake()
    {
        if (Time.time < shakeEnd)
        {
            // The previous frame's offset is removed before a new one is added, so the offsets do
            // not accumulate.
            transform.position -= lastShakeMove;
            float elapsed = 1 - (shakeEnd - Time.time) / shakeDuration;
            // elapsed runs from 0 to 1. The damper exp(-4·elapsed) is 1 at the start, about 0.37 a
            // quarter of the way through and about 0.018 at the end.
            float damper = Mathf.Exp(-elapsed * 4);
            lastShakeMove = Random.insideUnitSphere * damper * shakeAmplitude;
            transform.position += lastShakeMove;
        }
    }

    /// <summary>
    /// Places the orbit behind the player's facing at the default pitch.
    /// </summary>
    public void CenterCamera()
    {
        targetRot.x = player.eulerAngles.y;
        targetRot.y = 20;
    }

    /// <summary>
    /// Makes the 2-second idle wait count as already passed, so recentring resumes on the next
    /// frame.
    /// </summary>
    public void StopDrag()
    {
        lastCameraMove = -2;
    }

    public void GotoStartPos()
    {
        transform.position = startPos;
    }

    /// <summary>
    /// Yaw is taken from the new facing so Free mode continues from this pose; pitch keeps its
    /// current value.
    /// </summary>
    public void SetCameraPos(Vector3 pos)
    {
        transform.position = pos;
        transform.LookAt(player);
        targetRot.x = transform.eulerAngles.y;
    }
}
