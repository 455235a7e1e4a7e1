// Boosts bought with gold; None means no boost is selected.
public enum BoostType
{
	None,
	Move,
	Magnet,
	Thunderstorm
}
