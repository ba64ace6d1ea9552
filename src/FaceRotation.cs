// Which way the row 0 side of the face in front of the camera points on the screen
public enum FaceRotation
{
	Up,
	Down,
	Left,
	Right
}
