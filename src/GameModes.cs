// Play modes of the game; Settings.gameMode holds the one being played.
public enum GameModes
{
	Endless,
	Clasic,
	Level,
	MakeFifteen,
	MakeFifteenLevel,
	BonusFifteen,
	BonusFifteenLevel
}
