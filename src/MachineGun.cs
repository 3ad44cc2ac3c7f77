/*
 * Automatic weapon: fires on every frame Fire1 is held once the cooldown has passed, drawing
 * rounds from the manager's normal bullet pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class MachineGun : Weapon {

    // Update is called once per frame
    void Update () {
        if (Input.GetButton ("Fire1") && Time.time >= bulletTimer) {
            Fire ();
        }
    }

    public override Queue<GameObject> getBulletStore () {
        return GameObject.FindGameObjectWithTag ("GameManager").GetComponent<ManagerScript> ().getNBulletStore ();
    }
}
