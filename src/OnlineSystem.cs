/*
 * Periodically downloads a random save from the game server and spawns it as a temporary
 * OnlinePlanet, and uploads the local save when SavingSystem calls CheckIn. All of this runs only
 * once a player "id" exists in PlayerPrefs. At most one download and one upload are in flight at a
 * time; Update polls each WWW and clears it when done. A new download countdown runs only while
 * fewer than MaxPlanets are loaded. Spawned planets are tracked by their save ID until
 * OnlinePlanet calls Remove.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class OnlineSystem : MonoBehaviour
{
    public int MaxPlanets = 5;
    public float DistanceMax = 500;
    public float DistanceMin = 200;
    public float LoadTimeMin = 30;
    public float LoadTimeMax = 300;
    public float LifeTimeMin = 30;
    public float LifeTimeMax = 300;
    private float loadTimer;
    private const int MAX_POS_TRIES = 10;
    private const float MIN_DISTANCE_BETWEEN = 200f;

    /// <summary>
    /// Keyed by the remote save ID, which keeps the same save from being spawned twice at once.
    /// </summary>
    private readonly Dictionary<string, OnlinePlanet> loadedPlanets;

    private SavingSystem savingSystem;

    private WWW checkinWWW;
    private WWW loadWWW;

    public OnlineSystem()
    {
        this.loadedPlanets = new Dictionary<string, OnlinePlanet>();
    }

    private void Start()
    {
        savingSystem = FindObjectOfType<SavingSystem>();
        SetLoadTimer();
    }

    private void Update()
    {
        if ( IsOnlineReady )
        {
            if ( loadedPlanets.Count < MaxPlanets )
            {
                if ( loadWWW == null )
                {
                    loadTimer -= Time.deltaTime;

                    if ( loadTimer <= 0 )
                    {
                        Debug.Log( "Downloading random save..." );
                        loadWWW = new WWW( "http://api.games.example/games/snowyday/random.php?uid=" + PlayerPrefs.GetString( "id" ) );
                        // The next countdown is drawn when the request starts, but it only ticks
                        // once this request has been handled and loadWWW is null again.
                        SetLoadTimer();
                    }
                }
                else if ( loadWWW.isDone )
                {
                    if ( loadWWW.error == null )
                    {
                        // A malformed response is logged and dropped; either way loadWWW is
                        // cleared below, so polling resumes.
                        try
                        {
                            JSONObject j = new JSONObject( loadWWW.text );
                            Debug.Log( string.Format( "Received save from {0}", j["id"].str ) );
                            Load( j );
                        }
                        catch ( Exception ex )
                        {
                            Debug.LogException( ex );
                        }
                    }
                    else
                    {
                        Debug.LogError( string.Format( "Failed to receive: {0}", loadWWW.error ) );
                    }

                    loadWWW = null;
                }
            }

            if ( checkinWWW != null && checkinWWW.isDone )
            {
                Debug.Log( string.Format( "CheckIn finished: {0}", checkinWWW.text ) );

                checkinWWW = null;
            }
        }
    }

    private void SetLoadTimer()
    {
        loadTimer = UnityEngine.Random.Range( LoadTimeMin, LoadTimeMax );
    }

    public bool IsOnlineReady
    {
        get { return PlayerPrefs.HasKey( "id" ); }
    }

    public void CheckIn( string save )
    {
        // A check-in requested while another is still in flight is skipped, not queued.
        if ( IsOnlineReady && checkinWWW == null )
        {
            Debug.Log( "Checking in..." );
            WWWForm form = new WWWForm();
            form.AddField( "save", save );

            checkinWWW = new WWW( "http://api.games.example/games/snowyday/checkin.php?uid=" + PlayerPrefs.GetString( "id" ), form );
        }
    }

    public void Load( JSONObject data )
    {
        string id = data["id"].str;

        if ( !loadedPlanets.ContainsKey( id ) )
        {
            //Retry (x) times...
            bool finished = false;
            // Each try picks a point on a shell between DistanceMin and DistanceMax around the
            // world origin. If all MAX_POS_TRIES points land within MIN_DISTANCE_BETWEEN of a
            // loaded online planet, the save is not spawned.
            for ( int i = 0; i < MAX_POS_TRIES && !finished; i++ )
            {
                Vector3 pos = GetRandomPosition();

                if ( IsFarEnough( pos ) )
                {
                    finished = true;
                    // The embedded save string is unescaped before SavingSystem.Load parses it;
                    // loadForbidden is left false, so sun and character objects are left out.
                    data["save"].UnescapeString();
                    Planet p = savingSystem.Load( (string)data["save"], pos );
                    var onlinePlanet = p.gameObject.AddComponent<OnlinePlanet>();
                    onlinePlanet.ID = id;
                    onlinePlanet.LifeTime = UnityEngine.Random.Range( LifeTimeMin, LifeTimeMax );

                    loadedPlanets[id] = onlinePlanet;
                }
            }
        }
    }

    public void Remove( OnlinePlanet planet )
    {
        loadedPlanets.Remove( planet.ID );
    }

    private Vector3 GetRandomPosition()
    {
        float dist = UnityEngine.Random.Range( DistanceMin, DistanceMax );

        Vector3 normal = UnityEngine.Random.onUnitSphere;

        return normal * dist;
    }

    private bool IsFarEnough( Vector3 pos )
    {
        if ( loadedPlanets.Count > 0 )
        {
            // Only online planets are compared; with the default settings, the distance from the
            // origin is already at least 200.
            IEnumerable<float> d = loadedPlanets.Select( o => ( o.Value.transform.position - pos ).magnitude );

            float minDist = d.OrderBy( o => o ).First();

            return minDist >= MIN_DISTANCE_BETWEEN;
        }

        return true;
    }

}
