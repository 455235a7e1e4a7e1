using System.Collections;

public class EndlessBoardManager : BoardManager
{
	// TODO: endless board (issue 6)
	public void setupScene()
	{
	}

	public IEnumerator checkBoardClick(int x, int y)
	{
		yield break;
	}

	public void shakeBoard()
	{
	}

	public void thunderstormClicked()
	{
	}
}
