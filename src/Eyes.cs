/*
 * Animates two lid objects from OpenValue, where 0 is shut and 1 is open. A small state machine
 * moves OpenValue to one end at LidSpeed, or for a blink closes at BlinkLidSpeed and then reopens.
 * OpenEyes, CloseEyes and Blink only pick the state and Update does the motion; Update also runs
 * in the editor, so the lids follow an OpenValue set there.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Eyes : MonoBehaviour
{
    private const float OPENED_VALUE = 500f;
    private const float OPENED_SCALE = 2f;
    private const float OPENED_POS = 600f;

    private enum EyesState
    {
        Opening,
        Closing,
        Resting,
        BlinkOpening,
        BlinkClosing,
    }

    public GameObject UpperEye;
    public GameObject LowerEye;
    public float OpenValue;
    public float LidSpeed = 2;
    public float BlinkLidSpeed = 10;

    private EyesState state = EyesState.Resting;

    // Init
    private void Start()
    {

    }

    // Update
    private void Update()
    {
        // The upper lid grows and rises with OpenValue while the lower one mirrors it with
        // negative Y scale: at 0 they sit at -175 and 175, at 1 at 425 and -425 with scale 3.
        UpperEye.transform.localScale = new Vector3(1, 1 + OpenValue * OPENED_SCALE, 1);
        UpperEye.transform.localPosition = new Vector3(0, -175 + OpenValue * OPENED_POS, 0);

        LowerEye.transform.localScale = new Vector3(1, -1 - OpenValue * OPENED_SCALE, 1);
        LowerEye.transform.localPosition = new Vector3(0, 175 - OpenValue * OPENED_POS, 0);

        // Resting does nothing, so OpenValue holds wherever the last transition left it.
        switch (state)
        {
            case EyesState.Opening:
                OpenValue += Time.deltaTime * LidSpeed;

                if (OpenValue >= 1f)
                {
                    OpenValue = 1;
                    state = EyesState.Resting;
                }
                break;

            case EyesState.Closing:
                OpenValue -= Time.deltaTime * LidSpeed;

                if (OpenValue <= 0)
                {
                    OpenValue = 0;
                    state = EyesState.Resting;
                }
                break;

            case EyesState.BlinkOpening:
                OpenValue += Time.deltaTime * BlinkLidSpeed;

                if (OpenValue >= 1f)
                {
                    OpenValue = 1;
                    state = EyesState.Resting;
                }
                break;

            case EyesState.BlinkClosing:
                OpenValue -= Time.deltaTime * BlinkLidSpeed;

                if (OpenValue <= 0)
                {
                    OpenValue = 0;
                    // A blink does not rest once shut; it switches to BlinkOpening, which reopens
                    // to 1.
                    state = EyesState.BlinkOpening;
                }
                break;
        }
    }

    public void OpenEyes()
    {
        state = EyesState.Opening;
    }

    public void CloseEyes()
    {
        state = EyesState.Closing;
    }

    public void Blink()
    {
        state = EyesState.BlinkClosing;
    }

    public bool IsFullyOpened
    {
        // An exact comparison works after a transition because each one clamps OpenValue to
        // exactly 0 or 1.
        get { return OpenValue == 1; }
    }

    public bool IsFullyClosed
    {
        get { return OpenValue == 0; }
    }
}
