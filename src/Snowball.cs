/*
 * Snowball item that, when used while sitting alone on a grav object tagged "GravObj", rolls that
 * object away from the character and grows by SizeIncrease. Use sets a direction and a target
 * size; Update then grows Size toward the target, moves the parent grav and leaves a trace each
 * frame. Picking the snowball up cancels the roll through HoldAfter.
 */
using System;
using UnityEngine;

public class Snowball : AbstractItem
{
    private const float FORCE_DEAD_ZONE = 0.0001f;

    public Sprite TraceSprite;
    public float Size = 0.05f;
    public float RollSpeed = 5.0f;
    public float SizeIncrease = 0.5f;

    private Vector3 moveDir;
    private float targetSize;
    private TracingSystem tracer;

    protected override void Start()
    {
        base.Start();

        this.tracer = UnityEngine.Object.FindObjectOfType<TracingSystem>();
    }

    public override float Height
    {
        get { return Size; }
    }

    public override string Name
    {
        get { return "Snowball"; }
    }

    protected override void Update()
    {
        base.Update();

        if ( !IsHolded )
        {
            transform.localScale = new Vector3( Size, Size, Size );

            if ( IsAlone )
            {
                transform.localPosition = new Vector3( 0, Size / 2, 0 );

                if ( Size < targetSize )
                {
                    // Growth is SizeIncrease / RollSpeed per second, 0.1 with the defaults, so one
                    // use takes 5 seconds. Movement per second is RollSpeed times the remaining
                    // growth fraction, starting near 5 and falling to 0.
                    Size += (SizeIncrease / RollSpeed) * Time.deltaTime;
                    Size = Size > targetSize ? targetSize : Size;
                    GravitationalObject grav = GetComponentInParent<GravitationalObject>();
                    float excessBallSize = (targetSize - Size) / SizeIncrease;
                    grav.Move(this.moveDir * excessBallSize * RollSpeed * Time.deltaTime);
                    this.tracer.Trace(transform, TraceSprite, 30, false, false, Size);
                }
            }
        }
    }

    protected override void HoldAfter()
    {
        moveDir = Vector3.zero;
        targetSize = Size;
    }

    public override void Use( Character character )
    {
        if ( transform.parent != null && transform.parent.tag == "GravObj" && IsAlone )
        {
            // Points from the character's parent to the snowball's parent.
            var dir = transform.parent.position - character.transform.parent.position;
            this.moveDir = dir.normalized;
            targetSize = Size + SizeIncrease;
        }

    }

    public override void ContinuousUse( Character character )
    {
        // Holding use re-targets each call to Size + SizeIncrease, so the ball keeps rolling.
        Use(character);
    }

    public override void RandomizeParameters()
    {
    }

    public override JSONObject Save( SavingSystem system )
    {
        JSONObject j = base.Save( system );

        j["size"] = Size;

        return j;
    }

    public override void Load( JSONObject data, SavingSystem system )
    {
        base.Load( data, system );

        Size = (float)data["size"];
    }

    public override string CreationKey
    {
        get { return "Snowball"; }
    }
}
