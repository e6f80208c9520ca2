/*
 * A stick item whose Thickness and Length set its scale, its reported Height and its saved data.
 * RandomizeParameters picks both within fixed ranges, and Save and Load add them under "thick" and
 * "len" on top of the base item data.
 */
using UnityEngine;

public class Branch : AbstractItem
{
    const float MAX_THICKNESS = 0.3f;
    const float MIN_THICKNESS = 0.1f;
    const float MAX_LENGTH = 1.5f;
    const float MIN_LENGTH = 0.5f;

    public float Thickness = 0.2f;
    public float Length = 1;

    public override float Height
    {
        // Height is the mean of thickness and length, e.g. 0.2 and 1 give 0.6.
        get { return (Thickness + Length) / 2; }
    }

    public override string Name
    {
        get { return "Branch"; }
    }

    protected override void Update()
    {
        base.Update();

        // Thickness is divided by 0.2, so 0.2 leaves Y and Z scale at 1 and 0.3 gives 1.5.
        transform.localScale = new Vector3(Length, Thickness / 0.2f, Thickness / 0.2f);
    }

    public override void Use(Character character)
    {
        return;
    }

    public override void RandomizeParameters()
    {
        Thickness = Random.Range(MIN_THICKNESS, MAX_THICKNESS);
        Length = Random.Range(MIN_LENGTH, MAX_LENGTH);
    }

    public override JSONObject Save(SavingSystem system)
    {
        var obj = base.Save(system);
        obj["thick"] = Thickness;
        obj["len"] = Length;
        return obj;
    }

    public override void Load(JSONObject data, SavingSystem system)
    {
        base.Load(data, system);
        Thickness = (float)data["thick"];
        Length = (float)data["len"];
    }

    public override string CreationKey
    {
        get
        {
            return "Branch";
        }
    }
}
