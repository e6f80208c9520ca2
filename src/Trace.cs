/*
 * Fades a sprite mark out by lowering its alpha from 1 to 0 over DecadeTime seconds, then destroys
 * the object.
 */
using UnityEngine;

public class Trace : MonoBehaviour
{
	#region Inspector Variables
	public float DecadeTime = 10.0f;

	public Sprite TraceSprite;
	#endregion

	#region Private Variables
	private float timer;

	private SpriteRenderer sprite;
	#endregion

	#region Unity Methods
	void Start ()
	{
		sprite = GetComponentInChildren<SpriteRenderer>();
		// TraceSprite is read here rather than in Awake, so TracingSystem can assign it right
		// after Instantiate.
		sprite.sprite = TraceSprite;
	}
	
	void Update ()
	{
		timer += Time.deltaTime;
		sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - (timer /  DecadeTime));

		if (timer >= DecadeTime)
		{
			Destroy(gameObject);
		}
	}
	#endregion
}
