// Block types as stored in the board matrices.
public enum BlockState
{
	Type1 = 1,
	Type2 = 2,
	Type3 = 3,
	Type4 = 4,
	Type5 = 5
}
