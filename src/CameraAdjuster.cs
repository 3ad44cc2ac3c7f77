/*
 * Sets the main camera's depth once at start from the screen aspect ratio, so that narrower
 * screens place the camera farther back.
 */
using UnityEngine;

public class CameraAdjuster : MonoBehaviour {
    private float aspect;
    private Vector3 pos;

    // Use this for initialization
    void Start () {
        aspect = Camera.main.aspect;
        pos = Camera.main.transform.position;
        // For example, 16:9 (about 1.78) gives -108 and 4:3 (about 1.33) gives -143; a ratio
        // outside every band uses -120.
        if (aspect >= 1.75f && aspect <= 1.8f) {
            pos.z = -108;
        } else if (aspect >= 1.57f && aspect <= 1.63f) {
            pos.z = -120;
        } else if (aspect >= 1.48f && aspect <= 1.52f) {
            pos.z = -127;
        } else if (aspect >= 1.3f && aspect <= 1.35f) {
            pos.z = -143;
        } else if (aspect >= 1.22f && aspect <= 1.28f) {
            pos.z = -151;
        } else {
            pos.z = -120;
        }
        Camera.main.transform.position = pos;
    }

    // Update is called once per frame
    void Update () {

    }
}
