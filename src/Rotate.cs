/*
 * Spins the object about local Z at speed degrees per second, clockwise by default.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    [SerializeField] private float speed = 0f;

    private float rotationZ = 0f;

    [SerializeField] private bool clockwise = true;

    void Start() => rotationZ = transform.localEulerAngles.z;

    void Update()
    {
        // Clockwise subtracts; speed 90 over 0.5 s turns 45 degrees.
        rotationZ += Time.deltaTime * (speed * (!clockwise ? 1 : -1));
        transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, rotationZ);
    }
}
