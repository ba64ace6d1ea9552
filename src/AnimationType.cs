/// <summary>
/// Lists the three kinds of change an animation applies: moving, rotating or scaling.
/// </summary>
public enum AnimationType
{
	Move,
	Rotate,
	Scale
}
