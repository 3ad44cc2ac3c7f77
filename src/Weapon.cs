/*
 * Base for weapons that fire pooled bullets. On Start it finds the Player-tagged object and takes
 * its bullet queue from the subclass through getBulletStore, so Fire must not run before Start.
 * Fire picks a facing from the player's rotation, reuses a queued bullet if there is one or
 * instantiates the prefab, then sets speed, direction and rotation, and stores in bulletTimer the
 * time when the next shot is allowed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Weapon : MonoBehaviour
{
    public GameObject bulletPrefab;
    Queue<GameObject> storedBullets;
    public float bulletSpeed;
    public float bulletDelay;
    protected float bulletTimer;
    public Vector3 bulletOffset;
    int facing;
    protected GameObject player;
    public abstract Queue<GameObject> getBulletStore();
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        storedBullets = getBulletStore();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    protected void Fire()
    {
        //shoot from wherever we are, and at the right rotation.
        //also set the delay timer
        if (player.transform.rotation.y > 0)
        {
            facing = -1;
        }
        else
        {
            facing = 1;
        }
        GameObject b;
        if (storedBullets.Count > 0)
        {
            // A reused bullet needs its position, active state, time-to-live and velocity reset by
            // hand, while a new instance starts fresh from the prefab.
            b = storedBullets.Dequeue();
            b.transform.position = transform.position + bulletOffset * facing;
            b.SetActive(true);
            b.GetComponent<Bullet>().setActive(true);
            b.GetComponent<Bullet>().setTTLTimer();
            b.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
        else
        {
            b = Instantiate(bulletPrefab, transform.position + bulletOffset * facing, Quaternion.identity);
        }
        b.GetComponent<Bullet>().setSpeed(bulletSpeed);
        b.GetComponent<Bullet>().setDir(new Vector3(1*facing, 0, 0));
        b.GetComponent<Bullet>().setRotation(facing);
        bulletTimer = Time.time + bulletDelay;
    }




}
