using UnityEngine;
using System.Collections.Generic;

public class Pistol : Weapon {

    // Update is called once per frame
    void Update () {
        if (Input.GetButtonDown ("Fire1") && Time.time >= bulletTimer) {
            Fire ();
        }
    }

    // Retrieve bullet store in manager to control precise timing for use
    public override Queue<GameObject> getBulletStore () {
        // Uses the same normal-bullet pool as MachineGun.
        return GameObject.FindGameObjectWithTag ("GameManager").GetComponent<ManagerScript> ().getNBulletStore ();
    }
}
