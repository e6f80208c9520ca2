// Replacement of the engine's standard-asset MouseLook script: turns its transform by the mouse
// axes times sensitivityX (left-right, around its up axis) and sensitivityY (up-down, clamped).
using UnityEngine;

public class MouseLook : MonoBehaviour
{
    public enum RotationAxes { MouseXAndY, MouseX, MouseY }

    public RotationAxes axes = RotationAxes.MouseXAndY;
    public float sensitivityX = 15f;
    public float sensitivityY = 15f;
    public float minimumY = -60f;
    public float maximumY = 60f;

    private float rotationY;

    private void Update()
    {
        if (axes != RotationAxes.MouseY)
            transform.localRotation = transform.localRotation * Quaternion.AngleAxis(Input.GetAxis("Mouse X") * sensitivityX, Vector3.up);
        if (axes != RotationAxes.MouseX)
        {
            float turn = Input.GetAxis("Mouse Y") * sensitivityY;
            float y = Mathf.Clamp(rotationY + turn, minimumY, maximumY);
            transform.localRotation = transform.localRotation * Quaternion.AngleAxis(rotationY - y, Vector3.right);
            rotationY = y;
        }
    }
}
