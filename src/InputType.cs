/// <summary>
/// Two kinds of player input: touch on a screen, or a mouse.
/// </summary>
public enum InputType
{
	Touch,
	Mouse
}
