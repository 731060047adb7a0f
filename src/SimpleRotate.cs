/*
 * Spins the object about its own vertical axis by angle degrees every frame.
 */
using UnityEngine;



public class SimpleRotate : MonoBehaviour {

    public float angle = 1f;

    void Update()
    {
        transform.RotateAround(transform.position, Vector3.up, angle);
    }




}
