/*
 * Plays the step clip with a random pitch on one of two AudioSources, taken from child objects
 * named exactly Left and Right. Start throws if either name is missing or appears twice, since
 * Single requires exactly one match.
 */
using UnityEngine;
using System.Linq;

public class FeetSoundSystem : MonoBehaviour
{
    public AudioClip StepSound;
    public float PitchMin = 0.9f;
    public float PitchMax = 1.1f;
    public float Volume = 1f;

    private AudioSource leftFoot;
    private AudioSource rightFoot;

    private void Start()
    {
        var comps = GetComponentsInChildren<AudioSource>();
        leftFoot = comps.Where(o => o.gameObject.name == "Left").Single();
        rightFoot = comps.Where(o => o.gameObject.name == "Right").Single();

        leftFoot.clip = StepSound;
        leftFoot.volume = Volume;

        rightFoot.clip = StepSound;
        rightFoot.volume = Volume;
    }

    private void Update()
    {
        // Volume is copied every frame so later changes to it take effect.
        leftFoot.volume = Volume;
        rightFoot.volume = Volume;
    }

    public void PlayStep(bool isLeft)
    {
        if (isLeft)
        {
            PlayOn(leftFoot);
        }
        else
        {
            PlayOn(rightFoot);
        }
    }

    private void PlayOn(AudioSource source)
    {
        source.pitch = Random.Range(PitchMin, PitchMax);
        source.Play();
    }
}
