/*
 * Base projectile that moves each frame along a set direction and speed and reacts to the first
 * thing it collides with. It returns itself through the subclass's storeBullet when it hits
 * something or its lifetime ends. Damage is applied only to enemies that carry a Movement
 * component.
 */
using UnityEngine;

public abstract class Bullet : MonoBehaviour {
    [SerializeField]
    protected int damage = 1;

    [SerializeField]
    protected float ttl = 3f;

    protected bool active = true;
    protected float projSpeed;
    protected Vector3 dir;
    /// <summary>
    /// Expiry time for this projectile, separate from any weapon's timer; setTTLTimer restarts it
    /// from the current time.
    /// </summary>
    private float bulletTimer;
    protected ManagerScript ms;

    public void Start () {
        setTTLTimer ();
        ms = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<ManagerScript> ();
    }

    // Update is called once per frame
    void Update () {
        if (Time.time >= bulletTimer) {
            storeBullet ();
            GetComponent<Rigidbody>().rotation = Quaternion.identity;
        }
        transform.position += dir * projSpeed * Time.deltaTime;
    }

    public void OnCollisionEnter (Collision other) {
        // The active flag lets only the first collision count; later contacts are ignored until
        // setActive(true) is called.
        if (active) {
            active = false;
            if (other.gameObject.tag.Equals ("Enemy")) {
                hitEnemy (other.gameObject, other.contacts [0].normal);
            } else {
                storeBullet ();
            }
        }
    }

    protected void hitEnemy (GameObject e, Vector3 dir) {
        if (e.activeSelf) {
            if (e.GetComponent<Movement> ()) {
                e.GetComponent<Movement> ().dealDamage (damage, dir);
                storeBullet ();
            }
        }
    }

    public void setDir (Vector3 newDir) { dir = newDir; }
    public void setSpeed (float newSpeed) { projSpeed = newSpeed; }
    /// <summary>
    /// Positive values face +x (yaw 0); zero or negative values face the other way (yaw 180).
    /// </summary>
    public void setRotation (int rot) {
        if (rot > 0) {
            transform.rotation = Quaternion.Euler (new Vector3 (0, 0, 0));
        } else {
            transform.rotation = Quaternion.Euler (new Vector3 (0, 180, 0));
        }
    }
    public int getDamage () { return damage; }
    public bool getActive () { return active; }
    public void setTTLTimer () { bulletTimer = Time.time + ttl; }
    public void setActive (bool b) { active = b; }

    public abstract void storeBullet ();
}
