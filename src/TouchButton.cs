/*
 * Turns on-screen buttons and matching keyboard or gamepad input into static flags that other
 * scripts read. Each instance handles one ButtonType. Pointer events and Update set the flags, and
 * LateUpdate clears _camera and cameraDrag so they last one frame. Because the state is static,
 * every instance writes the same fields. Device input for a type is read only while an instance of
 * that type is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public enum ButtonType
    {
        Jump,
        Attack,
        Camera,
        CameraDrag,
        VehicleForward,
        VehicleBackward,
        VehicleLeft,
        VehicleRight
    }

    public ButtonType type;
    /// <summary>
    /// Nothing in this class clears jump or attack; once set, they stay true.
    /// </summary>
    public static bool jump;
    public static bool attack;
    public static bool _camera;
    public static Vector2 cameraDrag;
    /// <summary>
    /// x is steering (-1 left, 1 right) and y is throttle (1 forward, -1 back).
    /// </summary>
    public static Vector2 vehicleDir;

    #region Functions

    public virtual void OnPointerDown(PointerEventData data)
    {
        if (type == ButtonType.Jump)
        {
            jump = true;
        }
        else
        if (type == ButtonType.Attack)
        {
            attack = true;
        }
        else
        if (type == ButtonType.Camera)
        {
            _camera = true;
        }
        else
        if (type == ButtonType.VehicleForward)
        {
            vehicleDir.y = 1;
        }
        else
        if (type == ButtonType.VehicleBackward)
        {
            vehicleDir.y = -1;
        }
        else
        if (type == ButtonType.VehicleLeft)
        {
            vehicleDir.x = -1;
        }
        else
        if (type == ButtonType.VehicleRight)
        {
            vehicleDir.x = 1;
        }
    }

    public virtual void OnPointerUp(PointerEventData data)
    {
        // Releasing either button of a pair sets that whole axis to zero, even if the opposite
        // button is still held.
        if (type == ButtonType.VehicleForward || type == ButtonType.VehicleBackward)
        {
            vehicleDir.y = 0;
        }
        else
        if (type == ButtonType.VehicleLeft || type == ButtonType.VehicleRight)
        {
            vehicleDir.x = 0;
        }
    }

    public virtual void OnDrag(PointerEventData data)
    {
        if (type == ButtonType.CameraDrag)
        {
            // The drag is scaled by screen size: a full-width drag gives 360 and a full-height
            // drag gives 140. For example, 192 px on a 1920 px screen gives 36. The vertical value
            // is then clamped to ±10 per event.
            cameraDrag.x = (data.delta.x / Screen.width) * 360;
            cameraDrag.y = (data.delta.y / Screen.height) * 140;
            cameraDrag.y = Mathf.Clamp(cameraDrag.y, -10f, 10f);
        }
    }

    void Update()
    {
        // Device input is ignored while the game is paused or a cinematic or studio sequence runs;
        // touch events are not gated here.
        if (GameManager.pause || CinematicManager.instance.isRunning || StudioManager.isRunning)
            return;

        if (type == ButtonType.Jump &&  Input.GetButtonDown("Jump"))
        {
            jump = true;
        }
        else
        if (type == ButtonType.Attack && Input.GetButtonDown("Attack"))
        {
            attack = true;
        }
        else
        if (type == ButtonType.Camera && Input.GetButtonDown("Camera"))
        {
            _camera = true;
        }
        else
        if (type == ButtonType.CameraDrag && (Input.GetAxisRaw("RHorizontal") != 0 || Input.GetAxisRaw("RVertical") != 0))
        {
            // The right stick gives 150 per second; for example, full deflection at 60 fps gives
            // 2.5 per frame.
            cameraDrag.x = (Input.GetAxisRaw("RHorizontal") * 150f) * Time.deltaTime;
            cameraDrag.y = (Input.GetAxisRaw("RVertical") * 150f) * Time.deltaTime;
        }
    }

    void LateUpdate()
    {
        // Clearing these after the Update calls lets readers see _camera and cameraDrag only in
        // the frame they were set.
        if (type == ButtonType.Camera)
        {
            _camera = false;
        }
        else
        if (type == ButtonType.CameraDrag)
        {
           cameraDrag = Vector2.zero;
        }
    }
    #endregion
    

    void OnDisable()
    {
        // Running the release handler when the button is hidden clears any vehicle axis it was
        // holding.
        OnPointerUp(new PointerEventData(EventSystem.current));
    }
}
