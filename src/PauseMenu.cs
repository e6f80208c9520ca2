/*
 * Pause screen that, when opened, saves the game, frees the cursor and halts camera look, and lets
 * the player resume, change mouse sensitivity, return to the title or delete the save.
 * SavingSystem must call InitAfterSave after the planet is loaded; that call wires up references,
 * registers the menu with the Character and hides it. Leaving for the title happens in two phases:
 * CloseEyes starts, then Update loads the "title" scene once the eyes report fully closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    public float SenstivityFactor = 1.0f;

    private Camera cam;
    private Character character;
    private MouseLook camMouseLook;
    private MouseLook charMouseLook;
    private bool oldMouseLookState;
    private ParticleSystem particles;
    private SavingSystem saveSystem;
    private Eyes eyes;
    private Text mouseSensitivityText;
    private Slider mouseSensitivitySlider;

    private bool isClosing;

    private void Start()
    {

    }

    public void InitAfterSave()
    {
        character = GameObject.FindObjectOfType<Character>();
        cam = character.GetComponentInChildren<Camera>();
        camMouseLook = cam.GetComponent<MouseLook>();
        particles = character.GetComponentInChildren<ParticleSystem>();
        charMouseLook = character.GetComponent<MouseLook>();
        saveSystem = FindObjectOfType<SavingSystem>();
        eyes = FindObjectOfType<Eyes>();
        mouseSensitivityText = GameObject.Find( "MouseSensitivityText" ).GetComponent<Text>();
        mouseSensitivitySlider = GameObject.Find( "MouseSensitivitySlider" ).GetComponent<Slider>();
        // The stored "sens" value (default 1) is what the slider shows; the applied sensitivity is
        // that value times SenstivityFactor, with the camera taking the vertical axis and the
        // character body the horizontal.
        float sensitivity = PlayerPrefs.GetFloat( "sens", 1.0f ) * SenstivityFactor;
        camMouseLook.sensitivityY = sensitivity;
        charMouseLook.sensitivityX = sensitivity;
        mouseSensitivityText.text = string.Format( "Mouse Sensitivty ({0:0.0})", PlayerPrefs.GetFloat( "sens", 1.0f ) );
        mouseSensitivitySlider.value = PlayerPrefs.GetFloat( "sens", 1.0f );
        mouseSensitivitySlider.onValueChanged.AddListener( OnMouseSensitivityChanged );

        character.SetPause(this);
        gameObject.SetActive( false );
    }

    private bool firstEnable = true;

    private void OnEnable()
    {
        // The first OnEnable is skipped; at that point saveSystem and camMouseLook may not yet be
        // set by InitAfterSave.
        if ( firstEnable )
        {
            firstEnable = false;
            return;
        }

        saveSystem.Save();
        // CloseMenu restores the look state captured here.
        oldMouseLookState = camMouseLook.enabled;
        camMouseLook.enabled = false;
        Screen.lockCursor = false;
        Screen.showCursor = true;
    }

    private void Update()
    {
        if ( !isClosing )
        {
            if ( Input.GetButtonDown( "Pause" ) )
            {
                CloseMenu();
            }
        }
        else
        {
            if(eyes.IsFullyClosed)
            {
                Application.LoadLevel("title");
            }
        }
    }

    private void CloseMenu()
    {
        character.gameObject.SetActive( true );
        cam.transform.parent = character.transform;
        camMouseLook.enabled = oldMouseLookState;
        particles.transform.parent = character.transform;
        gameObject.SetActive( false );
    }

    public void OnResumeClick()
    {
        CloseMenu();
    }

    public void OnBackToTitleClick()
    {
        eyes.CloseEyes();
        isClosing = true;
    }

    private void OnMouseSensitivityChanged( float value )
    {
        mouseSensitivityText.text = string.Format( "Mouse Sensitivty ({0:0.0})", value );
        float sensitivity = value * SenstivityFactor;
        camMouseLook.sensitivityY = sensitivity;
        charMouseLook.sensitivityX = sensitivity;
        PlayerPrefs.SetFloat( "sens", value );
    }

    public void OnDeleteSaveClick()
    {
        Debug.Log( "test" );
        // Disabling SavingSystem stops its Update, so autosave cannot write a new "save" before
        // the title scene loads.
        saveSystem.enabled = false;
        isClosing = true;
        eyes.CloseEyes();
        PlayerPrefs.DeleteKey( "save" );
    }
}
