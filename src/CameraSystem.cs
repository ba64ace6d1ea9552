/*
 * Finds the cube face turned toward the camera and its roll on screen, and switches the camera
 * between orthographic and perspective. DetectFace runs once from Start and picks the face.
 * GetFaceRotation then reads the roll from that face's cells, and both values are sent with
 * SendMessage to a SetFaceRotation method on this object.
 */
using UnityEngine;

public class CameraSystem : MonoBehaviour
{
	public Camera mainCamera;
	// Grid controllers of the six faces
	public GridController[] gridControllers;

	[HideInInspector] public bool orthoOn;
	[HideInInspector] public CubemapFace currentFace;
	[HideInInspector] public GridController currentGridController;

	private void Start()
	{
		DetectFace();
	}

	public void CubeZoomIn()
	{
		mainCamera.orthographic = true;
		orthoOn = true;
	}

	public void CubeZoomOut()
	{
		mainCamera.orthographic = false;
		orthoOn = false;
	}

	// Finds the face looking at the camera and its roll on the screen
	public void DetectFace()
	{
		Vector3 center = Vector3.zero;
		foreach(GridController gridController in gridControllers)
		{
			// This is the faces' centroid, so each face's direction is measured from the cube's
			// center rather than from the world origin.
			center += gridController.transform.position / gridControllers.Length;
		}

		float bestDot = float.MinValue;
		foreach(GridController gridController in gridControllers)
		{
			// Cosine between the face's outward direction and the way to the camera; on a tie the
			// earlier face is kept.
			float dot = Vector3.Dot((gridController.transform.position - center).normalized, -mainCamera.transform.forward);
			if(dot > bestDot)
			{
				bestDot = dot;
				currentGridController = gridController;
			}
		}
		currentFace = currentGridController.gridFace;

		FaceRotationComponent faceRotationComponent = new FaceRotationComponent();
		faceRotationComponent.cubemapFace = currentFace;
		faceRotationComponent.faceRotation = GetFaceRotation();
		SendMessage("SetFaceRotation", faceRotationComponent);
	}

	private FaceRotation GetFaceRotation()
	{
		int last = currentGridController.numberOfCells - 1;
		Vector3 gridUp = currentGridController.cellArray[0, 0].cellPosition - currentGridController.cellArray[last, 0].cellPosition;
		float up = Vector3.Dot(gridUp, mainCamera.transform.up);
		float right = Vector3.Dot(gridUp, mainCamera.transform.right);

		// The larger screen component wins: up 0.2 and right -0.9 give Left, and equal sizes give
		// Up or Down.
		if(Mathf.Abs(up) >= Mathf.Abs(right))
		{
			return up >= 0 ? FaceRotation.Up : FaceRotation.Down;
		}
		return right >= 0 ? FaceRotation.Right : FaceRotation.Left;
	}
}
