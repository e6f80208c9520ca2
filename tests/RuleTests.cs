/*
 * Checks rules underneath whole-scene play: Vector3Polar conversion and angle wrapping, Planet's
 * gravity falloff, Move keeping the radius, stacking of two touching items, Tools.Measure
 * returning its result, and loading another player's save.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules that play rests on: polar positions, gravity, stacking and saves.</summary>
public class RuleTests
{
    [Fact]
    public void PolarPositionsConvertBothWaysAndKeepTheirAnglesInOneTurn()
    {
        // The radius for (3, -4, 12) is sqrt(9 + 16 + 144) = 13, and converting back to a Vector3
        // must give the same vector.
        Vector3Polar p = new Vector3(3, -4, 12);
        Assert.Equal(13f, p.r, 4);
        Assert.Equal(new Vector3(3, -4, 12).ToString(), ((Vector3)p).ToString());

        // calcable brings both angles into one turn: theta -0.5 becomes 2π - 0.5 and phi 7 becomes
        // 7 - 2π.
        var wrapped = new Vector3Polar(1, -0.5f, 7f).calcable;
        Assert.Equal(2 * Mathf.PI - 0.5f, wrapped.theta, 4);
        Assert.Equal(7f - 2 * Mathf.PI, wrapped.phi, 4);

        // At the zero vector the angles are undefined, and theta must still come out as 0.
        Vector3Polar zero = Vector3.zero;
        Assert.Equal(0f, zero.theta);
    }

    [Fact]
    public void GravityIsFullInsideTheInnerRadiusFadesToTheOuterAndIsNoneBeyond()
    {
        Play.Start("game");
        var planet = new GameObject("P").AddComponent<Planet>();
        var grav = new GameObject("G").AddComponent<GravitationalObject>();
        // Pull sets both the polar position and the transform, so they agree before the radial
        // force is read.
        float Pull(float r)
        {
            grav.position = new Vector3Polar(r, 1, 1);
            grav.transform.position = grav.position;
            return planet.CalcForcePolar(grav).r;
        }

        // Full pull at 60, exactly half at 87.5 and none at 120.
        Assert.Equal(-9.81f, Pull(60), 3);
        Assert.Equal(-9.81f / 2, Pull(87.5f), 3);
        Assert.Equal(0f, Pull(120), 3);

        grav.GravityCenter = planet;
        grav.position = new Vector3Polar(60, 1, 1);
        // Once a gravity centre is set, a sideways Move keeps r at 60.
        grav.Move(new Vector3(5, 0, 0));
        Assert.Equal(60f, grav.position.r, 3);
    }

    [Fact]
    public void OfTwoTouchingItemsOnlyTheHigherOneAttachesToTheOther()
    {
        // Run in both type orders, so the rule depends on height and not on type. The higher item
        // is placed 0.5 above the lower one and must end under the lower one's GravObj parent.
        void Stack<TLow, THigh>() where TLow : AbstractItem where THigh : AbstractItem
        {
            Play.Start("game");
            Play.Lines("2");
            var low = Play.Find<TLow>();
            var high = Play.Find<THigh>();
            var highGrav = high.GetComponentInParent<GravitationalObject>();
            highGrav.position = low.GetComponentInParent<GravitationalObject>().position;
            highGrav.position.r += 0.5f;

            Play.Lines("2");

            Assert.Same(low.transform.parent, high.transform.parent);
            Assert.Equal(typeof(TLow).Name + " - GravObj", low.transform.parent.name);
        }

        Stack<DummyCube, Sign>();
        Stack<Sign, DummyCube>();
    }

    [Fact]
    public void MeasureReturnsWhatTheDelegateReturns()
    {
        Assert.Equal(2.5f, Tools.Measure<float>(new System.Func<float, float>(x => x * 2), 1.25f));
    }

    [Fact]
    public void AnotherPlayersSaveLoadsWithoutTheirCharacterAndSunAndAnUnknownKeyIsAnError()
    {
        Play.Start("game");
        Play.Lines("2");
        var saving = Play.Find<SavingSystem>();
        saving.Save();
        int characters = GameObject.FindGameObjectsWithTag("Character").Length;
        int suns = Object.FindObjectsOfType<Sun>().Length;

        // Loading the save at (300, 0, 0) adds no Character and no Sun. It adds four
        // GravitationalObjects beyond the scene's six, and an unknown key makes CreateObject throw
        // KeyNotFoundException.
        var planet = saving.Load(PlayerPrefs.GetString("save"), new Vector3(300, 0, 0));

        Assert.Equal(new Vector3(300, 0, 0).ToString(), planet.transform.position.ToString());
        Assert.Equal(characters, GameObject.FindGameObjectsWithTag("Character").Length);
        Assert.Equal(suns, Object.FindObjectsOfType<Sun>().Length);
        Assert.Equal(4, Object.FindObjectsOfType<GravitationalObject>().Length - 6);
        Assert.Throws<KeyNotFoundException>(() => saving.CreateObject("Rock", null));
    }
}
