/*
 * Moves the object by a fixed step every frame for a set time, holds it still for a second set
 * time, then parks it at a fixed off-screen position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextAnim : MonoBehaviour
{
    float timer;
    float secondTimer;
    [SerializeField] float time = 0.1f;
    [SerializeField] float secondTime = 0.5f;
    [SerializeField] Vector3 movement = Vector3.zero;
    Vector3 offscreen = new Vector3(200, 200, 10);
    public void anim()
    {
        StartCoroutine(mover());
    }
    IEnumerator mover()
    {
        timer = time;
        secondTimer = secondTime;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            // The step is applied per frame and not scaled by deltaTime, so the distance travelled
            // depends on frame rate.
            transform.position += movement;
            yield return null;
        }
        while (secondTimer > 0)
        {
            yield return null;
            secondTimer -= Time.deltaTime;
        }
        transform.position = offscreen;
    }
}
