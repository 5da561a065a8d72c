/*
 * Moves and rotates the attached object every frame from mouse and keyboard input, as a
 * free-flying camera. Mouse movement adds to stored yaw and pitch angles, and the rotation is
 * rebuilt from those two angles each frame. Movement then follows the new facing. Shift or control
 * scales the speed, and Q and E move along the local up axis.
 */
using UnityEngine;
/// <summary>
/// Simple flycam.
/// This is attached to the camera gameobject.       
/// </summary>
public class ExtendedFlycam : MonoBehaviour
{

    /*
    FREE FLY CAMERA
    Attach to main camera
    SHIFT for boost
    CTRL for slow
    Q and E for up and down
    Arrow keys or WASD keys for movement
    Mouse for rotation       
    */

    public float cameraSensitivity = 90;
    public float climbSpeed = 4;
    public float normalMoveSpeed = 10;
    public float slowMoveFactor = 0.25f;
    public float fastMoveFactor = 3;

    private float rotationX = 0.0f;
    private float rotationY = 0.0f;

    void Update()
    {
        // Scaled by deltaTime, so with sensitivity 90 an axis value of 1 at 60 fps turns 1.5
        // degrees that frame.
        rotationX += Input.GetAxis("Mouse X") * cameraSensitivity * Time.deltaTime;
        rotationY += Input.GetAxis("Mouse Y") * cameraSensitivity * Time.deltaTime;
        // Pitch is clamped to ±90 so the view cannot flip over the top; yaw is left unbounded.
        rotationY = Mathf.Clamp(rotationY, -90, 90);

        transform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
        // Applied after yaw, so pitch turns about the already-yawed side axis; using Vector3.left
        // makes positive mouse Y tilt the view upward.
        transform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);
        
            // Shift wins when both modifiers are held; with the defaults, speed is 30 units/s
            // boosted, 2.5 slowed and 10 otherwise.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                transform.position += transform.forward * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
                transform.position += transform.right * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
            }
            else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                transform.position += transform.forward * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
                transform.position += transform.right * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
            }
            else
            {
                transform.position += transform.forward * normalMoveSpeed * Input.GetAxis("Vertical") * Time.deltaTime;
                transform.position += transform.right * normalMoveSpeed * Input.GetAxis("Horizontal") * Time.deltaTime;
            }
        

        // Q and E are checked separately, so holding both cancels out.
        if (Input.GetKey(KeyCode.Q)) { transform.position += transform.up * climbSpeed * Time.deltaTime; }
        if (Input.GetKey(KeyCode.E)) { transform.position -= transform.up * climbSpeed * Time.deltaTime; }
    }
}
