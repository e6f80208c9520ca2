/*
 * Shrinks the object from its starting scale to zero over DestructTime, then plays PlopSound once
 * and destroys the object after the sound stops.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour
{
	#region Inspector Variables
	public float DestructTime = 2.5f;
	public AudioClip PlopSound;
	#endregion

	#region Private Variables
	private float timer;
	private Vector3 startScale;
	private bool scaling = true;
	#endregion

	#region Unity Methods

	void Start ()
	{
		timer = DestructTime;
		startScale = transform.localScale;
	}
	
	void Update ()
	{
		if (scaling)
		{
			timer -= Time.deltaTime;

			if (timer <= 0.0f)
			{
				// Prepare sound
				timer = 0.0f;

				if (audio == null)
				{
					// An AudioSource is added when none exists, so the clip has something to play
					// through.
					gameObject.AddComponent<AudioSource>();
					audio.playOnAwake = false;
				}

				// Play clip
				audio.clip = PlopSound;
				audio.loop = false;
				audio.Play();
				scaling = false;
			}

			// For example, with DestructTime 2.5 and timer 1.25 the scale is half the start scale;
			// at timer 0 it is zero while the sound plays.
			transform.localScale = startScale * (timer / DestructTime);
		}
		else if (!audio.isPlaying)
		{
			Destroy(gameObject);
		}
	}

	#endregion
}
