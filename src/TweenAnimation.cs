/*
 * Tweens this object's position, rotation or scale from startValues to endValues along a curve,
 * timed from Start. With swapEndWithStart it reverses direction each time a pass ends and repeats;
 * otherwise it stops after the frame that reaches the end.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TweenAnimation : MonoBehaviour {

    public AnimationType animationType;
    public AnimationCurve curve;

    public Vector3 startValues;
    public Vector3 endValues;

    public float tweenTime = 2f;

    public bool swapEndWithStart;

    private float startTime;
    private bool isActive;

    private void Awake()
    {
        isActive = true;
    }

    private void Start()
    {
        startTime = Time.time;
    }

    private void Update()
    {
        if (isActive)
        {
            Vector3 targetValue = Curve(DeltaTime());

            switch (animationType)
            {
                case AnimationType.Move:
                    transform.position = targetValue;
                    break;
                case AnimationType.Rotate:
                    transform.eulerAngles = targetValue;
                    break;
                case AnimationType.Scale:
                    transform.localScale = targetValue;
                    break;
                default:
                    break;
            }
            

            // DeltaTime returns the literal 1f once tweenTime has elapsed, so the equality tests
            // are exact; the end value is applied on that frame before stopping or swapping.
            if (swapEndWithStart)
                SwapStartEnd();
            else if (DeltaTime() == 1)
            {
                isActive = false;
            }

        }
    }

    //---Get current delta value
    private float DeltaTime()
    {
        float localTweenTime = Time.time - startTime;
        if (localTweenTime < tweenTime)
            return localTweenTime / tweenTime;
        else
            return 1f;
    }

    private void SwapStartEnd()
    {
        if (DeltaTime() == 1)
        {
            Vector3 tempEndValues = endValues;
            endValues = startValues;
            startValues = tempEndValues;
            // Restarting the clock gives the next pass the full tweenTime, e.g. 2 s by default.
            startTime = Time.time;
        }
    }

    //---Get tween vector value based on delta value
    private Vector3 Curve(float delta)
    {
        return (endValues - startValues) * curve.Evaluate(delta) + startValues;
    }
}
