using UnityEngine;
using System.Collections.Generic;

public class Pickup : MonoBehaviour {
    [SerializeField]
    private List<GameObject> allGuns;
    private GameObject containedGun;
    private Rigidbody r;
    private Collider c;

    // Use this for initialization
    void Start () {
        c = GetComponent<Collider> ();
        r = GetComponent<Rigidbody> ();
    }

    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// Once the crate lands it becomes a kinematic trigger, so it stays put and the player can pass
    /// through to collect it.
    /// </summary>
    private void OnCollisionEnter (Collision other) {
        toggleCollision (true);
    }

    public GameObject getPickup () { return containedGun; }
    public void setPickup (GameObject p) { containedGun = p; }

    // Move the current pickup into it's next location
    public void move (Vector3 newPos) {
        transform.position = newPos;
        toggleCollision (false);
    }
    
    // Control whether the pickup will clip with anything
    public void toggleCollision (bool setting) {
        c.isTrigger = setting;
        r.isKinematic = setting;
        r.velocity = Vector3.zero;
        r.useGravity = !setting;
    }
}
