/*
 * Big bullet that sends itself back to the big-bullet pool when stored.
 */
using UnityEngine;
public class bigBulletScript : Bullet
{
    public override void storeBullet()
    {
        ms.storeBigBullet(gameObject);
    }
}
