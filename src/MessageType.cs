/// <summary>
/// Info is the only kind.
/// </summary>
public enum MessageType
{
	Info
}
