/*
 * Drives the player's interaction each frame. While UsingItem is set, update and GUI calls go to
 * that item; otherwise NormalUpdate reads the Hold, Rotate, Delete and Use buttons to pick up,
 * turn, delete or use whatever the camera ray hits within ActDistance, or to spawn a snowball
 * where the ray hits the planet. NormalOnGUI draws a centred cursor texture that follows the same
 * button state. Start caches the camera, look and movement components that nearly every other
 * member uses, and the pause menu is only known once SetPause has been called.
 */
using UnityEngine;

public class Character : MonoBehaviour, ISavable
{
    public GameObject SnowballObject;
    public Texture CursorNormalTexture;
    public Texture CursorHoldingTexture;
    public Texture CursorRotatingTexture;
    public Texture CursorUsingTexture;
    public Texture CursorDeletingTexture;
    public AudioClip DeletePlopSound;

    public float ActDistance = 0.5f;
    public float CursorSize = 30f;
    public float RotateResetTime = 0.5f;
    public float RotationXSensitivity = 10f;
    public float RotationYSensitivity = 10f;
    public float DeletePressTime = 1f;
    public float DeletingTime = 2.5f;

    /// <summary>
    /// When not null, this item takes over both Update and OnGUI from the normal handling.
    /// </summary>
    public AbstractItem UsingItem { get; set; }

    /// <summary>
    /// Look state restored whenever the cursor is relocked; it is assigned once, in Start.
    /// </summary>
    private bool lastMouseLookEnabled = true;

    // Runtime comps
    private Camera cam;
    private AbstractItem holdingItem;
    /// <summary>
    /// Counts down from RotateResetTime after a Rotate press; a second press while it is above zero
    /// resets the held item's rotation.
    /// </summary>
    private float rotateTimer;
    private MouseLook lookX;
    private MouseLook lookY;
    private FPSController fpsCon;
    /// <summary>
    /// Counts down from DeletePressTime while Delete is held, and also scales the deleting cursor.
    /// </summary>
    private float deleteTimer;
    private PauseMenu pause;
    private ParticleSystem particles;

    // Init
    private void Start()
    {
        cam = GetComponentInChildren<Camera>();
        particles = GetComponentInChildren<ParticleSystem>();
        lookX = GetComponent<MouseLook>();
        lookY = cam.GetComponent<MouseLook>();
        fpsCon = GetComponent<FPSController>();
        Screen.showCursor = false;
        Screen.lockCursor = true;
        // Must follow the lookX and lookY lookups, because MouseLookEnabled reads lookX.
        lastMouseLookEnabled = MouseLookEnabled;
    }

    public void SetPause(PauseMenu pauseMenu)
    {
        pause = pauseMenu;
    }

    private void Update()
    {
        // The camera and particles are reparented to the pause menu before this object is
        // deactivated, so they stay active while the character is disabled.
        if (Input.GetButtonDown("Pause"))
        {
            pause.gameObject.SetActive(true);
            cam.transform.parent = pause.transform;
            particles.transform.parent = pause.transform;
            gameObject.SetActive(false);
        }
        else
        {
            if (UsingItem != null)
            {
                UsingItem.UseUpdate();
            }
            else
            {
                // The cursor is hidden and locked again every frame that no item is in use, which
                // undoes any cursor change made while an item was in use.
                Screen.showCursor = false;
                Screen.lockCursor = true;
                NormalUpdate();
            }
        }
    }

    private void NormalUpdate()
    {
        // These branches are exclusive and checked in order: Hold press, Hold held, Hold release,
        // Use press, Use held. While Hold is down, Use is never examined.
        if (Input.GetButtonDown("Hold"))
        {
            if (!Screen.lockCursor)
            {
                Screen.showCursor = false;
                Screen.lockCursor = true;
                MouseLookEnabled = lastMouseLookEnabled;
            }

            Vector3 hitPoint;
            var item = FindItem(out hitPoint);

            if (item != null)
            {
                // Parenting to the camera at ActDistance straight ahead makes the item follow the
                // view until Hold is released.
                holdingItem = item;
                item.HoldLock();
                item.transform.parent = cam.transform;
                item.transform.localPosition = Vector3.forward * ActDistance;
            }
        }
        else if (Input.GetButton("Hold"))
        {
            if (holdingItem != null)
            {
                // Mouse look is frozen while rotating so the mouse turns the item instead. Two
                // presses within RotateResetTime seconds reset it: the first arms rotateTimer, the
                // second finds it above zero and clears it.
                if (Input.GetButtonDown("Rotate"))
                {
                    MouseLookEnabled = false;

                    if (rotateTimer > 0)
                    {
                        holdingItem.transform.localRotation = Quaternion.identity;
                        rotateTimer = 0;
                    }
                    else
                    {
                        rotateTimer = RotateResetTime;
                    }
                }
                else if (Input.GetButton("Rotate"))
                {
                    var rotX = Input.GetAxis("Mouse X") * RotationXSensitivity;
                    var rotY = Input.GetAxis("Mouse Y") * RotationYSensitivity;
                    // Horizontal mouse motion yaws the item and vertical motion pitches it;
                    // pre-multiplying applies the turn in the camera's frame rather than around
                    // the item's own axes.
                    var quat = Quaternion.Euler(rotY, -rotX, 0f);
                    holdingItem.transform.localRotation = quat * holdingItem.transform.localRotation;
                }
                else if (Input.GetButtonUp("Rotate"))
                {
                    MouseLookEnabled = true;
                }

                // Deletion only counts down while not rotating; holding Delete for DeletePressTime
                // seconds removes the held item.
                if (!Input.GetButton("Rotate"))
                {
                    if (Input.GetButtonDown("Delete"))
                    {
                        deleteTimer = DeletePressTime;
                    }
                    else if (Input.GetButton("Delete"))
                    {
                        deleteTimer -= Time.deltaTime;

                        if (deleteTimer <= 0f)
                        {
                            deleteTimer = 0f;
                            DeleteHoldingItem();
                        }
                    }
                }

                // Decays every frame an item is held and is clamped at zero.
                rotateTimer -= Time.deltaTime;
                rotateTimer = rotateTimer < 0 ? 0 : rotateTimer;
            }
        }
        else if (Input.GetButtonUp("Hold"))
        {
            if (holdingItem != null)
            {
                // Release leaves the item in place in the world and restores mouse look, even if
                // Rotate was still held.
                MouseLookEnabled = true;
                holdingItem.transform.parent = null;
                holdingItem.HoldRelease();
                holdingItem = null;
            }
        }
        else if (Input.GetButtonDown("Use"))
        {
            if (!Screen.lockCursor)
            {
                Screen.showCursor = false;
                Screen.lockCursor = true;
                MouseLookEnabled = lastMouseLookEnabled;
            }

            bool hitPlanet;
            Vector3 hitPoint;
            var item = FindItem(out hitPlanet, out hitPoint);

            // An item takes precedence over the planet. A miss or a hit on anything untagged does
            // nothing.
            if (item != null)
            {
                item.Use(this);
            }
            else if (hitPlanet)
            {
                CreateSnowball(hitPoint);
            }
        }
        else if (Input.GetButton("Use"))
        {
            // ContinuousUse repeats each frame on whatever item is currently under the ray, which
            // may differ from the one first clicked.
            var item = FindItem();

            if (item != null)
            {
                item.ContinuousUse(this);
            }
        }
    }

    private void DeleteHoldingItem()
    {
        // The item is detached and untagged so FindItem no longer picks it, then disabled. It is
        // handed to a SelfDestruct set to DeletingTime and the plop sound, and the character drops
        // its reference at once.
        holdingItem.transform.parent = null;
        holdingItem.gameObject.tag = "Untagged";
        holdingItem.enabled = false;

        var destroyer = holdingItem.gameObject.AddComponent<SelfDestruct>();
        destroyer.DestructTime = DeletingTime;
        destroyer.PlopSound = DeletePlopSound;

        holdingItem = null;
    }

    private void OnGUI()
    {
        if (UsingItem != null)
        {
            UsingItem.UseOnGUI();
        }
        else
        {
            NormalOnGUI();
        }
    }

    private void NormalOnGUI()
    {
        float centerY = Screen.height / 2f;
        float centerX = Screen.width / 2f;
        var rect = new Rect(centerX - CursorSize / 2, centerY - CursorSize / 2, CursorSize, CursorSize);

        if (Input.GetButton("Hold"))
        {
            if (Input.GetButton("Rotate"))
            {
                GUI.DrawTexture(rect, CursorRotatingTexture);
            }
            else if (Input.GetButton("Delete"))
            {
                // percent runs from 1 at the press to 0 at deletion, so the cursor shrinks about
                // the centre; e.g. halfway with DeletePressTime 1 and CursorSize 30 gives a
                // 15-pixel square.
                float percent = deleteTimer / DeletePressTime;
                rect = new Rect(centerX - (CursorSize * percent) / 2, centerY - (CursorSize * percent) / 2, CursorSize * percent, CursorSize * percent);
                GUI.DrawTexture(rect, CursorDeletingTexture);
            }
            else
            {
                GUI.DrawTexture(rect, CursorHoldingTexture);
            }
        }
        else if (Input.GetButton("Use"))
        {
            GUI.DrawTexture(rect, CursorUsingTexture);
        }
        else
        {
            GUI.DrawTexture(rect, CursorNormalTexture);
        }
    }

    public bool InputEnabled
    {
        // Reads true if either look or movement is on; setting it switches both.
        get { return MouseLookEnabled || MovementEnabled; }
        set
        {
            MouseLookEnabled = value;
            MovementEnabled = value;
        }
    }

    public bool MouseLookEnabled
    {
        // Only lookX is read, since the setter always writes lookX and lookY together.
        get { return lookX.enabled; }
        set
        {
            lookX.enabled = value;
            lookY.enabled = value;
        }
    }

    public bool MovementEnabled
    {
        get { return fpsCon.enabled; }
        set { fpsCon.enabled = value; }
    }

    // Util

    private AbstractItem FindItem(out bool hitPlanet, out Vector3 hitPoint)
    {
        // Casts from the camera along its view for ActDistance. On a miss hitPoint stays zero and
        // hitPlanet false; an Item hit always reports hitPlanet false, since an object carries one
        // tag.
        hitPlanet = false;
        hitPoint = Vector3.zero;

        RaycastHit hit;
        if (Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, ActDistance))
        {
            hitPlanet = hit.collider.gameObject.tag == "Planet";
            hitPoint = hit.point;

            if (hit.collider.gameObject.tag == "Item")
            {
                // Yields null if the Item-tagged collider has no AbstractItem on the same object.
                return hit.collider.GetComponent<AbstractItem>();
            }
        }

        return null;
    }
    private AbstractItem FindItem(out Vector3 hitPoint)
    {
        bool hitPlanet;
        return FindItem(out hitPlanet, out hitPoint);
    }
    private AbstractItem FindItem()
    {
        Vector3 v;
        return FindItem(out v);
    }

    private void CreateSnowball(Vector3 point)
    {
        // The snowball is placed at the hit point converted to polar form, started at size zero
        // and then used by this character straight away.
        var obj = (GameObject)Instantiate(SnowballObject);
        var grav = obj.GetComponent<GravitationalObject>();
        grav.position = (Vector3Polar)point;
        var item = obj.GetComponentInChildren<Snowball>();
        item.Size = 0f;
        item.Use(this);
    }

    public void Teleport(Planet planet)
    {
        Teleport(planet, Vector3Polar.unit);
    }
    public void Teleport(Planet planet, Vector3Polar pos)
    {
        // The GravitationalObject above the character is moved to the new planet with its polar
        // and world positions set together; ReCalcRotation then orients it from theta and phi
        // without a turning step from the old spot.
        var grav = GetComponentInParent<GravitationalObject>();
        grav.GravityCenter = planet;
        grav.position = pos;
        grav.transform.position = planet.transform.position + (Vector3)pos;
        grav.ReCalcRotation();
    } 

    public JSONObject Save(SavingSystem system)
    {
        // Only local position and rotation are stored; the planet and motion state belong to the
        // parent GravitationalObject.
        var obj = JSONObject.obj;
        obj["pos"] = JSONTemplates.FromVector3(transform.localPosition);
        obj["rot"] = JSONTemplates.FromQuaternion(transform.localRotation);
        return obj;
    }

    public void Load(JSONObject data, SavingSystem system)
    {
        transform.localPosition = JSONTemplates.ToVector3(data["pos"]);
        transform.localRotation = JSONTemplates.ToQuaternion(data["rot"]);
    }

    public string CreationKey
    {
        get
        {
            return "_CHAR";
        }
    }
}
