/*
 * Draws a compass dial in the lower-right corner of the screen and turns a needle over it. The
 * needle angle is the unsigned angle between the character's forward direction and a reference
 * direction derived from the polar position, and PhiDiffIsLeft gives that angle its sign.
 */
using UnityEngine;

public class Compass : MonoBehaviour
{
    public Texture CompassTexture;
    public Texture NeedleTexture;
    public float Size = 100;
    public float Margin = 20;

    private GravitationalObject parent;
    private Character character;

    // Init
    private void Start()
    {
        parent = GetComponentInParent<GravitationalObject>();
        character = GetComponent<Character>();
    }

    // Update
    private void Update()
    {

    }

    private void OnGUI()
    {
        var rect = new Rect(Screen.width - (Size + Margin), Screen.height - (Size + Margin), Size, Size);
        GUI.DrawTexture(rect, CompassTexture);

        // Built from the unit position minus the point with theta 0 at the same phi, then negated
        // and turned into a direction at the current position by GetDirection.
        var north = parent.position.normalized - new Vector3Polar(1f, 0f, parent.position.phi);
        var dir = (north * -1f).GetDirection(parent.position);

        var deg = Vector3.Angle(dir, character.transform.forward);
        var pos = (Vector3Polar)(character.transform.forward + character.transform.position);
        bool isLeft = PhiDiffIsLeft(pos, parent.position);
        // Vector3.Angle never exceeds 180 degrees, so the side comes from PhiDiffIsLeft. Only the
        // needle, drawn after this, is rotated.
        GUIUtility.RotateAroundPivot((isLeft ? -1 : 1) * deg, new Vector2(Screen.width - (Size / 2 + Margin), Screen.height - (Size / 2 + Margin)));

        GUI.DrawTexture(rect, NeedleTexture);
    }

    private bool PhiDiffIsLeft(Vector3Polar dir, Vector3Polar pos)
    {
        var phiDiff = dir.phi - pos.phi;
        var phiIsLeft = phiDiff < 0f;

        // A difference beyond pi means the short way around crosses the wrap, so the side flips;
        // e.g. 3 minus -3 is 6, not left, but flipped to left.
        if (Mathf.Abs(phiDiff) > Mathf.PI)
        {
            phiIsLeft = !phiIsLeft;
        }

        return phiIsLeft;
    }
}
