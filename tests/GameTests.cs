/*
 * Drives whole scenes through Play. Each test starts a scene on a new or reused prefs file and
 * feeds input lines to the example's loop. It then asserts on scene objects, PlayerPrefs, Engine
 * state and the captured console text. StartGame is the shared way into the game scene, and
 * CharacterGrav looks the character's GravitationalObject up again on each read. Tests that
 * restart with Play.Prefs reopen the same prefs file, which is how a save written in one run
 * reaches the next.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What a player does, each played through the example's scenes as the lines are typed.</summary>
public class GameTests
{
    /// <summary>
    /// Found by the Character tag on every access instead of being kept in a field, so a scene
    /// loaded again by StartGame is picked up.
    /// </summary>
    private static GravitationalObject CharacterGrav
    {
        get { return GameObject.FindGameObjectWithTag("Character").GetComponent<GravitationalObject>(); }
    }

    /// <summary>
    /// A null prefs gives a new temporary file with no save; passing Play.Prefs reopens the last
    /// one. Tests read the loaded world only after the trailing "2" line.
    /// </summary>
    private static void StartGame(string prefs = null)
    {
        Play.Start("game", prefs);
        Play.Lines("2");
    }

    [Fact]
    public void SplashFadesAndAKeySkipsToTheTitle()
    {
        Play.Start("splash");
        Play.Lines("30");
        // After the "30" line the camera's red channel is expected between 0.4 and 0.6, and every
        // UI Image is still fully transparent.
        Assert.InRange(Camera.main.backgroundColor.r, 0.4f, 0.6f);
        Assert.All(Object.FindObjectsOfType<UnityEngine.UI.Image>(), image => Assert.Equal(0f, image.color.a));

        // The title is checked only after the "200" line that follows the key press, not right
        // after the press.
        Play.Lines("1 Use", "200");

        Assert.Equal("title", Engine.LoadedLevel);
    }

    [Fact]
    public void TitleWithoutServerLogsTheFailureStillOpensAndAKeyStartsTheGameOnceTheLidsShut()
    {
        Play.Start("title");
        // With no server answering, the title logs text containing "Error: " and writes no "id"
        // key, yet the eyes are fully open.
        Assert.Contains("Error: ", Play.Lines("60"));
        Assert.False(PlayerPrefs.HasKey("id"));
        Assert.True(Play.Find<Eyes>().IsFullyOpened);

        // After Jump, "28" lines still leave the title loaded and two more reach the game, which
        // pins how long the lids take to shut before the level changes.
        Play.Lines("1 Jump", "28");
        Assert.Equal("title", Engine.LoadedLevel);
        Play.Lines("2");
        Assert.Equal("game", Engine.LoadedLevel);
    }

    [Fact]
    public void TitleQuitsOnPause()
    {
        Play.Start("title");
        // Pause on the title sets Engine.Quit instead of opening a menu.
        Play.Lines("60", "1 Pause", "1");
        Assert.True(Engine.Quit);
    }

    [Fact]
    public void NewWorldComesFromNewPlanetJsonAndTheNextStartLoadsTheSave()
    {
        StartGame();
        // The prefs file is new and has no save, so the sign text and a theta of 0.5 are the
        // world's starting values.
        Assert.Equal("Welcome to\nthe \"snowy\" planet", Play.Find<Sign>().Text);
        Assert.Equal(0.5f, CharacterGrav.position.theta, 3);

        // Pause is played after walking because pausing saves (see the pause-menu test), and the
        // walked position is captured before the restart.
        Play.Lines("20 Vertical=1", "1 Pause");
        var walked = CharacterGrav.position;
        Assert.NotEqual(0.5f, walked.theta, 3);

        // Restarting on the same file must bring the character back at the walked theta and phi,
        // to three decimals, not at 0.5.
        StartGame(Play.Prefs);
        Assert.Equal("Welcome to\nthe \"snowy\" planet", Play.Find<Sign>().Text);
        Assert.Equal(walked.theta, CharacterGrav.position.theta, 3);
        Assert.Equal(walked.phi, CharacterGrav.position.phi, 3);
    }

    [Fact]
    public void WalkSlowWalkRunAndJumpWithFootprintsAndStepsOnAlternateFeet()
    {
        StartGame();
        Play.Lines("1 Mouse_X=90");
        var grav = CharacterGrav;
        // Returns the straight-line distance, through the Vector3Polar to Vector3 conversion, that
        // is covered while one line plays. grav is captured once so each call measures the same
        // object.
        float Moved(string line)
        {
            Vector3 before = grav.position;
            Play.Lines(line);
            return ((Vector3)grav.position - before).magnitude;
        }

        // Over "30" lines each, walk, slow walk and run are expected in the ratio 1 : 0.5 : 2, to
        // one decimal. The radius staying 50 shows that walking keeps the character on the
        // surface.
        Assert.Equal(1f, Moved("30 Vertical=1"), 1);
        Assert.Equal(0.5f, Moved("30 Vertical=1 SlowWalk"), 1);
        Assert.Equal(2f, Moved("30 Vertical=1 Run"), 1);
        Assert.Equal(50f, grav.position.r, 3);

        // Traces are counted before the jump so that only new ones are compared. One step on each
        // foot is expected to leave exactly two new Trace objects.
        int traces = Object.FindObjectsOfType<Trace>().Length;
        string steps = Play.Lines("1 Jump", "10");
        Assert.True(grav.position.r > 50.5f);
        Assert.Contains("Step on Left", steps);
        Assert.Contains("Step on Right", steps);
        Assert.Equal(traces + 2, Object.FindObjectsOfType<Trace>().Length);

        // The "60" further lines give the jump time to land.
        Play.Lines("60");
        Assert.True(grav.IsOnGround);
    }

    [Fact]
    public void WalkingIntoAnItemPushesBack()
    {
        StartGame();
        var cube = Play.Find<DummyCube>();

        Play.Lines("50 Vertical=1");

        // Walking forward for "50" lines must leave the two centres more than 0.75 apart, so the
        // character is kept off the cube.
        Assert.True((cube.transform.position - Play.Find<Character>().transform.position).magnitude > 0.75f);
    }

    [Fact]
    public void MouseTurnsTheCharacterAndTiltsTheCamera()
    {
        StartGame();
        var character = Play.Find<Character>().transform;
        var camera = character.GetComponentInChildren<Camera>().transform;
        Vector3 forward = character.forward;

        // Mouse_X turns the character body by 90 degrees, while Mouse_Y only tilts the child
        // camera, so the camera ends 30 degrees off the body's forward.
        Play.Lines("1 Mouse_X=90 Mouse_Y=-30");

        Assert.Equal(90f, Vector3.Angle(forward, character.forward), 1);
        Assert.Equal(30f, Vector3.Angle(character.forward, camera.forward), 1);
    }

    [Fact]
    public void CarryAnItemTurnItResetTheTurnDropItAndStackIt()
    {
        StartGame();
        var cube = Play.Find<DummyCube>();
        var camera = Play.Find<Character>().GetComponentInChildren<Camera>();

        // Looking down by 34 and holding grabs the cube, which is reparented to the camera.
        Play.Lines("1 Mouse_Y=-34", "1 Hold");
        Assert.Same(camera.transform, cube.transform.parent);

        Quaternion held = cube.transform.localRotation;
        Play.Lines("1 Hold Rotate", "3 Hold Rotate Mouse_X=3");
        // Multiplying by the inverse of the grab rotation cancels the cube's starting orientation,
        // leaving only the turn made while Rotate was held.
        Quaternion turn = cube.transform.localRotation * Quaternion.Inverse(held);
        Assert.Equal(90f, Vector3.Angle(Vector3.forward, turn * Vector3.forward), 1);
        // These Hold and Hold Rotate lines are expected to reset the local rotation to identity.
        // Both the forward and up axes are checked, since forward alone would still allow a roll.
        Play.Lines("30 Hold", "1 Hold Rotate", "1 Hold", "1 Hold Rotate", "1 Hold");
        Assert.Equal(0f, Vector3.Angle(Vector3.forward, cube.transform.localRotation * Vector3.forward), 1);
        Assert.Equal(0f, Vector3.Angle(Vector3.up, cube.transform.localRotation * Vector3.up), 1);

        // The last line has no Hold, so the cube is dropped after turning 45 degrees. It lands on
        // the sign and is stacked: the sign's GravitationalObject becomes its parent.
        Play.Lines("1 Hold Mouse_X=45 Mouse_Y=8.5", "5 Hold", "1");
        Assert.Same(Play.Grav("Sign").transform, cube.transform.parent);

        // The cube is picked up again and dropped elsewhere. After "120" lines it sits under its
        // own GravitationalObject, named after DummyCube, on the ground, with its up axis pointing
        // away from its gravity centre within one degree.
        Play.Lines("1 Mouse_Y=-10", "1 Hold", "1 Hold Mouse_X=-45", "1", "120");
        var grav = cube.GetComponentInParent<GravitationalObject>();
        Assert.Equal("DummyCube - GravObj", grav.name);
        Assert.True(grav.IsOnGround);
        Assert.Equal(0f, Vector3.Angle(grav.transform.position - grav.GravityCenter.transform.position, grav.transform.rotation * Vector3.up), 1);
    }

    [Fact]
    public void HoldingDeleteRemovesTheHeldItemWithAPlop()
    {
        StartGame();
        var cube = Play.Find<DummyCube>();

        // Delete must be held for a while: after these lines the cube is still tagged Item, and
        // only after another "15" is it untagged and detached.
        Play.Lines("1 Mouse_Y=-34", "1 Hold", "1 Hold Delete", "50 Hold Delete");
        Assert.Equal("Item", cube.tag);
        Play.Lines("15 Hold Delete");
        Assert.Equal("Untagged", cube.tag);
        Assert.Null(cube.transform.parent);

        // The Plop is logged once Hold is let go. The == null check is used instead of Assert.Null
        // because a destroyed Unity object compares equal to null even though the reference is not
        // null.
        Assert.Contains("Sound: Plop on DummyCube", Play.Lines("1", "170"));
        Assert.True(cube == null);
    }

    [Fact]
    public void UsingTheCubePlaysItsSoundAtPitchOneOverSize()
    {
        StartGame();
        Play.Find<DummyCube>().Size = 2;

        // Size 2 gives pitch 1 / 2, which is logged with two decimals as 0.50.
        Assert.Contains("Sound: CubeBeep on DummyCube, pitch 0.50", Play.Lines("1 Mouse_Y=-34", "1 Use"));
    }

    [Fact]
    public void UsingTheSignEditsItsTextTrimmedToTheBoxUntilClose()
    {
        StartGame();
        var sign = Play.Find<Sign>();
        var character = Play.Find<Character>();

        // The typed "\\n" reaches the loop as a backslash and n, since Play joins lines with real
        // line breaks, and the sign turns it into a line break. The text is cut where it stops
        // fitting the box, so " for the box" is dropped.
        Play.Lines("1 Mouse_X=45 Mouse_Y=-25.2", "1 Use", "type !\\nThis line is far too long for the box", "1");
        Assert.Same(sign, character.UsingItem);
        Assert.Equal("Welcome to\nthe \"snowy\" planet!\nThis line is far too long", sign.Text);
        // The show output prints the sign text with its line break escaped as \n again.
        Assert.Contains("the \"snowy\" planet!\\nThis line", Play.Lines("show"));

        // Close releases the sign and gives input back to the character.
        Play.Lines("click Close", "1");
        Assert.Null(character.UsingItem);
        Assert.True(character.InputEnabled);
    }

    [Fact]
    public void UsingTheSnowballRollsItAwayAndItGrows()
    {
        StartGame();
        var snowball = Play.Find<Snowball>();
        var character = Play.Find<Character>().transform;
        float distance = (snowball.transform.position - character.position).magnitude;

        // Turning 180 and looking down targets the snowball. After "300" lines it has grown to
        // Size 1 and rolled more than a unit farther away than it started.
        Play.Lines("1 Mouse_X=180 Mouse_Y=-40", "1 Use", "300");

        Assert.Equal(1f, snowball.Size, 3);
        Assert.True((snowball.transform.position - character.position).magnitude > distance + 1f);
    }

    [Fact]
    public void UseOnTheGroundMakesASnowballThatGrows()
    {
        StartGame();

        Play.Lines("1 Mouse_X=90 Mouse_Y=-50", "1 Use");
        // The test takes the last Snowball found as the new one; the count of 2 later is the
        // scene's own snowball plus this one.
        var made = Object.FindObjectsOfType<Snowball>().Last();
        Assert.Equal(0f, made.Size);

        Play.Lines("300");
        Assert.Equal(2, Object.FindObjectsOfType<Snowball>().Length);
        Assert.Equal(0.5f, made.Size, 3);
    }

    [Fact]
    public void ItemsFallFromTheSky()
    {
        StartGame();
        // A second planet is made 300 units out along x through the save system's _PLANET key, so
        // falling items have two possible gravity centres.
        var far = (Planet)Play.Find<SavingSystem>().CreateObject("_PLANET", null);
        far.transform.position = new Vector3(300, 0, 0);
        int items = Object.FindObjectsOfType<AbstractItem>().Length;

        Play.Lines("1300");
        // Skip(items) relies on the items found before the wait coming first, so only items added
        // during the "1300" lines are kept.
        var fallen = Object.FindObjectsOfType<AbstractItem>().Skip(items).Select(i => i.GetComponentInParent<GravitationalObject>()).ToList();
        Assert.NotEmpty(fallen);
        // The first fallen item is still in the air, with a polar r between 55 and 100, above the
        // radius-50 surface.
        Assert.True(fallen[0].position.r > 55f && fallen[0].position.r < 100f);

        Play.Lines("2000");
        Assert.True(fallen[0].IsOnGround);
        // At least one item must land on the far planet, and every fallen item ends 50 from its
        // own centre, to zero decimals.
        Assert.Contains(fallen, g => g.GravityCenter == far);
        Assert.All(fallen, g => Assert.Equal(50f, (g.transform.position - g.GravityCenter.transform.position).magnitude, 0));
    }

    [Fact]
    public void TheSkyTurnsFromDayToNight()
    {
        StartGame();
        var camera = Play.Find<Character>().GetComponentInChildren<Camera>();
        // Colours are compared by ToString so that tiny float differences below the printed
        // precision do not fail the test.
        Assert.Equal(new Color(0.4f, 0.6f, 1f).ToString(), camera.backgroundColor.ToString());

        Play.Lines("3600");

        Assert.Equal(new Color(0f, 0f, 0.1f).ToString(), camera.backgroundColor.ToString());
    }

    [Fact]
    public void HudDrawsTheCompassAndTheCursorOfTheAction()
    {
        StartGame();
        Play.Lines("1");
        // Engine.Draws holds the frame's draw calls as text, so the cursor, compass and turned
        // needle are matched by substring.
        Assert.Contains(Engine.Draws, d => d.Contains("texture CursorNormal"));
        Assert.Contains(Engine.Draws, d => d.Contains("texture Compass at"));
        Assert.Contains(Engine.Draws, d => d.Contains("texture CompassNeedle") && d.Contains("turned"));

        Play.Lines("1 Hold");
        // While Hold is pressed, the cursor texture switches from CursorNormal to CursorHolding.
        Assert.Contains(Engine.Draws, d => d.Contains("texture CursorHolding"));
    }

    [Fact]
    public void AmbienceSoundsPlayFinishAndWait()
    {
        StartGame();

        string output = Play.Lines("6000");

        // Each ambient sound is announced, played on AmbienceSystem, reported finished and then
        // followed by a wait.
        Assert.Matches(@"Play sound \{\w+\}\.\.\.\nSound: \w+ on AmbienceSystem", output);
        Assert.Matches(@"Sound \{\w+\} finished\.\nWait for", output);
    }

    [Fact]
    public void AutosaveWritesTheSave()
    {
        StartGame();
        Assert.False(PlayerPrefs.HasKey("save"));

        // Within "1200" lines the autosave logs and writes a save whose JSON includes the object
        // tagged Character.
        Assert.Contains("Saving planet", Play.Lines("1200"));

        Assert.Contains("\"tag\":\"Character\"", PlayerPrefs.GetString("save"));
    }

    [Fact]
    public void PauseMenuSavesSetsTheSensitivityResumesAndGoesBackToTitle()
    {
        StartGame();
        // Pausing saves, and the Character is no longer found while the menu is up.
        Assert.Contains("Saving planet", Play.Lines("1 Pause", "1"));
        Assert.True(PlayerPrefs.HasKey("save"));
        Assert.Null(Play.Find<Character>());

        Play.Lines("slide MouseSensitivitySlider 2.5", "1");
        Assert.Equal(2.5f, PlayerPrefs.GetFloat("sens", 1f));
        // The label repeats the slider value, matched exactly as the scene writes it.
        Assert.Equal("Mouse Sensitivty (2.5)", GameObject.Find("MouseSensitivityText").GetComponent<UnityEngine.UI.Text>().text);

        Play.Lines("click Resume", "1");
        var character = Play.Find<Character>().transform;
        Assert.Null(GameObject.Find("PauseMenu"));
        Vector3 forward = character.forward;
        Play.Lines("1 Mouse_X=10");
        // With sensitivity 2.5, Mouse_X=10 turns the character 10 × 2.5 = 25 degrees.
        Assert.Equal(25f, Vector3.Angle(forward, character.forward), 1);

        Play.Lines("1 Pause", "1", "click BackToTitle", "60");
        Assert.Equal("title", Engine.LoadedLevel);
    }

    [Fact]
    public void DeleteSaveGoesBackToTitleAndTheNextStartIsANewWorld()
    {
        StartGame();
        // DeleteSave after walking removes the "save" key and returns to the title.
        Play.Lines("20 Vertical=1", "1 Pause", "1", "click DeleteSave", "60");
        Assert.Equal("title", Engine.LoadedLevel);
        Assert.False(PlayerPrefs.HasKey("save"));

        StartGame(Play.Prefs);
        // With no save on the reused file, the character starts at theta 0.5 again instead of the
        // walked value.
        Assert.Equal(0.5f, CharacterGrav.position.theta, 3);
    }

    [Fact]
    public void TeleportPutsTheCharacterUprightOnAnotherPlanet()
    {
        StartGame();
        var planet = (Planet)Play.Find<SavingSystem>().CreateObject("_PLANET", null);
        planet.transform.position = new Vector3(300, 0, 0);

        // Teleport without a position puts the character at (300, 50, 0), which is 50 above the
        // planet centre along +y, upright, with the new planet as its gravity centre.
        Play.Find<Character>().Teleport(planet);
        Play.Lines("10");

        var grav = CharacterGrav;
        Assert.Same(planet, grav.GravityCenter);
        Assert.Equal(new Vector3(300, 50, 0).ToString(), grav.transform.position.ToString());
        Assert.Equal(0f, Vector3.Angle(Vector3.up, grav.transform.rotation * Vector3.up), 1);

        Play.Find<Character>().Teleport(planet, new Vector3Polar(50, 0.5f, 1f));
        Play.Lines("10");
        // With an explicit polar position, the character's up axis must point away from the planet
        // centre.
        Assert.Equal(0f, Vector3.Angle(grav.transform.position - planet.transform.position, grav.transform.rotation * Vector3.up), 1);
    }
}
