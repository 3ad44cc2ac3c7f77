using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

// The stand-in engine is static: the tests run one at a time, each on a fresh level.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {
    static ManagerScript Manager { get { return GameObject.Find ("GameManager").GetComponent<ManagerScript> (); } }

    static void Play (int seed = 2) {
        Level.Build ();
        Random.InitState (seed);
    }

    static string Run (string command) { return Program.Run (command); }
    static float X (GameObject o) { return o.transform.position.x; }
    static float Y (GameObject o) { return o.transform.position.y; }
    static GameObject[] Enemies () { return GameObject.FindGameObjectsWithTag ("Enemy"); }
    static GameObject[] Shots () { return GameObject.FindGameObjectsWithTag ("Projectile"); }

    static void Until (Func<bool> done) {
        for (int i = 0; !done (); i++) {
            Assert.True (i < 3000, "timed out");
            Run ("1");
        }
    }

    static T Field<T> (object script, string name) {
        return (T) script.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (script);
    }

    // Hands the player a gun the way a crate does.
    static void Give (string gun) {
        Pickup crate = Level.Crate.GetComponent<Pickup> ();
        crate.setPickup (Field<List<GameObject>> (Manager, "allGuns").Find (g => g.name == gun));
        Level.Crate.transform.position = Level.Player.transform.position + new Vector3 (0, 1, 0);
        crate.toggleCollision (true);
        Run ("1");
    }

    // Puts the first enemy of the wave next to the player, walking toward it, and runs a frame.
    static string Touch (string input) {
        Until (() => Enemies ().Length > 0);
        GameObject enemy = Enemies ()[0];
        enemy.transform.position = new Vector3 (-8.95f, 0, 0);
        enemy.GetComponent<Movement> ().setRotation (1);
        return Run ("1 " + input);
    }

    // Holds the input for the frames, then runs until the player lands; returns the highest y.
    static float Peak (string input, int frames) {
        float peak = 0;
        for (int i = 0; i < frames || Y (Level.Player) > 0.001f; i++) {
            Run (i < frames ? "1 " + input : "1");
            peak = Math.Max (peak, Y (Level.Player));
        }
        return peak;
    }

    [Fact]
    public void TheGameStartsWithTheScoreACrateAndTheFirstWave () {
        Play ();
        Assert.EndsWith ("gui=0", Run ("1"));
        Assert.NotEqual ("Pistol", Level.Crate.GetComponent<Pickup> ().getPickup ().name);
        Until (() => Enemies ().Length > 0);
        Assert.Equal (0, X (Enemies ()[0]), 1);
        Assert.Equal (7, Y (Enemies ()[0]), 1);
    }

    [Theory]
    [InlineData (1280, 720, -108)]
    [InlineData (1024, 768, -143)]
    [InlineData (1000, 1000, -120)]
    public void TheCameraDistanceFollowsTheScreenAspect (int width, int height, float z) {
        Play ();
        Screen.width = width;
        Screen.height = height;
        Run ("1");
        Assert.Equal (z, Camera.main.transform.position.z);
    }

    [Fact]
    public void CancelQuitsAfterThatFrame () {
        Play ();
        Assert.Equal ("quit", Run ("3 Cancel"));
        Assert.Equal (1, Time.frameCount);
    }
}
