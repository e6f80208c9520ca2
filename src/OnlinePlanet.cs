/*
 * Animates a planet loaded from another player's save: it starts collapsed, grows to its saved
 * radius over ANIM_TIME seconds, stays for LifeTime seconds, then shrinks and removes itself.
 * Start records the saved radius and zeroes it, so during both animations the radius is timer /
 * ANIM_TIME of the saved value. Objects bound to it are frozen in place and its item spawner is
 * switched off. On unload, those objects and the planet are destroyed and OnlineSystem is told to
 * forget this ID.
 */
using System.Linq;

using UnityEngine;

public class OnlinePlanet : MonoBehaviour
{
    private const float ANIM_TIME = 5.0f;

    public string ID;
    public float LifeTime;
    private OnlineSystem onlineSystem;
    private Planet planet;

    /// <summary>
    /// Defaults to Intro, the first enum value, so growth starts on the first frame.
    /// </summary>
    private AnimState state;
    private float timer;

    private float planetRadius;

    private void Start()
    {
        onlineSystem = FindObjectOfType<OnlineSystem>();
        planet = GetComponent<Planet>();
        GetComponent<ItemSpawner>().enabled = false;
        planetRadius = planet.Radius;
        planet.Radius = 0;

        FreezeGravs();
    }

    private void FreezeGravs()
    {
        GravitationalObject[] gravs = GetPlanetGravs();
        foreach ( var g in gravs )
        {
            g.Motionless = true;
        }
    }

    private void IntroUpdate()
    {
        timer += Time.deltaTime;

        if ( timer >= ANIM_TIME )
        {
            timer = ANIM_TIME;
            state = AnimState.Idle;
        }

        // Growth is linear: with a saved radius of 50, a timer of 2.5 gives a radius of 25.
        planet.Radius = timer * planetRadius / ANIM_TIME;
    }

    private void OutroUpdate()
    {
        timer -= Time.deltaTime;

        if ( timer <= 0 )
        {
            timer = 0;
            Unload();
        }

        planet.Radius = timer * planetRadius / ANIM_TIME;
    }

    private void IdleUpdate()
    {
        LifeTime -= Time.deltaTime;

        if ( LifeTime <= 0 )
        {
            state = AnimState.Outro;
        }
    }

    private void Update()
    {

        switch ( state )
        {
            case AnimState.Intro:
                IntroUpdate();
                break;
            case AnimState.Outro:
                OutroUpdate();
                break;
            case AnimState.Idle:
                IdleUpdate();
                break;
        }
    }

    private void Unload()
    {
        GravitationalObject[] gravs = GetPlanetGravs();

        foreach ( var g in gravs )
        {
            Destroy( g.gameObject );
        }

        Destroy( planet.gameObject );
        onlineSystem.Remove( this );
    }

    private GravitationalObject[] GetPlanetGravs()
    {
        GravitationalObject[] gravs = FindObjectsOfType<GravitationalObject>();
        return gravs.Where( o => o.GravityCenter == planet ).ToArray();
    }

    private enum AnimState
    {
        Intro,
        Outro,
        Idle
    }
}
