/*
 * Plays two players in turn against a ServerStandIn that is reached by pointing
 * HttpClient.DefaultProxy at it. The tests check ids, check-ins, and how another player's saved
 * planet appears, grows, lives and goes, as well as the failure path when no save exists.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Online play against the server stand-in on loopback, reached through the proxy setting.</summary>
public class OnlineTests
{
    private static void WithServer(Action play)
    {
        var server = ServerStandIn.Build("0");
        server.StartAsync().Wait();
        // The proxy is restored and the server stopped in finally, even when an assertion inside
        // play throws, so later tests see the old proxy.
        var before = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
        try
        {
            play();
        }
        finally
        {
            HttpClient.DefaultProxy = before;
            server.StopAsync().Wait();
        }
    }

    /// <summary>Gets an id on the title and starts the game; the player's prefs file.</summary>
    private static string StartPlayer(string prefs = null)
    {
        Play.Start("title", prefs);
        // "60" lets the title settle, then Jump plus "35" lines gets past the lid delay into the
        // game.
        Play.Lines("60", "1 Jump", "35");
        return Play.Prefs;
    }

    [Fact]
    public void PlayersGetIdsCheckInAndSeeAnotherPlayersPlanetGrowLiveShrinkAndGo()
    {
        WithServer(() =>
        {
            string prefsA = StartPlayer();
            string idA = PlayerPrefs.GetString("id");
            // Pausing saves, which logs a finished check-in. Reopening the title on player A's
            // prefs file logs the stored id instead of getting a new one.
            Assert.Contains("CheckIn finished: ", Play.Lines("1 Pause", "1"));
            Play.Start("title", prefsA);
            Assert.Contains("Use PlayerID: " + idA, Play.Lines("1"));

            StartPlayer();
            // The second player runs on a new prefs file, so it gets a different id and then
            // receives A's save.
            Assert.NotEqual(idA, PlayerPrefs.GetString("id"));
            Assert.Contains("Received save from " + idA, Play.Lines("1300"));
            var online = Play.Find<OnlinePlanet>();
            var planet = online.GetComponent<Planet>();
            Assert.InRange(online.transform.position.magnitude, 200f, 500f);
            Assert.Single(Object.FindObjectsOfType<Character>());
            Assert.Single(Object.FindObjectsOfType<Sun>());
            // Four items orbit the received planet, while only one Character and one Sun remain in
            // the scene.
            Assert.Equal(4, Object.FindObjectsOfType<AbstractItem>().Count(i => i.GetComponentInParent<GravitationalObject>().GravityCenter == planet));
            Assert.InRange(planet.Radius, 0.1f, 49f);

            Play.Lines("300");
            // The received planet starts between 0.1 and 49 in radius, reaches 50 after "300"
            // lines, and is destroyed after "3000" more.
            Assert.Equal(50f, planet.Radius);

            Play.Lines("3000");
            Assert.True(online == null);
        });
    }

    [Fact]
    public void WithNoOtherPlayersSaveTheFailureIsLoggedAndTheGameGoesOn()
    {
        WithServer(() =>
        {
            StartPlayer();
            string output = Play.Lines("1300");
            // A 404 for the missing save is logged, and the check-in and the game both carry on.
            Assert.Contains("Failed to receive: 404", output);
            Assert.Contains("CheckIn finished: ", output);
            Assert.Null(Play.Find<OnlinePlanet>());
            Assert.Equal("game", Engine.LoadedLevel);
        });
    }
}
