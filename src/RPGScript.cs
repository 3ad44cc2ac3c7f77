using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RPGScript : Bullet
{
    [SerializeField] GameObject sphere;
    Vector3 startingSize = new Vector3(0.1f, 0.1f, 0.1f);
    [SerializeField] float explosionTime = 0.25f;
    Vector3 trigMove = new Vector3(0, 0.01f, 0);
    List<float> hitDist = new List<float>();
    void detonate()
    {
        //expand a sphere, knock back any enemies in range
        Collider[] thingsHit = Physics.OverlapSphere(transform.position, 5);
        //DEAL WITH ENEMIES HIT
        List<GameObject> enemiesHit = disableHits(thingsHit);
        //ANIMATION
        //start the animation, which when done knocks the enemies back
        StartCoroutine(anim(enemiesHit));
    }
    IEnumerator anim(List<GameObject> kills)
    {
        //we need to both destroy the enemies, and make the default scale of the sphere
        Vector3 start = sphere.transform.localScale;
        Vector3 end = new Vector3(20f, 20f, 20f);
        float t = 0;
        int count = 0;
        // Loops until the scale reaches 20, so explosionTime of zero or less would end on the
        // first frame, and the sphere never shrinks back until finishDet.
        while (sphere.transform.localScale.x < end.x)
        {
            t += Time.deltaTime;
            sphere.transform.localScale = Vector3.Lerp(start, end, t / explosionTime);
            // The upward nudge happens only on the first frame of each explosion.
            if (count == 0)
            {
                count = 1;
                sphere.transform.position += trigMove;
            }
            yield return null;
        }
            // Enemies are knocked back only after the sphere finishes growing, using the direction
            // from the rocket to each enemy.
            killHits(kills);
        finishDet();
    }
    List<GameObject> disableHits(Collider[] h)
    {
        //only deal with the enemies
        List<GameObject> rv = new List<GameObject>();
        for(int i = 0; i < h.Length; i++)
        {
            // Only tagged enemies are touched, and each must carry a Movement component.
            if(h[i].gameObject.tag.Equals("Enemy"))
            {
                // Disabling the collider and movement right away stops hit enemies acting during
                // the explosion.
                h[i].gameObject.GetComponent<Collider>().enabled = false;
                h[i].GetComponent<Movement>().enabled = false;
                rv.Add(h[i].gameObject);
            }
        }
        return rv;
    }
    void killHits(List<GameObject> l)
    {
        for (int i = 0; i < l.Count; i++)
        {
            l[i].GetComponent<Movement>().killDelegate(l[i].transform.position - transform.position);
        }
    }
    void finishDet()
    {
        // Resetting the scale and the nudge before pooling lets the next detonation grow from the
        // small size again, in the same place.
        sphere.transform.localScale = startingSize;
        sphere.transform.position -= trigMove;
        ms.storeRPG(gameObject);
    }
    public override void storeBullet()
    {
        // Stopping the rocket keeps the explosion centred where it hit.
        projSpeed = 0;
        detonate();
    }
}
