// Endless score achievements.
public enum Achievement
{
	score10000,
	score50000,
	score100000
}
