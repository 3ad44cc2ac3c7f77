/*
 * Rocket launcher weapon: fires once per press of Fire1 after the cooldown has passed, drawing
 * rounds from the manager's RPG pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bazooka : Weapon {

    // Update is called once per frame
    void Update () {
        if (Input.GetButtonDown ("Fire1") && Time.time >= bulletTimer) {
            Fire ();
        }
    }

    public override Queue<GameObject> getBulletStore () {
        return GameObject.FindGameObjectWithTag ("GameManager").GetComponent<ManagerScript> ().getRPGStore ();
    }
}
