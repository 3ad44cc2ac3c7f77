/*
 * Drives the player: horizontal input turns and moves a CharacterController, a held jump button
 * adds tapering lift, and gravity pulls harder once the player is falling. Touching an enemy tells
 * the manager the game is over and starts a death coroutine that flings the player into depth and
 * down, then parks and deactivates the object. The manager later calls respawnPlayer to restore
 * the colliders, stop that coroutine and hand back a pistol. Touching a pickup swaps in a new
 * weapon instance parented to the player.
 */
using UnityEngine;
using System.Collections;

public class FirstPersonController : MonoBehaviour {

    [SerializeField]
    private float speed = 5f;

    [SerializeField]
    private float jumpAddon = 0.3f;

    [SerializeField]
    private float jumpTime = 0.25f;

    [SerializeField]
    private GameObject weapon;
    private Vector3 weaponOffset = new Vector3 (1.242f, 0.75f, 0f);
    private float verticalVelocity;
    private bool canJump = true;
    private float jumpTimer;
    private CharacterController cc;
    private ManagerScript manager;
    private IEnumerator death;
    private bool alive = true;

    void Start () {
        cc = this.gameObject.GetComponent<CharacterController> ();
        manager = GameObject.Find ("GameManager").GetComponent<ManagerScript> ();
    }

    // Update is called once per frame
    void Update () {
        if (alive) {
            float adjustedSpeed = ((Input.GetAxis ("Horizontal")) * speed);
            if (adjustedSpeed > 0) {
                transform.rotation = Quaternion.Euler (0, 0, 0);
            } else if (adjustedSpeed < 0) {
                transform.rotation = Quaternion.Euler (0, 180, 0);
            }

            // Grounded resets apply only when the player is not moving up, so a jump's upward
            // velocity survives its first frames near the ground.
            if (CheckGrounded () && verticalVelocity <= 0) {
                verticalVelocity = 0;
                jumpTimer = 0;
                canJump = true;
            }

            if (CheckGrounded () && Input.GetButtonDown ("Jump") && canJump) { //Initiate Jump
                verticalVelocity = 0;
                canJump = false;
                jumpTimer = jumpTime;
            }

            // The boost shrinks as the timer runs down. At 60 fps the first frame leaves about
            // 0.233 and adds 0.3 × 0.233 ≈ 0.07; later frames add less until the timer is spent or
            // the button is released.
            if (Input.GetButton ("Jump") && jumpTimer > 0) { // Press jump button to jump higher
                jumpTimer -= Time.deltaTime;
                verticalVelocity += jumpAddon * jumpTimer;
            }

            // Once the player falls faster than 1 unit per second, gravity is doubled, so descents
            // are quicker than ascents.
            if (verticalVelocity > -1) {
                verticalVelocity += Physics.gravity.y * Time.deltaTime;
            } else {
                verticalVelocity += Physics.gravity.y * 2 * Time.deltaTime;
            }

            Vector3 moveVector = new Vector3 (adjustedSpeed, verticalVelocity, 0);
            cc.Move (moveVector * Time.deltaTime);
        }
    }

    // Delegate to call when the player's death has been triggered
    public void killPlayerDelegate () {
        death = killForce ();
        StartCoroutine (death);
        manager.gameOver ();
        // Disabling the component stops input handling in Update, while the death coroutine keeps
        // running.
        this.enabled = false;
    }

    /* Trigger the user's death animation and prepare
     * to remove them from the scene.
     */
    public IEnumerator killForce () {
        // A player already dying keeps its one death motion.
        if (!alive) { yield break; }
        alive = false;
        // The death target is 2 units ahead in x and at depth 5. A yaw between 90 and 270 means
        // the player faces -x, so the target flips to 2 units behind.
        Vector3 target = new Vector3 (transform.position.x + 2, 0, 5);
        if (this.transform.rotation.eulerAngles.y > 90 && this.transform.rotation.eulerAngles.y < 270) {
            target.x = transform.position.x - 2;
        }
        verticalVelocity = 5;
        float hSpeed = 0.0f;
        while (Mathf.Abs (this.transform.position.z - target.z) >= 0.1f && this.transform.position.y > -30f) {
            Vector3 move = (target - this.transform.position).normalized * 10f;
            // A minimum depth speed keeps the loop moving toward z 5 even when the direction's z
            // part is small.
            if (move.z < .1f) {
                move.z = .1f;
            }
            verticalVelocity += Physics.gravity.y * (Time.deltaTime);
            move.y = verticalVelocity;
            cc.Move (move * (Time.deltaTime));
            hSpeed = move.x;
            yield return null;
        }
        // After reaching depth, the player keeps the last horizontal speed and falls until below y
        // -30.
        while (this.transform.position.y > -30) {
            verticalVelocity += Physics.gravity.y * (Time.deltaTime);
            cc.Move (new Vector3 (hSpeed, verticalVelocity, 0) * (Time.deltaTime));
            yield return null;
        }
        killPlayer ();
    }

    /* Remove the player from the scene once their
     * death animation has been completed
     */
    private void killPlayer () {
        gameObject.transform.position = new Vector3 (100, 100, 0);
        this.GetComponent<Collider> ().enabled = false;
        cc.detectCollisions = false;
        this.gameObject.SetActive (false);
    }

    // Restore players to an alive state and reposition them in their starting point.
    public void respawnPlayer () {
        alive = true;
        this.GetComponent<Collider> ().enabled = true;
        cc.detectCollisions = true;
        // Stops a death coroutine that may still be running, so it cannot later deactivate the
        // revived player.
        ceaseKillPlayer ();
        switchToWeapon (manager.getPistol ());
    }

    // Cease any ongoing death processes running on the player.
    private void ceaseKillPlayer () {
        StopAllCoroutines ();
    }

    // Replace current weapon during a pickup switch.
    private void switchToWeapon (GameObject newWeapon) {
        Destroy (weapon);
        // The offset is rotated by the player's facing, so at yaw 180 it becomes (-1.242, 0.75, 0)
        // and the weapon stays in front.
        weapon = Instantiate (newWeapon, this.transform.position + this.transform.rotation * weaponOffset, transform.rotation);
        weapon.transform.parent = this.transform;
    }

    private void OnTriggerEnter (Collider other) {
        if (other.gameObject.tag.Equals ("Pickup")) {
            switchToWeapon (other.GetComponentInParent<Pickup> ().getPickup ());
            // The new instance's name carries the (Clone) suffix that Instantiate adds, which the
            // manager strips to identify the gun.
            manager.pickupCollected (weapon, other.transform.position);
        } else if (other.gameObject.name.Equals ("Goal")) {
            this.manager.gameOver ();
        }
    }

    void OnControllerColliderHit (ControllerColliderHit hit) {
        if (hit.gameObject.tag == "Enemy") {
            killPlayerDelegate ();
        }
        // Hitting a ceiling sets velocity to -1, which already counts as falling for the doubled
        // gravity, and ends any jump boost.
        if (((cc.collisionFlags) & CollisionFlags.Above) != 0) {
            this.verticalVelocity = -1;
            this.jumpTimer = 0;
        }
    }

    // Verify that the player is on the ground and not a pickup or enemy
    private bool CheckGrounded () {
        RaycastHit hit;
        if (Physics.Raycast (transform.position, Vector3.down, out hit, .1f)) {
            // Enemies, pickups and trigger colliders under the feet do not count as ground, so
            // they cannot reset a jump.
            if (hit.collider.gameObject.tag.Equals ("Enemy") || hit.collider.gameObject.tag.Equals ("Pickup")) {
                return false;
            } else if (hit.collider.isTrigger) {
                return false;
            }
            return true;
        }
        return false;
    }
}
