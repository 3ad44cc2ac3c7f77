/*
 * Runs the round. A timer launches enemy waves that reuse pooled enemies before instantiating new
 * ones, and the delay between waves shrinks as the score grows. It keeps capped queues of parked
 * bullets that weapons draw from and bullets return to. It also moves the single crate between
 * deployment fields, chooses the crate's next gun and pushes score and state to the HUD. The
 * game-over screen's button calls newGame, which resets the enemies, the player and the crate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManagerScript : MonoBehaviour {
    public enum EnemyType { Normal, Major, Flying }
    public enum gameState { inPlay, menu, gameOver }
    /// <summary>
    /// Defaults to inPlay, the enum's first value.
    /// </summary>
    private gameState currentState;
    private int score;

    // List of guns that can spawn from pickups
    [SerializeField]
    private List<GameObject> allGuns;

    private Vector3 offScreen = new Vector3 (100, 100, 0);

    // Crate that holds the current pickup
    [SerializeField]
    private GameObject crate;

    // Number of possible deployment fields
    [SerializeField]
    private List<GameObject> deploymentFields;

    // The enemy spawn point
    [SerializeField]
    private GameObject spawnPoint;

    // Player spawn point at the start of each game
    [SerializeField]
    private GameObject playerSpawnPoint;

    // Time between enemy spawns
    [SerializeField]
    private float spawnDelay = 5f;

    // Spacing between enemy spawns
    [SerializeField]
    private float spawnSpacing = .2f;

    // The prefab of the enemy that will spawn
    [SerializeField]
    private GameObject enemyPrefab;

    [SerializeField]
    private GameObject tankEnemyPrefab;

    // The list of currently active enemies
    private List<GameObject> activeNormalEnemies;

    // List of normal enemy objects ready to spawn
    private Queue<GameObject> storedNormalEnemies;
    /// <summary>
    /// Parked tank enemies; killEnemy routes any enemy whose name contains Tank into this queue.
    /// </summary>
    private Queue<GameObject> storedTankEnemies;

    // List for normal enemy bullets
    private Queue<GameObject> storedNormalBullets = new Queue<GameObject> ();

    private float spawnTimer;
    private float spawnSpacingTimer;
    private bool spawnChange = true;

    // List for large bullets 
    private Queue<GameObject> storedBigBullets;

    // List for RPGs
    private Queue<GameObject> storedRPGs;
    /// <summary>
    /// Score seen at the last spawn tick, used to apply the delay cut once per score change.
    /// </summary>
    private int lastScore;
    private HUD hd;

    [SerializeField]
    private GameObject player;

    [SerializeField]
    private GameObject textObject;

    // Use this for initialization
    void Start () {
        hd = Camera.main.GetComponent<HUD> ();
        deploymentFields = new List<GameObject>();
        // The deployment fields are rebuilt from objects tagged Field, replacing any list set in
        // the inspector.
        deploymentFields.AddRange (GameObject.FindGameObjectsWithTag ("Field"));
        activeNormalEnemies = new List<GameObject> ();
        storedNormalEnemies = new Queue<GameObject> ();
        storedTankEnemies = new Queue<GameObject> ();
        storedNormalBullets = new Queue<GameObject> ();
        storedBigBullets = new Queue<GameObject> ();
        storedRPGs = new Queue<GameObject> ();
        // Index 0 is moved out of the draw, so the first crate holds some other gun.
        setPickup (0);
    }

    // Update is called once per frame
    void Update () {
        if (Time.time >= spawnTimer) {
            spawnSelector ();
            if (score != lastScore) {
                lastScore = score;
                // The cuts add up. From 5, a tick that sees score 3 leaves 4.7, and a later tick
                // that sees 4 leaves 4.3; 1.5 is the floor.
                spawnDelay -= score*0.1f;
            }
            if (spawnDelay <= 1.5f) {
                spawnDelay = 1.5f;
            }
            spawnTimer = Time.time + spawnDelay;
        }
        if(Input.GetButtonDown("Cancel")) {
            Application.Quit();
        }
    }
    
    void OnGUI() {
        if (currentState.Equals(gameState.gameOver)) {
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
            GUIStyle centeredLabel = new GUIStyle(GUI.skin.GetStyle("Label"));
            centeredLabel.alignment = TextAnchor.UpperCenter;
            GUI.Label(new Rect(0, Screen.height/3, Screen.width, 36), "Game Over", centeredLabel);
            GUI.Label(new Rect(0, Screen.height/3 + 36, Screen.width, 36), "Score: " + score, centeredLabel);
            if(GUI.Button(new Rect(Screen.width/2-50, Screen.height/3 + 96, 100, 24), "New Game")) {
                newGame();
            }
            if(GUI.Button(new Rect(Screen.width/2-50, Screen.height/3 + 124, 100, 24), "Exit Game")) {
                Application.Quit();
            }
        }
    }

    public void newGame () {
        currentState = gameState.inPlay;
        hd.updateState (currentState);
        // Walks backwards because killEnemy removes each enemy from this list.
        for (int i = activeNormalEnemies.Count - 1; i >= 0; i--) {
            killEnemy (activeNormalEnemies[i], activeNormalEnemies[i].name);
        }
        activeNormalEnemies.Clear ();

        player.transform.position = playerSpawnPoint.transform.position;
        player.GetComponent<FirstPersonController> ().enabled = true;
        // respawnPlayer moves the pistol to the end of the gun list, and setPickup draws only from
        // the slots before the last.
        player.GetComponent<FirstPersonController> ().respawnPlayer ();
        player.SetActive(true);
        setPickup (resetGunList ());
        Vector3 p = placePickup ();
        crate.GetComponent<Pickup> ().move (p);
        score = 0;
        updateHUD (score);
    }

    public void gameOver () { currentState = gameState.gameOver; hd.updateState (currentState); }

    // Pick the type and number of enemies to spawn
    private void spawnSelector () {
        int count = 0; int type = 0;
        // About 30% of waves are tanks: one tank, or two tanks 30% of the time. The rest are 1 to
        // 4 normal enemies, because the integer Random.Range excludes 5.
        if (Random.value >= .7f) {
            type = 1;
            if (Random.value >= .7f) {
                count = 2;
            } else {
                count = 1;
            }
        } else {
            type = 0;
            count = Random.Range (1, 5);
        }

        StartCoroutine (spawnEnemy (type, count));
    }

    // Coroutine for spawning enemy based on specifications
    private IEnumerator spawnEnemy (int type, int count) {
        int spawned = 0;
        spawnSpacingTimer = Time.time + spawnSpacing;
        // Either 0 or 1, shared by every enemy in this wave.
        int facing = Random.Range (0, 2);
        while (spawned < count) {
            // Each enemy waits spawnSpacing seconds after the previous one, or after the wave
            // starts.
            while (Time.time < spawnSpacingTimer) {
                yield return null;
            }
            GameObject enemy;
            if (type == 0) {
                if (storedNormalEnemies.Count > 0) {
                    enemy = storedNormalEnemies.Dequeue ();
                    enemy.transform.position = spawnPoint.transform.position;
                    enemy.SetActive (true);
                } else {
                    enemy = Instantiate (enemyPrefab, spawnPoint.transform.position, Quaternion.identity);
                }
            } else {
                if (storedTankEnemies.Count > 0) {
                    enemy = storedTankEnemies.Dequeue ();
                    enemy.transform.position = spawnPoint.transform.position;
                    enemy.SetActive (true);
                } else {
                    enemy = Instantiate (tankEnemyPrefab, spawnPoint.transform.position, Quaternion.identity);
                }
            }

            // Pooled enemies come back with spent health and a dying state, so spawn must reset
            // them before use.
            enemy.GetComponent<Movement> ().spawn ();
            enemy.GetComponent<Movement> ().setRotation (facing);
            activeNormalEnemies.Add (enemy);

            spawned++;
            spawnSpacingTimer = Time.time + spawnSpacing;
            yield return null;
        }
    }

    public void killEnemy(GameObject enemy, string type) {
        // The pool is chosen by name, so tank instances must have Tank in their names.
        if (type.Contains ("Tank")) {
            storedTankEnemies.Enqueue (enemy);
        } else {
            storedNormalEnemies.Enqueue (enemy);
        }

        activeNormalEnemies.Remove (enemy);
        // The enemy is parked off screen and deactivated until spawnEnemy dequeues it.
        enemy.transform.position = offScreen;
        enemy.SetActive (false);
    }

    public void pickupCollected (GameObject newGun, Vector3 position) {
        score += 1;
        updateHUD (score);
        int gunLoc = -1;
        // Instantiate appends (Clone), so the text before the first '(' gives the prefab name; for
        // example, Pistol(Clone) becomes Pistol.
        string gunName = newGun.name.Substring (0, newGun.name.IndexOf ('('));
        position.z = 10;
        textObject.transform.position = position;
        textObject.GetComponent<TextMesh>().text = gunName;
        textObject.GetComponent<TextAnim>().anim();
        // Finds the collected gun's slot so setPickup can keep it out of the next draw.
        for (int i = 0; i < allGuns.Count; i++) {
            if (gunName.Equals (allGuns[i].name)) {
                gunLoc = i;
                break;
            }
        }
        setPickup (gunLoc);
        Vector3 p = placePickup ();
        crate.GetComponent<Pickup> ().move (p);
    }

    // Select new pickup to place into field
    private void setPickup (int loc) {
        // Moves the gun at loc to the last slot, and the exclusive upper bound then draws only
        // from the others. With 4 guns and loc 1, slots 1 and 3 swap and the draw is from 0 to 2.
        swap (allGuns, loc, allGuns.Count - 1);
        GameObject gun = allGuns [Random.Range (0, allGuns.Count - 1)];
        crate.GetComponent<Pickup> ().setPickup (gun);
    }

    private void swap (List<GameObject> l, int i, int j) {
        GameObject temp = l [i];
        l [i] = l [j];
        l [j] = temp;
    }

    public int getScore () {
        return score;
    }

    public void updateHUD (int newScore) {
        hd.updateScore (newScore);
    }

    private Vector3 placePickup () {
        // The loop body always returns on its first pass.
        while (true) {
            // The last field is never drawn, and the chosen field is swapped there afterwards, so
            // the next crate lands on a different field.
            int fieldLoc = Random.Range (0, deploymentFields.Count - 1);
            MeshRenderer field = deploymentFields[fieldLoc].GetComponent<MeshRenderer> ();
            // x is random within half the field's x extent around its center; for example, center
            // 10 with extent 4 gives 8 to 12. y sits half the y extent above the center, and z is
            // 0.
            Vector3 ePos = new Vector3 (Random.Range (field.transform.position.x - field.bounds.extents.x / 2f, field.transform.position.x + field.bounds.extents.x / 2f),
                field.transform.position.y + field.bounds.extents.y / 2f, 0);
            swap (deploymentFields, fieldLoc, deploymentFields.Count - 1);
            return ePos;
        }
    }

    private int resetGunList () {
        for (int i = 0; i < allGuns.Count; i++) {
            if (allGuns[i].name.Equals ("Pistol")) {
                return i;
            }
        }
        // Falls back to slot 0 when no gun is named exactly Pistol.
        return 0;
    }

    public GameObject getPistol() {
        int index = allGuns.FindIndex(x => x.name.Contains ("Pistol"));
        swap(allGuns, index, allGuns.Count-1);
        return allGuns[allGuns.Count-1];
    }

    public Queue<GameObject> getBulletStore (GameObject o) {
        // Returns the normal pool only when the given object is at its front; otherwise it returns
        // null.
        if (storedNormalBullets.Count > 0 && storedNormalBullets.Peek () == o) {
            return storedNormalBullets;
        }
        return null;
    }

    public void storeNormalBullet (GameObject o) {
        // Normal bullets keep at most 25 parked copies, big bullets 10 and RPGs 3; any object
        // returned beyond the cap is destroyed.
        if (storedNormalBullets.Count < 25) {
            storedNormalBullets.Enqueue (o);
            // Normal bullets park at (200, 100, 0) rather than at the shared off-screen point.
            o.transform.position = new Vector3 (200, 100, 0);
            o.SetActive (false);
        } else {
            Destroy (o);
        }
    }

    public void storeBigBullet (GameObject o) {
        if (storedBigBullets.Count < 10) {
            storedBigBullets.Enqueue (o);
            o.transform.position = offScreen;
            o.SetActive (false);
        } else {
            Destroy (o);
        }
    }

    public void storeRPG (GameObject o) {
        if (storedRPGs.Count < 3) {
            storedRPGs.Enqueue (o);
            o.transform.position = offScreen;
            o.SetActive (false);
        } else {
            Destroy (o);
        }
    }


    public Queue<GameObject> getNBulletStore () { return storedNormalBullets; }
    public Queue<GameObject> getBBulletStore () { return storedBigBullets; }
    public Queue<GameObject> getRPGStore () { return storedRPGs; }
}
