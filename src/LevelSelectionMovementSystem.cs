/*
 * Scrolls a camera pivot vertically with a one-finger drag. On each frame with a touch, the scaled
 * finger movement shifts the pivot. A target is then clamped to the limits or rounded to a whole
 * unit, and a restarted coroutine eases the pivot there along animationCurve.
 */
using UnityEngine;
using System.Collections;

public class LevelSelectionMovementSystem : MonoBehaviour 
{
	public float sensivity = 0.01f;
	public AnimationCurve animationCurve;
	public float tweenTime = 0.2f;
	public float bottomLimit;
	public float topLimit;
	public Transform cameraPivot;
	
	private Vector2 touchPosition;
	private Vector3 cameraPosition;
	private float dragAmount;

	void Update()
	{
		if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			touchPosition = Input.GetTouch(0).position;
		}

		if(Input.touchCount > 0)
		{
			CalculateDrag();
			MoveCamera();
		}
	}
	
	void CalculateDrag()
	{
		// Dragging the finger up makes the value negative and lowers the camera; 100 pixels up at
		// 0.01 gives -1.
		dragAmount = (touchPosition - Input.GetTouch(0).position).y * sensivity;
		touchPosition = Input.GetTouch(0).position;
	}
	
	void MoveCamera()
	{
		cameraPosition = cameraPivot.position;
		cameraPosition.y += dragAmount;
		cameraPivot.position = cameraPosition;
		
		if(cameraPosition.y < bottomLimit)
		{
			StopAllCoroutines();
			
			cameraPosition.y = bottomLimit;
			
			StartCoroutine(MoveSequence(cameraPosition));
		}
		else if(cameraPosition.y > topLimit)
		{
			StopAllCoroutines();

			cameraPosition.y = topLimit;

			StartCoroutine(MoveSequence(cameraPosition));
		}
		else
		{
			StopAllCoroutines();
			// Inside the limits the target snaps to the nearest whole unit, so 2.6 settles at 3.
			cameraPosition.y = Mathf.Round(cameraPosition.y);

			StartCoroutine(MoveSequence(cameraPosition));
		}
	}
	
	IEnumerator MoveSequence(Vector3 endVector)
	{
		var startTime = Time.time;
		var startVector = cameraPivot.position;
		// The loop counts frames by deltaTime, while the eased fraction comes from elapsed
		// Time.time; the final assignment lands exactly on the target.
		for (float t = 0f; t < 1f; t += Time.deltaTime / tweenTime)
		{
			var tweenValues = Curve(DeltaTime(startTime, tweenTime), startVector, endVector);
			cameraPivot.position = tweenValues;
			yield return null;
		}
		cameraPivot.position = endVector;
	}

	float DeltaTime(float startTime, float tweenTime)
	{
		var delta = Time.time - startTime;
		if (delta < tweenTime)
		{
			return delta / tweenTime;
		}
		else
		{
			return 1;
		}
	}

	Vector3 Curve(float delta, Vector3 startVector, Vector3 endVector)
	{
		return ((endVector - startVector) * animationCurve.Evaluate(delta)) + startVector;
	}
}
