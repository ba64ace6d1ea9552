/*
 * Holds an inspector-editable list of animation entries, each naming a target transform, an
 * animation type, a curve, vector and colour endpoints, a duration and a delay. The two
 * constructors fill either the colour pair or the vector pair; the other pair keeps its default
 * zero values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TweenComponent : MonoBehaviour {

    public List<LevelAnimationComponent> levelAnimationComponents = new List<LevelAnimationComponent>();

}

[Serializable]
public class LevelAnimationComponent
{
    public AnimationType animationType;

    public Transform targetTransform;

    public AnimationCurve animationCurve;

    public Vector3 startVector3;
    public Vector3 endVector3;

    public Color startColor;
    public Color endColor;

    public float tweenTime;
    public float delayTime;

    /// <summary>
    /// The Header attribute only groups the following fields under a label in the inspector.
    /// </summary>
    [Header("Extras")]
    public bool useCurrentPointAsEndPoint;

    public bool sendStartInputMessage;

    public LevelAnimationComponent(AnimationType _animationType, Transform _targetTransform, Color _startColor, Color _endColor, float _tweenTime, float _delayTime)
    {
        animationType = _animationType;
        targetTransform = _targetTransform;
        startColor = _startColor;
        endColor = _endColor;
        tweenTime = _tweenTime;
        delayTime = _delayTime;
    }

    public LevelAnimationComponent(AnimationType _animationType, Transform _targetTransform, Vector3 _startVector, Vector3 _endVector, float _tweenTime, float _delayTime)
    {
        animationType = _animationType;
        targetTransform = _targetTransform;
        startVector3 = _startVector;
        endVector3 = _endVector;
        tweenTime = _tweenTime;
        delayTime = _delayTime;
    }

}
