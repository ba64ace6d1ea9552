/*
 * Loops tutorial hint animations on UI elements: a pulsing scale with a fading image while no
 * touch is happening, and a back-and-forth slide while a touch is down. Each switch stops every
 * running coroutine and resets all animated values before starting the new loop, so only one loop
 * runs at a time. The loops restart themselves at the end of each pass and run until the next
 * switch.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialAnimationSystem : MonoBehaviour
{
    public AnimationCurve moveAnimationCurve, rotateAnimationCurve, scaleAnimationCurve, alphaShiftAnimationCurve;
    public float tweenTime;
    public Transform moveTransform, rotateTransform, scaleTransform;
    public Image alphaShiftImage;

    void Start()
    {
        PressButtonSequence();
    }

    void Update()
    {
        // A touch beginning switches to the slide, and lifting it switches back to the pulse;
        // Start begins with the pulse.
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                SwipeButtonSequence();
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                PressButtonSequence();
            }
        }
    }

    void PressButtonSequence()
    {
        StopAllCoroutines();
        ResetValues();
        StartCoroutine(ScaleSequence());
    }

    void SwipeButtonSequence()
    {
        StopAllCoroutines();
        ResetValues();
        StartCoroutine(MoveSequence());
    }

    /// <summary>
    /// Puts every animated element in its starting state; alpha is forced back to 1 because a
    /// stopped AlphaShiftSequence never reaches its own colour restore.
    /// </summary>
    private void ResetValues()
    {
        rotateTransform.eulerAngles = Vector3.zero;
        moveTransform.localPosition = new Vector3(-140, 0, 0);
        scaleTransform.localScale = Vector3.zero;
        Color currentColor = alphaShiftImage.color;
        currentColor.a = 1;
        alphaShiftImage.color = currentColor;
    }

    //---Sequences
    IEnumerator RotateSequence()
    {
        //---Get scale values for animation
        float startTime = Time.time;
        float t = 0;
        while (t < 1)
        {
            float tweenValue = Curve(DeltaTime(startTime, tweenTime), rotateAnimationCurve, 0, -360);
            rotateTransform.eulerAngles = new Vector3(0, 0, tweenValue);

            yield return null;
            t += Time.deltaTime / tweenTime;
        }
        rotateTransform.eulerAngles = Vector3.zero;

    }

    IEnumerator MoveSequence()
    {
        //---Get scale values for animation
        float startTime = Time.time;
        float t = 0;
        while (t < 1)
        {
            float tweenValue = Curve(DeltaTime(startTime, tweenTime), moveAnimationCurve, -140f, 140f);
            moveTransform.localPosition = new Vector3(tweenValue, 0, 0);
            yield return null;
            t += Time.deltaTime / tweenTime;
        }
        moveTransform.localPosition = new Vector3(140, 0, 0);
        // Chains into the return slide, which chains back here, so the slide ping-pongs until
        // StopAllCoroutines.
        StartCoroutine(MoveBackSequence());
    }

    IEnumerator MoveBackSequence()
    {
        //---Get scale values for animation
        float startTime = Time.time;
        // The return takes a third of the forward time, e.g. 0.3 s for a tweenTime of 0.9.
        float tweenBackTime = tweenTime / 3;
        float t = 0;
        while (t < 1)
        {
            float tweenValue = Curve(DeltaTime(startTime, tweenBackTime), moveAnimationCurve, 140f, -140f);
            moveTransform.localPosition = new Vector3(tweenValue, 0, 0);
            yield return null;
            t += Time.deltaTime / tweenBackTime;
        }
        moveTransform.localPosition = new Vector3(-140, 0, 0);
        StartCoroutine(MoveSequence());
    }

    IEnumerator ScaleSequence()
    {
        // Each scale pass starts a fresh fade that runs alongside it over the same tweenTime.
        StartCoroutine(AlphaShiftSequence());
        //---Get scale values for animation
        float startTime = Time.time;
        float t = 0;
        while (t < 1)
        {
            Vector3 tweenValues = Curve(DeltaTime(startTime, tweenTime), scaleAnimationCurve, Vector3.zero, Vector3.one);
            scaleTransform.localScale = tweenValues;
            yield return null;
            t += Time.deltaTime / tweenTime;
        }
        scaleTransform.localScale = Vector3.one;
        // Restarts itself, and with it the fade, so the pulse repeats from zero scale.
        StartCoroutine(ScaleSequence());
    }

    IEnumerator AlphaShiftSequence()
    {
        //---Get scale values for animation
        float startTime = Time.time;
        // The original colour is kept so it can be restored once the fade completes; only alpha
        // changes during the fade.
        Color startColor = alphaShiftImage.color;
        Color tempColor = startColor;
        float t = 0;
        while (t < 1)
        {

            float tweenValue = Curve(DeltaTime(startTime, tweenTime), alphaShiftAnimationCurve, 1f, 0f);
            tempColor.a = tweenValue;
            alphaShiftImage.color = tempColor;

            yield return null;
            t += Time.deltaTime / tweenTime;
        }
        alphaShiftImage.color = startColor;
    }

    //---Utility functions
    private float DeltaTime(float startTime, float tweenTime)
    {
        float localTweenTime = Time.time - startTime;
        if (localTweenTime < tweenTime)
            return localTweenTime / tweenTime;
        else
            return 1f;
    }

    private float Curve(float delta, AnimationCurve animationCurve, float startValue, float endValue)
    {
        // Maps a 0 to 1 curve value onto the range: start -140, end 140 and a curve value of 0.25
        // give -70.
        return (endValue - startValue) * animationCurve.Evaluate(delta) + startValue;
    }

    private Vector3 Curve(float delta, AnimationCurve animationCurve, Vector3 startValue, Vector3 endValue)
    {
        return (endValue - startValue) * animationCurve.Evaluate(delta) + startValue;
    }
}
