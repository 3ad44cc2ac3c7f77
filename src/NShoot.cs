/*
 * Normal bullet that stops moving and returns itself to the manager's normal bullet pool.
 */
using UnityEngine;

public class NShoot : Bullet {

    public override void storeBullet () {
        projSpeed = 0f;
        ms.storeNormalBullet (this.gameObject);
    }
}
