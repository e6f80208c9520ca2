/*
 * Plays a splash sequence before loading the "title" level. First it fades the main camera
 * background from StartColor to EndColor, then fades each image in, holds it, and fades it out.
 * Update picks a step method by the current state, and each step advances one shared timer and
 * changes state once the timer passes FadeTime or ShowTime. Pressing any key sets forceQuit, which
 * cuts the current hold short and skips the remaining images.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenColorFader : MonoBehaviour
{
	#region Inspector Variables

	public bool UsePlatformStartColor;
	public Color StartColor = Color.white;
	public Color EndColor = Color.black;

	public float FadeTime = 1.0f;
	public float ShowTime = 2.5f;

	public Image[] Images;

	#endregion

	#region Private Variables

	private Camera cam;
	private float timer;
	private AnimState state;
	private int currentImage = 0;
	private bool forceQuit = false;

	private Color platformStartColor = Color.black;

	#endregion

	#region Unity Functions

	private void Start ()
	{
		if (UsePlatformStartColor)
		{
			// platformStartColor is black and is never reassigned, so this makes the fade start
			// from black.
			StartColor = platformStartColor;
		}

		cam = Camera.main;
		cam.backgroundColor = StartColor;
		HideImages();
	}

	#endregion

	#region Private Functions

	private void HideImages()
	{
		foreach (Image img in Images)
		{
			// White with zero alpha hides every image; later steps only animate the alpha.
			img.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}
	}

	private void IntroUpdate ()
	{
		timer += Time.deltaTime;
		// Lerp clamps its factor to 0..1, so an overshooting last frame still lands on EndColor;
		// with FadeTime 1 and timer 0.5 the color is halfway.
		cam.backgroundColor = Color.Lerp (StartColor, EndColor, timer / FadeTime);

		// Change state
		if (timer >= FadeTime)
		{
			timer = 0.0f;

			if (Images.Length > 0)
			{
				state = AnimState.ImageIntro;
			}
			else
			{
				state = AnimState.Outro;
			}
		}
	}

	private void ImageIntroUpdate()
	{
		timer += Time.deltaTime;
		Images[currentImage].color = new Color(1.0f, 1.0f, 1.0f, timer / FadeTime);

		// Change state
		if (timer >= FadeTime)
		{
			timer = 0.0f;
			state = AnimState.ImageIdle;
		}
	}

	private void ImageIdleUpdate()
	{
		timer += Time.deltaTime;
		Images[currentImage].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		// Change state
		if (timer >= ShowTime || forceQuit)
		{
			// Starting at FadeTime lets ImageOutro count down, so the alpha goes from 1 back to 0.
			timer = FadeTime;
			state = AnimState.ImageOutro;
		}
	}

	private void ImageOutroUpdate()
	{
		timer -= Time.deltaTime;
		Images[currentImage].color = new Color(1.0f, 1.0f, 1.0f, timer / FadeTime);

		// Change state
		if (timer <= 0.0f)
		{
			timer = 0.0f;
			currentImage++;

			// With forceQuit set, the images after the current one are skipped.
			if (currentImage == Images.Length || forceQuit)
			{
				state = AnimState.Outro;
			}
			else
			{
				state = AnimState.ImageIntro;
			}
		}
	}

	private void OutroUpdate ()
	{
		// Runs every frame while in Outro, until the "title" level replaces this scene.
		Application.LoadLevel("title");
	}

	private void Update ()
	{
		// Frames with a key press skip the state step, but forceQuit stays set from then on.
		if (Input.anyKeyDown)
		{
			forceQuit = true;
		}
		else
		{
			switch(state)
			{
				case AnimState.Intro:
				IntroUpdate();
				break;
				case AnimState.ImageIntro:
				ImageIntroUpdate();
				break;
				case AnimState.ImageIdle:
				ImageIdleUpdate();
				break;
				case AnimState.ImageOutro:
				ImageOutroUpdate();
				break;
				case AnimState.Outro:
				OutroUpdate();
				break;
			}
		}
	}

	#endregion

	#region Helper Classes & Enums

	private enum AnimState
	{
		Intro,
		ImageIntro,
		ImageIdle,
		ImageOutro,
		Outro
	}

	#endregion
}
