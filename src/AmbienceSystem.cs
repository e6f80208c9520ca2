/*
 * Plays randomly chosen ambience clips with random silent waits between them. A positive waitTimer
 * means waiting, and zero or less means a clip plays. Sounds must not be empty.
 */
using UnityEngine;

public class AmbienceSystem : MonoBehaviour {

	public AmbienceSound[] Sounds;
	public float WaitTimeMin = 10f;
	public float WaitTimeMax = 60f;
	
	private float Volume;
	private float waitTimer;
	
	void Start () {
		audio.volume = 0;
		// The integer overload excludes 2, so this is a coin flip between starting silent and
		// starting with a clip.
		bool wait = Random.Range(0, 2) == 0;
		if (wait) SetRandomWaitTimer();
		else PlayRandomSound();
	}

	void Update () {
		if (waitTimer <= 0) {
			if (audio.clip != null)
				audio.volume = GetVolume(audio.time / audio.clip.length);
			// A clip that has ended reads time 0 and is not playing, which starts the next wait.
			if (audio.time == 0 && !audio.isPlaying && audio.clip != null) {
				Debug.Log(string.Format("Sound {{{0}}} finished.", audio.clip.name));
				SetRandomWaitTimer();
			}
		}
		else {
			waitTimer -= Time.deltaTime;
			if (waitTimer <= 0) {
				// Clamped to zero so the next Update takes the playing branch.
				waitTimer = 0;
				PlayRandomSound();
			}
		}
	}
	
	private void SetRandomWaitTimer () {
		waitTimer = Random.Range(WaitTimeMin, WaitTimeMax);
		Debug.Log(string.Format("Wait for {0:#.#} sec...", waitTimer));
	}
	
    private void PlayRandomSound()
    {
        int rand = Random.Range(0, Sounds.Length);
        AmbienceSound sound = Sounds[rand];
        audio.clip = sound.Sound;
        Volume = sound.Volume;
        Debug.Log(string.Format("Play sound {{{0}}}...", audio.clip.name));
        audio.Play();
    }
	
    private float GetVolume(float percent)
    {
        // Rises from 0 to Volume at mid-clip, then falls. With Volume 0.8, a percent of 0.25 or
        // 0.75 gives 0.4.
        if (percent < 0.5f) return Volume * percent * 2f;
        else return Volume * (1f - percent) * 2f;
    }

	[System.Serializable()]
	public struct AmbienceSound {
		
		public AudioClip Sound;
		public float Volume;
		
	}
}
