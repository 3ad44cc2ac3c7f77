/*
 * Plays the game headlessly on a static engine. Each test rebuilds the level with a seeded random
 * state through Play. It then feeds Program.Run command strings that advance frames with held
 * inputs, or click a GUI button, and checks positions, object pools and the returned status
 * string. The helpers find objects by tag, read the manager's private fields through reflection,
 * and run frames until a condition holds. They also stage scenes such as a crate pickup or an
 * enemy touching the player. Every test calls Play first, so the helpers work on a fresh level.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

// The stand-in engine is static: the tests run one at a time, each on a fresh level.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {
    /// <summary>
    /// Looked up again on every access by the GameManager object's name, so it always follows the
    /// object of the level that was built last.
    /// </summary>
    static ManagerScript Manager { get { return GameObject.Find ("GameManager").GetComponent<ManagerScript> (); } }

    /// <summary>
    /// Seeding after Level.Build makes the seed govern the draws made while frames run. Seed 9
    /// gives a normal first enemy and seed 4 a tank, as the pool tests below rely on.
    /// </summary>
    static void Play (int seed = 9) {
        Level.Build ();
        Random.InitState (seed);
    }

    /// <summary>
    /// Commands seen here are a frame count followed by held inputs ("30 Horizontal=1", "5 Fire1")
    /// or "click" plus a button label. The result is a status string, or "quit".
    /// </summary>
    static string Run (string command) { return Program.Run (command); }
    static float X (GameObject o) { return o.transform.position.x; }
    static float Y (GameObject o) { return o.transform.position.y; }
    static GameObject[] Enemies () { return GameObject.FindGameObjectsWithTag ("Enemy"); }
    static GameObject[] Shots () { return GameObject.FindGameObjectsWithTag ("Projectile"); }

    /// <summary>
    /// Checks done before each frame, so no frame runs if it already holds. The test fails once
    /// 3000 frames have passed without it.
    /// </summary>
    static void Until (Func<bool> done) {
        for (int i = 0; !done (); i++) {
            Assert.True (i < 3000, "timed out");
            Run ("1");
        }
    }

    static T Field<T> (object script, string name) {
        // GetField returns null for a name that is not a private instance field, so a misspelt
        // name ends in a NullReferenceException here, not a clean assertion.
        return (T) script.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (script);
    }

    // Hands the player a gun the way a crate does.
    static void Give (string gun) {
        Pickup crate = Level.Crate.GetComponent<Pickup> ();
        // Takes the gun of that name from the manager's allGuns list; Find yields null if there is
        // none.
        crate.setPickup (Field<List<GameObject>> (Manager, "allGuns").Find (g => g.name == gun));
        // One unit above the player with collision back on, so the next frame's contact performs
        // the swap.
        Level.Crate.transform.position = Level.Player.transform.position + new Vector3 (0, 1, 0);
        crate.toggleCollision (true);
        Run ("1");
    }

    // The first enemy of the wave, once it has started.
    static GameObject FirstEnemy () {
        Until (() => Enemies ().Length > 0);
        // One more frame after the wave appears, before the first enemy is taken.
        Run ("1");
        return Enemies ()[0];
    }

    // Puts the first enemy of the wave next to the player, walking toward it, and runs a frame.
    static string Touch (string input) {
        GameObject enemy = FirstEnemy ();
        // Just right of the player's start at x = -10, close enough to touch on the next frame.
        enemy.transform.position = new Vector3 (-8.95f, 0, 0);
        enemy.GetComponent<Movement> ().setRotation (1);
        return Run ("1 " + input);
    }

    // Holds the input for the frames, then runs until the player lands; returns the highest y.
    static float Peak (string input, int frames) {
        float peak = 0;
        // Runs at least frames frames, then keeps going while the player is above 0.001. A
        // one-frame tap is therefore still followed to the landing.
        for (int i = 0; i < frames || Y (Level.Player) > 0.001f; i++) {
            Assert.True (i < 600, "never landed");
            Run (i < frames ? "1 " + input : "1");
            peak = Math.Max (peak, Y (Level.Player));
        }
        return peak;
    }

    [Fact]
    public void TheGameStartsWithTheScoreACrateAndTheFirstWave () {
        Play ();
        // gui=0 is the score label showing a score of zero.
        Assert.EndsWith ("gui=0", Run ("1"));
        // The first crate never holds the Pistol, which the player already carries.
        Assert.NotEqual ("Pistol", Level.Crate.GetComponent<Pickup> ().getPickup ().name);
        Until (() => Enemies ().Length > 0);
        // The first enemy appears at (0, 7), checked to one decimal place.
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
        // Exact values: 16:9 gives -108, 4:3 gives -143 and a square screen -120.
        Assert.Equal (z, Camera.main.transform.position.z);
    }

    [Fact]
    public void CancelQuitsAfterThatFrame () {
        Play ();
        // Three frames are asked for, but Run returns "quit" after the first.
        Assert.Equal ("quit", Run ("3 Cancel"));
        Assert.Equal (1, Time.frameCount);
    }

    [Fact]
    public void RunningMovesThePlayerAndTurnsItWithItsGun () {
        Play ();
        Run ("30 Horizontal=1");
        // Thirty frames of running right move the player 2.5 units from x = -10.
        Assert.Equal (-7.5f, X (Level.Player), 3);
        Assert.Contains (" left gun=Pistol", Run ("1 Horizontal=-1"));
        // Facing left puts the gun's x to the left of the player's.
        Assert.True (X (Level.Player.GetComponentInChildren<Weapon> ().gameObject) < X (Level.Player));
    }

    [Fact]
    public void ALongerJumpRisesHigherAndThePlayerLandsAndStands () {
        Play ();
        float tap = Peak ("Jump", 1);
        float hold = Peak ("Jump", 15);
        // A one-frame tap must reach at least 0.01 but no more than a quarter of the fifteen-frame
        // peak.
        Assert.InRange (tap, 0.01f, hold / 4);
        Run ("30");
        Assert.Equal (0, Y (Level.Player), 3);
    }

    [Fact]
    public void JumpInMidAirDoesNothing () {
        float[] heights = new float[2];
        for (int i = 0; i < 2; i++) {
            Play ();
            Level.Player.transform.position = new Vector3 (-3, 0, 0);
            // From x = -3, twenty frames of running carry the player off the edge. heights[0] < 0
            // confirms it is falling when the Jump is held.
            Run ("20 Horizontal=1");
            Run (i == 0 ? "5" : "5 Jump");
            heights[i] = Y (Level.Player);
        }
        Assert.True (heights[0] < 0);
        Assert.Equal (heights[0], heights[1]);
    }

    [Fact]
    public void TheUndersideOfThePlatformStopsTheRise () {
        Play ();
        // Sixty frames of running place the player under the platform, whose underside at y = 3
        // caps the peak.
        Run ("60 Horizontal=1");
        Assert.Equal (3, Peak ("Jump", 15), 3);
        // The fall starts at the ceiling, so the jump is over well before an open one would be.
        Assert.InRange (Time.time, 1.5f, 2.2f);
    }

    [Fact]
    public void EnemiesWalkTurnAtWallsFallThroughThePitAndComeBackFasterUpToTheTopSpeed () {
        Play ();
        GameObject enemy = FirstEnemy ();
        List<float> speeds = new List<float> ();
        // Each pass waits for the enemy to drop below y = -2 and reappear above y = 6 at x = 0. It
        // skips two frames, then turns the distance covered over six frames into a speed by
        // multiplying by ten.
        while (speeds.Count < 4) {
            Until (() => Y (enemy) < -2);
            Until (() => Y (enemy) > 6);
            Assert.Equal (0, X (enemy), 3);
            Run ("2");
            float x = X (enemy);
            Run ("6");
            speeds.Add (Math.Abs (X (enemy) - x) * 10);
        }
        // Speed rises by 5 on each return and stops at 20: 10, 15, 20, 20.
        Assert.Equal (new[] { 10f, 15f, 20f, 20f }, speeds.ConvertAll (v => (float) Math.Round (v, 3)));
    }

    [Theory]
    [InlineData (9, "storedNormalEnemies")]
    [InlineData (4, "storedTankEnemies")]
    public void KilledEnemiesGoBackToTheirOwnPools (int seed, string pool) {
        Play (seed);
        GameObject enemy = FirstEnemy ();
        enemy.GetComponent<Movement> ().dealDamage (10, new Vector3 (1, 0, 0));
        Until (() => !enemy.activeSelf);
        Assert.Contains (enemy, Field<Queue<GameObject>> (Manager, pool));
    }

    [Fact]
    public void ThePistolFiresOnceAPressAndNotBeforeItsDelay () {
        Play ();
        Run ("1");
        // Fire1 held for five frames still gives one shot.
        Run ("5 Fire1");
        Assert.Single (Shots ());
        Run ("1");
        // Pressed again two frames later, inside the delay: no new shot.
        Run ("1 Fire1");
        Assert.Single (Shots ());
        Run ("12");
        // Fifteen frames after the first shot, the press fires.
        Run ("1 Fire1");
        Assert.Equal (2, Shots ().Length);
    }

    [Fact]
    public void TheMachineGunFiresWhileFireIsHeld () {
        Play ();
        Run ("1");
        Give ("MachineGun");
        Run ("30 Fire1");
        // Holding Fire1 for thirty frames leaves five active projectiles.
        Assert.Equal (5, Shots ().Length);
    }

    [Fact]
    public void BulletsFlyTheWayThePlayerFacesAndArePooledOnAWallOrWhenTheirTimeRunsOut () {
        Play ();
        Run ("1 Horizontal=-1");
        Run ("1 Fire1");
        GameObject shot = Shots ()[0];
        float x = X (shot);
        Run ("3");
        Assert.True (X (shot) < x);
        Run ("5");
        // Fired left, the bullet hits the wall within eight frames and goes back to the manager's
        // bullet store.
        Assert.False (shot.activeSelf);
        Assert.Contains (shot, Manager.getNBulletStore ());
        Run ("20 Horizontal=1");
        Run ("1 Fire1");
        // The next shot reuses that same pooled object.
        Assert.Same (shot, Assert.Single (Shots ()));
        Run ("29");
        Assert.True (X (shot) > x);
        Run ("1");
        // Fired right with no wall in reach, it stays active for the firing frame plus 29 and is
        // gone one frame later.
        Assert.False (shot.activeSelf);
    }

    [Theory]
    [InlineData (9, 2)]
    [InlineData (4, 4)]
    public void AnEnemyFliesOffAndIsPooledOnceBulletsTakeItsHealth (int seed, int hits) {
        // Seed 9's normal enemy falls to 2 pistol hits and seed 4's tank to 4.
        Play (seed);
        GameObject enemy = FirstEnemy ();
        for (int i = 0; i < hits; i++) {
            Assert.True (enemy.GetComponent<Movement> ().getAlive ());
            // Twenty frames let the pistol's delay pass; the enemy is then set at x = -7, right in
            // the line of fire.
            Run ("20");
            enemy.transform.position = new Vector3 (-7, 0, 0);
            Run ("1 Fire1");
            Run ("5");
        }
        Assert.False (enemy.GetComponent<Movement> ().getAlive ());
        // A further hit while it falls away does not throw it up again.
        Run ("40");
        float y = Y (enemy);
        enemy.GetComponent<Movement> ().dealDamage (1, new Vector3 (1, 0, 0));
        Run ("1");
        Assert.True (Y (enemy) < y);
        Until (() => !enemy.activeSelf);
        Assert.Empty (Shots ());
    }

    [Fact]
    public void ARocketBlastThrowsOffTheEnemiesWithinFiveUnitsAndTheRocketIsPooled () {
        Play (3);
        Run ("1");
        Give ("Bazooka");
        // Seed 3 is used, and the test waits until four enemies exist.
        Until (() => Enemies ().Length == 4);
        GameObject[] enemies = Enemies ();
        enemies[0].transform.position = new Vector3 (-6, 0, 0);
        // The enemy at x = -6 takes the rocket; the one at -3 is three units from it and inside
        // the blast. The other two stay where the wave put them.
        enemies[1].transform.position = new Vector3 (-3, 0, 0);
        Run ("1 Fire1");
        GameObject rocket = Shots ()[0];
        Until (() => !rocket.activeSelf);
        Assert.Contains (rocket, Manager.getRPGStore ());
        Until (() => !enemies[0].activeSelf && !enemies[1].activeSelf);
        Assert.True (enemies[2].activeSelf && enemies[3].activeSelf);
    }

    [Fact]
    public void WalkingIntoTheCrateSwapsTheGunScoresFloatsItsNameAndDropsANewCrate () {
        Play ();
        // The crate counts as resting once its Rigidbody turns kinematic, at y = 0.5.
        Until (() => Level.Crate.GetComponent<Rigidbody> ().isKinematic);
        Assert.Equal (0.5f, Y (Level.Crate), 3);
        string gun = Level.Crate.GetComponent<Pickup> ().getPickup ().name;
        Level.Player.transform.position = new Vector3 (6, 0, 0);
        // Placed at x = 6, the player walks into the crate.
        string status = Run ("30 Horizontal=1");
        Assert.Contains ("gun=" + gun, status);
        Assert.Contains ("text=" + gun + "@", status);
        // The pickup raises the score from 0 to 1.
        Assert.EndsWith ("gui=1", status);
        Assert.True (Y (Level.Text) > 1);
        // The new crate is dropped between x = -11.5 and -6.5.
        Assert.InRange (X (Level.Crate), -11.5f, -6.5f);
        Until (() => Level.Crate.GetComponent<Rigidbody> ().isKinematic);
        Assert.Equal (0.5f, Y (Level.Crate), 3);
        // The floating name ends parked at exactly x = 200.
        Until (() => X (Level.Text) == 200);
    }

    [Theory]
    [InlineData ("", 0)]
    [InlineData ("Horizontal=1", 0)]
    [InlineData ("", 180)]
    public void AnEnemysTouchKillsThePlayerWhoFliesOffAndGameOverOffersExit (string input, float facing) {
        Play ();
        Level.Player.transform.rotation = Quaternion.Euler (0, facing, 0);
        // Covers standing, running toward the enemy, and facing the other way.
        Assert.Contains ("gui=Game Over | Score: 0 | New Game | Exit Game", Touch (input));
        // It flies off at one speed, even while the enemy walks on into it.
        Run ("8");
        // After eight frames the dead player has moved between 1 and 1.5 units along z.
        Assert.InRange (Level.Player.transform.position.z, 1, 1.5f);
        Until (() => !Level.Player.activeSelf);
        Assert.Equal ("quit", Run ("click Exit Game"));
    }

    [Fact]
    public void FallingIntoTheGoalEndsTheRound () {
        Play ();
        Level.Player.transform.position = new Vector3 (-3, 0, 0);
        // From x = -3, sixty frames of running drop the player into the pit, where the Goal ends
        // the round.
        Assert.Contains ("gui=Game Over", Run ("60 Horizontal=1"));
    }

    [Fact]
    public void NewGameStartsTheRoundAfresh () {
        Play ();
        Run ("1");
        // The pickup in Give scores a point, so the reset to 0 checked below is a real change.
        Give ("Magnum");
        GameObject killed = FirstEnemy ();
        killed.GetComponent<Movement> ().dealDamage (10, new Vector3 (1, 0, 0));
        Until (() => !killed.activeSelf);
        Until (() => Enemies ().Length == 2);
        Touch ("");
        string status = Run ("click New Game");
        Assert.Contains ("player=(-10.0,0.0) right gun=Pistol", status);
        Assert.Contains ("enemies=-", status);
        // A non-kinematic Rigidbody shows the crate is falling again, not resting.
        Assert.False (Level.Crate.GetComponent<Rigidbody> ().isKinematic);
        Assert.Equal (0, Manager.getScore ());
        Assert.EndsWith ("gui=0", Run ("1"));
        // An enemy killed before the New Game is pooled once, not again.
        Assert.Single (Field<Queue<GameObject>> (Manager, "storedNormalEnemies"), e => e == killed);
    }

    [Fact]
    public void TheScoreLabelGivesWayToGameOverAndComesBackWithNewGame () {
        Play ();
        Assert.EndsWith ("gui=Game Over | Score: 0 | New Game | Exit Game", Touch (""));
        Run ("click New Game");
        Assert.EndsWith ("gui=0", Run ("1"));
    }

    [Fact]
    public void AnEnemyThrownByABlastWalksAgainWhenALaterWaveReusesIt () {
        Play ();
        Run ("1");
        Give ("Bazooka");
        GameObject enemy = FirstEnemy ();
        enemy.transform.position = new Vector3 (-6, 0, 0);
        Run ("1 Fire1");
        Until (() => !enemy.activeSelf);
        // A later wave takes the same object back out of the pool.
        Until (() => enemy.activeSelf);
        // It walks into the pit and, met by the Goal again, comes back at the spawn point.
        Until (() => Y (enemy) < -2);
        Until (() => Y (enemy) > 6);
    }
}
