/*
 * Plays the win animation: it sends CubeZoomOut to this GameObject and spins the cube in 90-degree
 * steps that alternate between the x and y axes without end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TweenGameSystem : MonoBehaviour
{
    public float tweenTime;
    public AnimationCurve animationCurve;
    public Transform cubeTransform;

    private void PlayWinAnimation()
    {
        SendMessage("CubeZoomOut");
        StartCoroutine(RotateSequence(new Vector3(90, 0, 0)));
    }

    //---Get time
    private float DeltaTime(float startTime, float tweenTime)
    {
        float localTweenTime = Time.time - startTime;
        if (localTweenTime < tweenTime)
            return localTweenTime / tweenTime;
        else
            return 1f;
    }

    IEnumerator RotateSequence(Vector3 rotationDirection)
    {
        //---Get scale values for animation
        float startTime = Time.time;
        // Each step starts from the current Euler angles and adds the direction, e.g. (0, 0, 0)
        // plus (90, 0, 0) ends at (90, 0, 0).
        Vector3 startVector = cubeTransform.eulerAngles;
        Vector3 endVector = startVector + rotationDirection;
        float t = 0;
        while (t < 1)
        {
            Vector3 tweenValues = Curve(DeltaTime(startTime, tweenTime), animationCurve, startVector, endVector);
            cubeTransform.eulerAngles = tweenValues;

            yield return null;
            t += Time.deltaTime / tweenTime;
        }
        cubeTransform.eulerAngles = endVector;

        // A finished x step starts a y step and a y step starts an x step, so the rotation repeats
        // for as long as the coroutine runs.
        if (rotationDirection == new Vector3(90, 0, 0))
            StartCoroutine(RotateSequence(new Vector3(0, 90, 0)));
        else if (rotationDirection == new Vector3(0, 90, 0))
            StartCoroutine(RotateSequence(new Vector3(90, 0, 0)));
        else
            StartCoroutine(RotateSequence(new Vector3(0, 0, 90)));
    }

    //---Get tween value
    private Vector3 Curve(float delta, AnimationCurve animationCurve, Vector3 startVector, Vector3 endVector)
    {
        return (endVector - startVector) * animationCurve.Evaluate(delta) + startVector;
    }
}
