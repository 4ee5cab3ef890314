/*
 * Turns the object by rotateAngle about its forward axis once every speed seconds while enabled.
 */
using System.Collections;
using UnityEngine;

public class SimpleRotate : MonoBehaviour
{
    public float rotateAngle;
    public float speed;

    private Coroutine rotateRoutine;

    void OnEnable() => rotateRoutine = StartCoroutine(Rotate());
    void OnDisable()
    {
        if (rotateRoutine != null) StopCoroutine(rotateRoutine);
    }

    IEnumerator Rotate() 
    {
        while (true) 
        {
            // speed is the wait between steps; 45 degrees every 0.5 s makes 90 per second.
            yield return new WaitForSeconds(speed);
            transform.Rotate(Vector3.forward, rotateAngle);
        }        
    }
}
