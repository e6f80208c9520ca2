/*
 * Turns the inputs set by FPSController into motion on the parent GravitationalObject. A jump sets
 * its radial velocity, walking moves it along the surface at a speed chosen by the slow or fast
 * flag, and being inside an Item trigger adds a push away from it. While walking on the ground, a
 * step timer leaves footprints through TracingSystem and plays alternating foot sounds. The move
 * direction and push are cleared at the end of every Update, so they have to be set again each
 * frame.
 */
using UnityEngine;

public class FPSMotor : MonoBehaviour
{
    public Sprite StepSprite;
    public float JumpForce = 20f;
    public float WalkSpeed = 2;
    public float SlowWalkSpeed = 1;
    public float FastWalkSpeed = 4;
    public float SlowStepTime = 2;
    public float FastStepTime = 0.5f;
    public float StepTime = 1;
    public float StepDecadeTime = 5;
    public float PushBackSpeed = 0.5f;

    public bool InputJump { get; set; }
    public Vector3 InputMoveDirection { get; set; }
    public bool InputSlowWalk { get; set; }
    public bool InputFastWalk { get; set; }

    private GravitationalObject parent;
    private float stepTimer;
    private bool rightStep;
    private TracingSystem tracer;
    private Vector3 pushBackVector;
    private FeetSoundSystem feet;

    // Init
    private void Start()
    {
        parent = GetComponentInParent<GravitationalObject>();
        tracer = FindObjectOfType<TracingSystem>();
        feet = GetComponentInChildren<FeetSoundSystem>();
    }

    // Update
    private void Update()
    {
        if (parent.IsOnGround && InputJump)
        {
            // Two DoStep calls leave one print per foot, since each call alternates the foot.
            parent.GravVelo = JumpForce;
            DoStep();
            DoStep();
        }

        // Push-back is applied even without move input.
        Vector3 movementVector = pushBackVector * Time.deltaTime;

        if (InputMoveDirection.magnitude > 0)
        {
            float walkSpeed = WalkSpeed;

            if (InputSlowWalk)
            {
                walkSpeed = SlowWalkSpeed;
            }
            else if (InputFastWalk)
            {
                walkSpeed = FastWalkSpeed;
            }

            movementVector += InputMoveDirection * walkSpeed * Time.deltaTime;

            if (parent.IsOnGround)
            {
                // Steps are timed only while walking on the ground. Subtracting the interval keeps
                // the cadence; e.g. with StepTime 1, a timer of 1.1 leaves 0.1 toward the next
                // step.
                stepTimer += Time.deltaTime;
                float stepTime = StepTime;

                if (InputSlowWalk)
                {
                    stepTime = SlowStepTime;
                }
                else if (InputFastWalk)
                {
                    stepTime = FastStepTime;
                }

                if (stepTimer >= stepTime)
                {
                    stepTimer -= stepTime;
                    DoStep();
                }
            }
        }

        if (movementVector.magnitude > 0f)
        {
            parent.Move(movementVector);
        }

        InputMoveDirection = Vector3.zero;
        pushBackVector = Vector3.zero;
    }

    private void OnTriggerStay(Collider coll)
    {
        if (coll.gameObject.tag == "Item")
        {
            var item = coll.GetComponent<AbstractItem>();
            var pushBackPos = transform.position - coll.transform.position;
            // Strength falls linearly from 1 at the item's centre to 0 at a distance of
            // item.Height and is clamped there; e.g. Height 0.6 at distance 0.3 gives 0.5.
            var mag = 1f - pushBackPos.magnitude / item.Height;
            mag = mag < 0 ? 0 : mag;
            float walkSpeed = WalkSpeed;

            if (InputSlowWalk)
            {
                walkSpeed = SlowWalkSpeed;
            }
            else if (InputFastWalk)
            {
                walkSpeed = FastWalkSpeed;
            }

            // Each call overwrites pushBackVector, so only the last Item trigger processed in a
            // frame pushes.
            pushBackVector = pushBackPos * walkSpeed * mag * PushBackSpeed;
        }
    }

    private void DoStep()
    {
        // The sound plays on the left foot when rightStep is false, then the flag flips for the
        // next step.
        tracer.Trace(transform, StepSprite, StepDecadeTime, rightStep, false, 1);
        feet.PlayStep(!rightStep);
        rightStep = !rightStep;
    }

    private Vector3Polar GetDiffVector()
    {
        var current = parent.position;
        var target = (Vector3Polar)((Vector3)parent.position + InputMoveDirection * WalkSpeed);
        target.r = current.r;
        return target - current;
    }
}
