using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the engine's scene and prefab files would hold, built in code: names, tags, children,
/// inspector values and placeholder art. No game logic.
/// </summary>
public static class Scenes
{
    private static GameObject grav, planet, character, sun, branch, dummyCube, sign, snowball, trace;

    /// <summary>Builds the prefabs once and registers the scenes "splash", "title" and "game".</summary>
    public static void Register()
    {
        // The prefabs are built only on the first call, with grav as the marker; the three scenes
        // are added again on every call.
        if (grav == null) BuildPrefabs();
        Engine.AddScene("splash", Splash);
        Engine.AddScene("title", Title);
        Engine.AddScene("game", Game);
    }

    /// <summary>
    /// The parent is set through transform.parent, which keeps the new object's world placement;
    /// under a parent at the origin the local position stays zero.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    private static Collider Sphere(GameObject go, bool trigger)
    {
        var collider = go.AddComponent<Collider>();
        collider.isTrigger = trigger;
        return collider;
    }

    private static void BuildPrefabs()
    {
        // While this is true, every new GameObject is a prefab: it is kept out of the scene list,
        // so Find skips it, and it gets no OnEnable. It must be turned off again at the end, or
        // scene objects would become prefabs too.
        Engine.MakingPrefabs = true;

        // Built first because Item gives every item a reference to grav, which would still be null
        // if this came later.
        grav = Make("_GRAV", null, "GravObj");
        grav.AddComponent<GravitationalObject>();

        trace = Make("Trace");
        trace.AddComponent<Trace>();
        Make("Sprite", trace).AddComponent<SpriteRenderer>();

        // dummyCube receives the root and cube is the child, so the AudioSource sits on the child
        // beside the item.
        var cube = Item<DummyCube>("DummyCube", out dummyCube);
        var cubeSound = cube.gameObject.AddComponent<AudioSource>();
        cubeSound.clip = new AudioClip("CubeBeep", 0.5f);
        // The clip does not play when a copy is made.
        cubeSound.playOnAwake = false;

        var signItem = Item<Sign>("Sign", out sign);
        var text = Make("Text", signItem.gameObject).AddComponent<TextMesh>();
        text.font = new Font("SignFont");
        text.fontSize = 60;
        signItem.GUISkin = new GUISkin { customStyles = new[] { new GUIStyle { name = "SignTextBox" }, new GUIStyle { name = "SignCloseButton" } } };

        Item<Branch>("Branch", out branch);
        Item<Snowball>("Snowball", out snowball).TraceSprite = new Sprite("SnowballTrace");

        planet = Make("_PLANET", null, "Planet");
        planet.AddComponent<Planet>();
        var spawner = planet.AddComponent<ItemSpawner>();
        // Every item root must be built above this line, since the array takes the references as
        // they are now. Weights runs parallel to Items, with one entry per item.
        spawner.Items = new[] { branch, dummyCube, sign, snowball };
        spawner.Weights = new[] { 1, 1, 1, 1 };
        spawner.MinTime = 10;
        spawner.MaxTime = 20;
        planet.AddComponent<TracingSystem>().TraceObject = trace;
        Sphere(planet, false);

        sun = Make("_SUN");
        sun.AddComponent<Sun>();

        character = Make("_CHAR");
        var player = character.AddComponent<Character>();
        // The snowball root, with its GravitationalObject, not the Snowball child.
        player.SnowballObject = snowball;
        player.CursorNormalTexture = new Texture("CursorNormal");
        player.CursorHoldingTexture = new Texture("CursorHolding");
        player.CursorRotatingTexture = new Texture("CursorRotating");
        player.CursorUsingTexture = new Texture("CursorUsing");
        player.CursorDeletingTexture = new Texture("CursorDeleting");
        player.DeletePlopSound = new AudioClip("Plop", 0.3f);
        player.ActDistance = 3f;
        // Two MouseLook components split the axes: the character takes MouseX and its camera child
        // takes MouseY.
        character.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseX;
        character.AddComponent<FPSController>();
        var motor = character.AddComponent<FPSMotor>();
        motor.StepSprite = new Sprite("Footprint");
        motor.JumpForce = 5;
        motor.PushBackSpeed = 8;
        var compass = character.AddComponent<Compass>();
        compass.CompassTexture = new Texture("Compass");
        compass.NeedleTexture = new Texture("CompassNeedle");
        Sphere(character, true);
        var camera = Make("Camera", character, "MainCamera");
        // Set after parenting, so the camera sits 1.5 units above the character's origin.
        camera.transform.localPosition = new Vector3(0, 1.5f, 0);
        camera.AddComponent<Camera>();
        camera.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseY;
        Make("ParticleSystem", character).AddComponent<ParticleSystem>();
        var feet = Make("FeetSoundSystem", character);
        feet.AddComponent<FeetSoundSystem>().StepSound = new AudioClip("Step", 0.3f);
        Make("Left", feet).AddComponent<AudioSource>();
        Make("Right", feet).AddComponent<AudioSource>();

        Engine.MakingPrefabs = false;
    }

    /// <summary>An item prefab: a root tagged GravObj with a GravitationalObject, and a child tagged
    /// Item with the item and a trigger collider.</summary>
    private static T Item<T>(string name, out GameObject prefab) where T : AbstractItem, new()
    {
        // Root and child share the name; only their tags tell them apart.
        prefab = Make(name, null, "GravObj");
        prefab.AddComponent<GravitationalObject>();
        var child = Make(name, prefab, "Item");
        var item = child.AddComponent<T>();
        item.GravObj = grav;
        Sphere(child, true);
        return item;
    }

    /// <summary>
    /// AddComponent sends OnEnable at once for an enabled Behaviour on an active scene object, so
    /// fields set afterwards, such as Images here, are not yet set when it runs.
    /// </summary>
    private static void Splash()
    {
        Make("Main Camera", null, "MainCamera").AddComponent<Camera>();
        var canvas = Make("Canvas");
        var images = new Image[2];
        for (int i = 0; i < images.Length; i++)
        {
            // Index 0 is StudioLogo and 1 is GameLogo; the fader receives them in that order.
            images[i] = Make(i == 0 ? "StudioLogo" : "GameLogo", canvas).AddComponent<Image>();
        }
        Make("ScreenColorFader").AddComponent<ScreenColorFader>().Images = images;
    }

    private static void Eyes()
    {
        // global:: is needed here and in Title, because inside Scenes the bare names mean these
        // methods.
        var eyes = Make("Eyes").AddComponent<global::Eyes>();
        eyes.UpperEye = Make("UpperEye", eyes.gameObject);
        eyes.LowerEye = Make("LowerEye", eyes.gameObject);
    }

    private static void Title()
    {
        Eyes();
        Make("Title").AddComponent<global::Title>();
    }

    private static void Game()
    {
        Eyes();

        var saving = Make("SavingSystem").AddComponent<SavingSystem>();
        // Each key is the same string as its prefab's name, and the item entries point at the
        // GravObj roots, not the item children.
        saving.Objects = new[]
        {
            Entry("_PLANET", planet), Entry("_GRAV", grav), Entry("_CHAR", character), Entry("_SUN", sun),
            Entry("Branch", branch), Entry("DummyCube", dummyCube), Entry("Sign", sign), Entry("Snowball", snowball)
        };
        // Read from the executable's folder each time this scene is built; a missing file throws
        // at that point.
        saving.NewPlanets = new[] { new TextAsset("NewPlanet", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "NewPlanet.json"))) };

        var online = Make("OnlineSystem").AddComponent<OnlineSystem>();
        online.LoadTimeMin = 10;
        online.LoadTimeMax = 20;
        online.LifeTimeMin = 20;
        online.LifeTimeMax = 40;

        var pause = Make("PauseMenu").AddComponent<PauseMenu>();
        Make("MouseSensitivityText", pause.gameObject).AddComponent<Text>();
        var slider = Make("MouseSensitivitySlider", pause.gameObject).AddComponent<Slider>();
        slider.minValue = 0.1f;
        slider.maxValue = 5f;
        Make("Resume", pause.gameObject).AddComponent<Button>().onClick.AddListener(pause.OnResumeClick);
        Make("BackToTitle", pause.gameObject).AddComponent<Button>().onClick.AddListener(pause.OnBackToTitleClick);
        Make("DeleteSave", pause.gameObject).AddComponent<Button>().onClick.AddListener(pause.OnDeleteSaveClick);

        var ambience = Make("AmbienceSystem");
        ambience.AddComponent<AudioSource>().playOnAwake = false;
        ambience.AddComponent<AmbienceSystem>().Sounds = new[]
        {
            new AmbienceSystem.AmbienceSound { Sound = new AudioClip("Wind", 6f), Volume = 0.6f },
            new AmbienceSystem.AmbienceSound { Sound = new AudioClip("Crow", 2f), Volume = 0.4f }
        };
    }

    private static SavingSystem.KVP Entry(string key, GameObject prefab)
    {
        return new SavingSystem.KVP { Key = key, Value = prefab };
    }
}
