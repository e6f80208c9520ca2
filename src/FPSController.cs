/*
 * Reads the movement axes and the Jump, SlowWalk and Run buttons each frame and hands them to the
 * FPSMotor on the same object. Move input is rotated into world space by this object's rotation.
 */
using UnityEngine;

public class FPSController : MonoBehaviour
{
    public const float DEAD_ZONE = 0.0f;

    private FPSMotor motor;

    // Init
    private void Start()
    {
        motor = GetComponent<FPSMotor>();
    }

    // Update
    private void Update()
    {
        Vector3 directionVector = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));

        // Input is normalised, then its length is clamped to 1 and squared; e.g. half deflection
        // gives 0.25, while diagonal keys at length 1.41 give 1.
        if (directionVector.magnitude > 0)
        {
            var dirLen = directionVector.magnitude;
            directionVector /= dirLen;
            dirLen = Mathf.Min(1, dirLen);
            dirLen = dirLen * dirLen;
            directionVector *= dirLen;
            motor.InputMoveDirection = transform.rotation * directionVector;
        }

        motor.InputJump = Input.GetButton("Jump");
        motor.InputSlowWalk = Input.GetButton("SlowWalk");
        motor.InputFastWalk = Input.GetButton("Run");
    }
}
