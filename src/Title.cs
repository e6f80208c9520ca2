/*
 * Runs the title screen. On start it checks that a player ID is stored in PlayerPrefs. It requests
 * a new one over HTTP when none exists or when forceCreate is set, and it opens the eyes once this
 * is settled. After that, any key closes the eyes and loads the "game" level when the lid time has
 * run out; the Pause button quits instead.
 */
using UnityEngine;

public class Title : MonoBehaviour
{
	#region Inspector variables
	public bool forceCreate = false;
	#endregion

	#region Private variables
	private Eyes eyes;
	private bool loading;
	private float timer;
	private WWW playerIDwww;
	private bool playerIDwwwFinished;
	#endregion

	#region Unity methods
	void Start ()
	{
		// Init
		eyes = FindObjectOfType<Eyes>();
		CreatePlayerID();
	}

	void Update ()
	{
		if (playerIDwwwFinished)
		{
			if (!loading)
			{
				// Game start
				if (Input.GetButtonDown("Pause"))
				{
					Application.Quit();
				}
				else if (Input.anyKeyDown)
				{
					eyes.CloseEyes();
					// The timer counts down OpenValue / LidSpeed seconds before the level loads.
					timer = eyes.OpenValue / eyes.LidSpeed;
					loading = true;
				}
			}
			else
			{
				timer -= Time.deltaTime;

				// If eye animation finished start game
				if (timer <= 0.0f)
				{
					timer = 0.0f;
					Application.LoadLevel("game");
				}
			}
		}
		else if (playerIDwww != null && playerIDwww.isDone)
		{
			if (playerIDwww.error != null)
			{
				Debug.LogError(playerIDwww.error);
			}
			else
			{
				PlayerPrefs.SetString("id", playerIDwww.text);
				Debug.Log(string.Format("PlayerID: {0}", PlayerPrefs.GetString("id")));
			}

			// This is set after an error too, so the screen goes on without a new ID.
			playerIDwwwFinished = true;

			eyes.OpenEyes();
		}
	}
	#endregion
	
	#region Private methods
	private void CreatePlayerID()
	{
		if (forceCreate || !PlayerPrefs.HasKey("id"))
		{
			playerIDwww = new WWW("http://api.playerservice.example/games/snowyday/create.php");
		}
		else
		{
			Debug.Log(string.Format("Use PlayerID: {0}", PlayerPrefs.GetString("id")));
			playerIDwwwFinished = true;

			eyes.OpenEyes();
		}
	}
	#endregion
}
