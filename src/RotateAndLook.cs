/*
 * Each frame, orbits this object around target about world up at speed degrees per second, then
 * faces target.
 */
using UnityEngine;

public class RotateAndLook : MonoBehaviour
{
    public Transform target;
    public float speed = 10;

    void Update()
    {
        transform.RotateAround(target.position, Vector3.up, speed * Time.deltaTime);
        transform.LookAt(target.position);
    }
}
