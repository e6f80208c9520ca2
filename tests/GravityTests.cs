/*
 * Checks one GravitationalObject in an empty scene with a single Planet at the origin. A Rock
 * placed at r 60 falls over 180 frames to rest at the planet's Radius, 50 from the origin. A Save
 * and Load round trip through printed JSON keeps its position, tag and name.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GravityTests
{
    [Fact]
    public void GravObjFallsToTheSurfaceStaysThereAndSavesAndLoads()
    {
        Engine.AddScene("empty", () => { });
        Engine.LoadLevel("empty");
        var planet = new GameObject("Planet") { tag = "Planet" }.AddComponent<Planet>();
        var grav = new GameObject("Rock") { tag = "GravObj" }.AddComponent<GravitationalObject>();
        grav.position = new Vector3Polar(60, 1f, 2f);

        for (int i = 0; i < 180; i++) Engine.Frame();

        Assert.True(grav.IsOnGround);
        Assert.Equal(planet.Radius, grav.position.r, 3);
        Assert.Equal(50f, grav.transform.position.magnitude, 3);

        var loaded = new GameObject("Other").AddComponent<GravitationalObject>();
        loaded.Load(new JSONObject(grav.Save(null).Print(false)), null);
        Assert.Equal(grav.position, loaded.position);
        Assert.Equal("GravObj", loaded.tag);
        Assert.Equal("Rock", loaded.name);
    }
}
