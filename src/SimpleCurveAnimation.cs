/*
 * Drives local x and y position and z rotation from three curves, ping-ponging the curve time
 * between 0 and 1 over duration each way, started from Awake or a StartAnimation call. Z position
 * and x, y rotation are forced to zero every frame.
 */
using UnityEngine;
using System.Collections;

public class SimpleCurveAnimation : MonoBehaviour
{  
    public AnimationCurve xCurve;
    public AnimationCurve yCurve;
    public AnimationCurve zRotCurve;
    public bool startOnAwake;
    public bool loop;
    public float duration;

  	float startTime;
    bool goBackwards;
  
    void Awake()
    {
        if(startOnAwake)
        {
            StartAnimation();
        }
    }
    public void StartAnimation()
    {
        startTime = Time.time;
        StartCoroutine(AnimationRoutine());
    }
    public IEnumerator AnimationRoutine()
    {
        float animationTime = 0.0f;
      
        while (true)
        {
            if(!goBackwards)
            {
                animationTime = (Time.time - startTime) / duration; 
            }
            else
            {
                // Backwards the time falls from 1; with duration 2, one second after turning it
                // reads 0.5.
                animationTime = 1-((Time.time - startTime) / duration);
            }
            
            Vector3 newPos = new Vector3();
            newPos.x = xCurve.Evaluate(animationTime);
            newPos.y = yCurve.Evaluate(animationTime);
          
            Vector3 newRot = new Vector3();
            newRot.z = zRotCurve.Evaluate(animationTime);

            transform.localPosition = newPos;
            transform.localEulerAngles = newRot;
          
            // Time can overshoot 1 or drop below 0 by one frame before the direction flips and
            // startTime resets.
            if(!goBackwards && animationTime >= 1f)
            {
                goBackwards = true;
                startTime = Time.time;
            }
            else if(goBackwards && animationTime <=0)
            {
                goBackwards = false;
                startTime = Time.time;
            }
            
            yield return null;
        }
    }
}
