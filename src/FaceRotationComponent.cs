using UnityEngine;

public class FaceRotationComponent
{
	// Face in front of the camera
	public CubemapFace cubemapFace;
	// Roll of that face on the screen
	public FaceRotation faceRotation;
}
