/*
 * Moves its parent GravitationalObject on a sphere of radius Distance. Phi makes a full turn every
 * FullCycleTime seconds. Theta swings around the equator (pi/2) by ThetaDiff, and ThetaDiff itself
 * oscillates between plus and minus Amplitude over EkliptikCycleTime. Each frame it compares the
 * sun's direction with the character's to set the character camera's background between night and
 * day colors. Save and Load carry all settings and both timers through JSON.
 */
using UnityEngine;

public class Sun : MonoBehaviour, ISavable
{
	#region Inspector Variables
	public float FullCycleTime = 60.0f;
	public float EkliptikCycleTime = 300.0f;

	public float Distance = 100;

	public float Amplitude = 0.3f;
	public float DuskPercentage = 0.5f;
	public float DawnPercentage = 0.8f;

	public Color DayColor = Color.blue;
	public Color NightColor = Color.black;
	#endregion

	#region Private Variables
	/// <summary>
	/// Recomputed from eklTimer in every Update, so a loaded value is replaced on the next frame.
	/// </summary>
	public float ThetaDiff;
	private float timer;
	private float eklTimer;

	private GravitationalObject parent;
	private GravitationalObject character;
	private Camera cam;
	#endregion

	#region Unity Methods
	void Start ()
	{
		parent = GetComponentInParent<GravitationalObject>();
		character = GameObject.FindGameObjectWithTag("Character").GetComponent<GravitationalObject>();
		cam = character.GetComponentInChildren<Camera>();

		// Only the radius is set here; phi and theta are written in every Update.
		parent.position.r = Distance;
	}
	
	void Update ()
	{
		ThetaDiff = Mathf.Cos(eklTimer * 2.0f * Mathf.PI / EkliptikCycleTime) * Amplitude;
		float rotPerc = timer / FullCycleTime;
		parent.position.phi = rotPerc * Mathf.PI * 2.0f;
		// For example, phi 0 gives pi/2 + ThetaDiff and phi pi gives pi/2 - ThetaDiff, so the path
		// is tilted around the equator.
		parent.position.theta = Mathf.Cos(parent.position.phi) * ThetaDiff + (Mathf.PI / 2.0f);

		// Calc sky color
		float perc = GetDegPercentage();
		cam.backgroundColor = CalcSkyColor(perc);

		// Timer
		timer += Time.deltaTime;

		if (timer >= FullCycleTime)
		{
			// Subtracting keeps the leftover time instead of dropping it, so the cycle does not
			// drift.
			timer -= FullCycleTime;
		}

		eklTimer += Time.deltaTime;

		if (eklTimer >= EkliptikCycleTime)
		{
			eklTimer -= EkliptikCycleTime;
		}
	}
	#endregion

	#region Private Methods
	private float GetDegPercentage()
	{
		// Two unit vectors differ by a length of 0 to 2, so the result is 1 when both point the
		// same way, about 0.29 at a right angle, and 0 when they are opposite.
		Vector3 diff = (Vector3)parent.position.normalized - (Vector3)character.position.normalized;
		float mag = diff.magnitude;
		return 1.0f - (mag / 2.0f);
	}

	private Color CalcSkyColor(float perc)
	{
		// Night
		if (perc <= DuskPercentage)
		{
			return NightColor;
		}
		// Day
		else if (perc >= DawnPercentage)
		{
			return DayColor;
		}
		// Transition
		else
		{
			// For example, with dusk 0.5, dawn 0.8 and perc 0.65, the factor is 0.5, which gives a
			// color halfway between night and day.
			float percTransition = (perc - DuskPercentage) / (DawnPercentage - DuskPercentage);
			return Color.Lerp(NightColor, DayColor, percTransition);
		}
	}
	#endregion

	#region ISavable
	public JSONObject Save (SavingSystem system)
	{
		JSONObject data = JSONObject.obj;
		data["fullcycle"] = FullCycleTime;
		data["eklcycle"] = EkliptikCycleTime;
		data["dis"] = Distance;
		data["thetadiff"] = ThetaDiff;
		data["ampl"] = Amplitude;
		data["dusk"] = DuskPercentage;
		data["dawn"] = DawnPercentage;
		data["day"] = DayColor;
		data["night"] = NightColor;
		data["time"] = timer;
		data["ekltime"] = eklTimer;
		return data;
	}
	
	public void Load (JSONObject data, SavingSystem system)
	{
		// The keys must match the names written by Save.
		FullCycleTime = (float)data["fullcycle"];
		EkliptikCycleTime = (float)data["eklcycle"];
		Distance = (float)data["dis"];
		ThetaDiff = (float)data["thetadiff"];
		Amplitude = (float)data["ampl"];
		DuskPercentage = (float)data["dusk"];
		DawnPercentage = (float)data["dawn"];
		DayColor = (Color)data["day"];
		NightColor = (Color)data["night"];
		timer = (float)data["time"];
		eklTimer = (float)data["ekltime"];
	}
	
	public string CreationKey
	{
		get
		{
			return "_SUN";
		}
	}
	#endregion
}
