/*
 * Controls a walking enemy. It moves along its facing at its current speed under gravity, turns
 * around when blocked sideways with a one-second cooldown, kills the player on contact and takes
 * damage from projectiles. When its health runs out, a coroutine flings it into depth and down,
 * then hands it to the manager's enemy pool. Leaving the Goal trigger sends it back to its first
 * start position at a higher speed, and spawn resets a pooled enemy for reuse.
 */
using UnityEngine;
using System.Collections;

public class Movement : MonoBehaviour {

    [SerializeField]
    private float startingForwardSpeed = 5f;

    // The potential top speed of the enemy
    [SerializeField]
    private float maxForwardSpeed = 20f;

    [SerializeField]
    protected int maxHealth = 2;
    private float forwardSpeed = 5f;
    private float vSpeed;
    private float turnTimer;
    private bool turn = true;
    protected int health;
    private Vector3 spawnPos;
    private CharacterController cc;
    private ManagerScript ms;
    private bool alive = true;

    void Start () {
        cc = GetComponent<CharacterController> ();
        cc.detectCollisions = true;
        forwardSpeed = startingForwardSpeed;
        ms = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<ManagerScript>();
        spawnPos = transform.position;
    }

    // Update is called once per frame
    void Update () {
        if (alive) {
            // collisionFlags come from the previous Move, so an enemy that was on the ground has
            // its fall speed cleared.
            if ((cc.collisionFlags & CollisionFlags.Below) != 0) {
                vSpeed = 0f;
            } else {
                vSpeed += Physics.gravity.y * (Time.deltaTime);
            }
            if (Time.time > turnTimer) { turn = true; }
            Vector3 motion = new Vector3 (forwardSpeed, vSpeed, 0);
            // Rotating the motion makes an enemy at yaw 180 walk toward -x with the same speed
            // value.
            motion = transform.rotation * motion;
            cc.Move (motion * (Time.deltaTime));
        }
    }

    void OnControllerColliderHit (ControllerColliderHit hit) {
        if (hit.gameObject.tag.Equals ("Player")) {
            hit.gameObject.GetComponent<FirstPersonController> ().killPlayerDelegate ();
        } else if (hit.gameObject.tag.Equals ("Projectile")) {
            if (hit.gameObject.GetComponent<Bullet> ().getActive ()) {
                dealDamage (hit.gameObject.GetComponent<Bullet> ().getDamage (), hit.normal);
                hit.gameObject.GetComponent<Bullet> ().storeBullet ();
            }
        }
        // Only side contacts can turn the enemy, and contacts with projectiles never do; turnTimer
        // blocks another turn for one second.
        if ((cc.collisionFlags & CollisionFlags.Sides) == 0) { return; }
        if (turn && !hit.gameObject.tag.Equals("Projectile")) {
            turn = false;
            turnTimer = Time.time + 1;
            transform.Rotate (new Vector3 (0, 180, 0));
        }
    }

    private void OnTriggerExit (Collider other) {
        if (other.gameObject.name.Equals ("Goal")) {
            respawn ();
        }
    }

    private void killSelf () {
        ms.killEnemy(gameObject, gameObject.name);
    }

    // Restore enemy to alive state
    public void spawn () {
        health = maxHealth;
        forwardSpeed = startingForwardSpeed;
        alive = true;
        // Clears the dying state and turns the component, collider and collision detection back on
        // for a pooled reuse.
        enabled = true;
        GetComponent<Collider> ().enabled = true;
        GetComponent<CharacterController> ().detectCollisions = true;
    }

    /* Return the enemy to its starting position
     * and increase its speed up to the maximum.
     */
    private void respawn () {
        // spawnPos is recorded once in Start, so this returns the enemy to where it was at its
        // first activation.
        transform.position = spawnPos;
        vSpeed = 0;
        // Speed climbs by the starting speed on each exit: with the defaults it goes 5, 10, 15, 20
        // and then stays at the 20 cap.
        forwardSpeed += startingForwardSpeed;
        if (forwardSpeed > maxForwardSpeed) {
            forwardSpeed = maxForwardSpeed;
        }
        setRotation ();
    }

    /*  Perform the motion that drags an enemy from the scene and then remove them from play.
     */
    public void killDelegate (Vector3 dir) {
        GetComponent<Collider> ().enabled = false;
        StartCoroutine (killForce (dir.x));
        cc.detectCollisions = false;
    }

    /* Coroutine that forces the enemy to fly towards off the screen. Kill 
     * the enemy once they are sufficiently far from the player.
     */
    public IEnumerator killForce (float killDir) {
        // An enemy already dying keeps its one death motion.
        if (!alive) { yield break; }
        alive = false;
        // killDir is the x part of the given direction: 1 targets 2 units toward -x, and -1
        // targets 2 units toward +x, at depth 5.
        Vector3 target = new Vector3 (transform.position.x + killDir * -2, 0, 5);
       

        vSpeed = 5;
        float hSpeed = 0.0f;
        while (Mathf.Abs (transform.position.z - target.z) >= 0.1f && this.transform.position.y > -30f) {
            Vector3 move = (target - transform.position).normalized * 10f;
            // A minimum depth speed of 0.1 keeps the enemy moving toward z 5.
            if (move.z < .1f) {
                move.z = .1f;
            }
            vSpeed += Physics.gravity.y * (Time.deltaTime);
            move.y = vSpeed;
            cc.Move (move * (Time.deltaTime));
            hSpeed = move.x;
            yield return null;
        }

        // The enemy then falls with its last horizontal speed until below y -30 before it is
        // returned to the pool.
        while (this.transform.position.y > -30f) {
            vSpeed += Physics.gravity.y * (Time.deltaTime);
            cc.Move (new Vector3 (hSpeed, vSpeed, 0) * (Time.deltaTime));
            yield return null;
        }
        killSelf ();
    }

    // Deal damage and kill the enemy once its health runs out
    public void dealDamage (int dmg, Vector3 dir) {
        health -= dmg;
        // Health can go below zero; for example, 2 health hit for 3 leaves -1, which still
        // triggers the death.
        if (health <= 0) {
            StartCoroutine (killForce (dir.x));
        }
    }

    public void setRotation () {
        if (Random.value > 0.5f) {
            transform.rotation = Quaternion.Euler (0, 180, 0);
        } else {
            transform.rotation = Quaternion.Euler (0, 0, 0);
        }
    }

    public void setRotation (int facing) {
        // 0 faces +x and any other value faces -x, matching the manager's 0 or 1 wave facing.
        if (facing == 0) {
            transform.rotation = Quaternion.Euler (0, 0, 0);
        } else {
            transform.rotation = Quaternion.Euler (0, 180, 0);
        }
    }

    private bool isGrounded () {
        if (Physics.Raycast (transform.position, Vector3.down, 0.2f)) {
            return true;
        }
        return false;
    }

    public bool getAlive () { return alive; }
}
