/*
 * Spawns fading Trace marks on the Planet. Each mark copies a transform's rotation, gets its
 * position projected onto the planet surface, and gets mirroring, scale, fade time and sprite. It
 * is then parented to the planet so it moves with it.
 */
using UnityEngine;

[RequireComponent(typeof(Planet))]
public class TracingSystem : MonoBehaviour
{
	#region Unity Methods

	public GameObject TraceObject;

	private Planet planet;

	void Start ()
	{
		planet = GetComponent<Planet>();
	}
	
	void Update ()
	{
	}
	#endregion

	#region Public Methods
	public void Trace(Transform tf, Sprite sprite, float time, bool hMirrored = false, bool vMirrored = false, float scale = 1.0f)
	{
		GameObject go = (GameObject)Instantiate(TraceObject);
		Trace trace = go.GetComponent<Trace>();
		trace.transform.position = AlignToPlanet(tf.position);
		trace.transform.rotation = tf.rotation;
		// A negative axis scale mirrors the sprite; for example, hMirrored with scale 2 gives (-2,
		// 2, 2).
		trace.transform.localScale = new Vector3(hMirrored ? -scale : scale, vMirrored ? -scale : scale, scale);
		trace.DecadeTime = time;
		trace.TraceSprite = sprite;
		// Assigning parent keeps the world position that was already set.
		trace.transform.parent = planet.transform;
	}
	#endregion

	#region Private Methods
	private Vector3 AlignToPlanet(Vector3 pos)
	{
		Vector3 vec = pos - planet.transform.position;
		Vector3Polar rPos = (Vector3Polar)vec;

		// This keeps the direction from the planet center but places the point at Radius distance,
		// on the surface.
		rPos.r = planet.Radius;

		return (Vector3)rPos + planet.transform.position;
	}
	#endregion
}
