/*
 * A placeable cube item whose edge length Size sets its scale, its resting height and the pitch of
 * the sound it plays when used; Size is randomized on spawn and round-trips through the save JSON
 * under "size".
 */
using System;

using UnityEngine;

public class DummyCube : AbstractItem
{
    public float Size = 1;

    public override void Use( Character character )
    {
        // Pitch is the inverse of Size, so a cube of Size 2 plays at pitch 0.5 and one of Size 0.5
        // plays at pitch 2.
        audio.pitch = 1 / Size;
        audio.Play();
    }

    protected override void Start()
    {
        base.Start();

        transform.localScale = new Vector3( Size, Size, Size );
        transform.localPosition = new Vector3( 0, Size / 2, 0 );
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
            }
        }
    }

    public override float Height
    {
        get { return Size; }
    }

    public override string Name
    {
        get { return "DummyCube"; }
    }

    public override void RandomizeParameters()
    {
        // Non-negative draws give a Size from 1 up to 3, and negative draws give 1 / |random - 1|,
        // from 1/3 up to 1; for example, -0.5 gives 1 / 1.5 ≈ 0.67, so shrinking and growing are
        // equally likely.
        float random = UnityEngine.Random.Range( -2f, 2f );

        if ( random >= 0 )
        {
            Size = random + 1;
        }
        else
        {
            Size = 1 / Mathf.Abs( random - 1 );
        }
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
        get { return "DummyCube"; }
    }
}
