/*
 * Serializes the local planet and the gravitational objects bound to it into JSON, stores it in
 * PlayerPrefs under "save" and forwards it to OnlineSystem; it also rebuilds planets from such
 * JSON. Start loads the stored save, or a random bundled new-planet file, at the origin, then
 * finds the scene references it needs, calls PauseMenu.InitAfterSave and opens the eyes. Loading
 * instantiates prefabs looked up by key in Objects and lets each ISavable read its own part of the
 * data. Autosave runs every SaveTimer seconds while the character stands on the local planet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class SavingSystem : MonoBehaviour
{
    [Serializable]
    public struct KVP
    {
        public string Key;
        public GameObject Value;
    }

    public KVP[] Objects;
    public TextAsset[] NewPlanets;

    public bool LoadOnStart = true;

    public float SaveTimer = 20;

    public bool AutoSave = true;

    private bool eyesTarget = true;
    private bool saved;
    private bool loaded;
    public string json;
    public TextAsset load;
    public bool resetSave;
    private float timer;
    private Character character;

    private Planet planet;

    private GravitationalObject charGrav;
    private Eyes eyes;
    private OnlineSystem onlineSystem;

    private PauseMenu pause;

    /// <summary>
    /// A saved grav that contains any object of these types is skipped when loading someone else's
    /// save.
    /// </summary>
    private static readonly string[] FORBIDDEN_LOAD_TYPES = new string[]
            {
                "_SUN",
                "_CHAR"
            };

    private GameObject Get( string key )
    {
        // Linear search: the first entry with the key wins, and a missing key throws.
        for (int i = 0; i < Objects.Length; i++)
        {
            if ( Objects[i].Key == key )
            {
                return Objects[i].Value;
            }
        }

        throw new KeyNotFoundException( string.Format( "Key \"{0}\" not found.",  key  ) );
    }

    private void Start()
    {
        if ( resetSave )
        {
            PlayerPrefs.DeleteKey( "save" );
        }

        if ( LoadOnStart )
        {
            // Loading runs before the FindObjectOfType calls below, so the newly created planet
            // already exists when those references are looked up.
            Load();
        }

        charGrav = GameObject.FindGameObjectWithTag( "Character" ).GetComponent<GravitationalObject>();
        character = GameObject.FindObjectOfType<Character>();
        planet = GameObject.FindObjectOfType<Planet>();
        eyes = FindObjectOfType<Eyes>();
        onlineSystem = FindObjectOfType<OnlineSystem>();
        pause = FindObjectOfType<PauseMenu>();
        pause.InitAfterSave();
        eyes.OpenEyes();
    }

    // Update is called once per frame
    private void Update()
    {
        if (AutoSave)
        {
            timer += Time.deltaTime;

            // The timer keeps growing while the conditions fail, so a save happens on the first
            // frame they all hold; it is reset only after saving.
            if ( timer >= SaveTimer && character.InputEnabled && charGrav.GravityCenter == planet )
            {
                Save( planet );
                timer = 0;
            }
        }
    }

    private void OnGUI()
    {
        if ( saved )
        {
            Rect areaRect = new Rect( 0, 0, Screen.width, Screen.height );
            GUI.TextArea( areaRect, json );
        }
    }

    public void Save( Planet planet )
    {
        Debug.Log( string.Format("Saving planet at {0}...", planet.transform.position) );
        JSONObject j = InternalSave( planet );

        // The indented text feeds the on-screen dump; the compact text is what gets stored and
        // uploaded.
        json = j.Print( true );
        PlayerPrefs.SetString( "save", j.Print( false ) );

        onlineSystem.CheckIn( j.Print( false ) );
    }

    private JSONObject InternalSave( Planet planet )
    {
        GravitationalObject[] objs = FindObjectsOfType<GravitationalObject>();
        // Only objects whose gravity center is this planet are written, in the order
        // FindObjectsOfType returns them.
        objs = objs.Where( o => o.GravityCenter == planet ).ToArray();

        JSONObject save = JSONObject.obj;

        save["planet"] = planet.Save( this );
        JSONObject objsJ = JSONObject.arr;

        for ( int i = 0; i < objs.Length; i++ )
        {
            objsJ.Add( objs[i].Save( this ) );
        }

        save["gravs"] = objsJ;

        return save;
    }

    public void Load()
    {
        if ( PlayerPrefs.HasKey( "save" ) )
        {
            string save = PlayerPrefs.GetString( "save" );
            Load(save, Vector3.zero, true);
        }
        else
        {
            LoadNew();
        }


    }

    private void LoadNew()
    {
        int i = UnityEngine.Random.Range( 0, NewPlanets.Length );
        string newPlanet = NewPlanets[i].text;
        Load( newPlanet, Vector3.zero, true );
    }

    public Planet Load( string save, Vector3 planetPos, bool loadForbidden = false )
    {
        JSONObject j = new JSONObject( save );
        return InternalLoad( j, planetPos, loadForbidden );
    }

    private Planet InternalLoad( JSONObject data, Vector3 planetPos, bool loadForbidden = false )
    {
        Planet p = (Planet)CreateObject( "_PLANET", null );
        p.transform.position =  planetPos;

        p.Load( data["planet"], this );
        JSONObject gravs = data["gravs"];
        for ( int i = 0; i < gravs.Count; i++ )
        {
            // Local loads pass loadForbidden as true so the sun and character come back; remote
            // saves leave them out.
            if ( loadForbidden || !IsForbiddenGrav(gravs[i]) )
            {
                GravitationalObject grav = (GravitationalObject)CreateObject( "_GRAV", null );
                // Each grav starts at the planet's position before its own Load runs.
                grav.transform.position = planetPos;
                grav.Load( gravs[i], this );
            }
        }

        return p;
    }

    private bool IsForbiddenGrav( JSONObject j )
    {
        JSONObject objs = j["objs"];
        bool result = false;

        // Stops at the first forbidden type; an empty objs array counts as not forbidden.
        for ( int i = 0; i < objs.Count && !result; i++ )
        {
            if ( FORBIDDEN_LOAD_TYPES.Contains((string)objs[i]["type"]))
            {
                result = true;
            }
        }

        return result;
    }

    public ISavable CreateObject( string name, GravitationalObject container )
    {
        GameObject obj = Get( name );

        GameObject inst = GameObject.Instantiate( obj ) as GameObject;
        List<Component> components = new List<Component>();

        // With a container, a prefab without its own GravitationalObject is parented whole under
        // the container. A prefab that has one is unwrapped instead: its children are moved under
        // the container and the root is destroyed immediately, so no extra grav remains.
        if ( container != null )
        {
            GravitationalObject grav = inst.GetComponent<GravitationalObject>();

            if ( grav == null )
            {
                components.AddRange( inst.GetComponents<Component>() );
                inst.transform.parent = container.transform;
            }
            else
            {
                List<GameObject> objs = new List<GameObject>();

                for ( int i = 0; i < inst.transform.childCount; i++ )
                {
                    GameObject go = inst.transform.GetChild(i).gameObject;
                    components.AddRange( go.GetComponents<Component>() );
                    objs.Add( go );
                }

                foreach ( var go in objs )
                {
                    go.transform.parent = container.transform;
                }

                DestroyImmediate( inst );
            }
        }
        else
        {
            components.AddRange( inst.GetComponents<Component>() );
        }

        // Components that don't implement ISavable become null, and the first non-null one is
        // returned; if none implements ISavable, the result is null.
        List<ISavable> savables = components.ConvertAll<ISavable>( c => c as ISavable );
        ISavable savable = null;
        for ( int i = 0; i < savables.Count && savable == null; i++ )
        {
            if ( savables[i] != null )
            {
                savable = savables[i];
            }
        }

        return savable;
    }

    public bool IsCharacterOnLocalPlanet
    {
        get { return charGrav.GravityCenter == planet; }
    }

    public void Save()
    {
        Save( planet );
    }
}
