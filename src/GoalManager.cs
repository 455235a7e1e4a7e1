using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// Score goals of an endless game, shown once the 150 lesson is done: "Text" holds the next goal,
// the "Bar" fill the way to it. Reaching a goal moves on to the next one.
public class GoalManager : MonoBehaviour
{
	public static int[] goals = { 1000, 2500, 5000, 10000, 25000, 50000, 100000 };
	public int goal;
	private bool started;

	public void StartGoal()
	{
		started = true;
	}

	public void Clear()
	{
		goal = 0;
		gameObject.SetActive(started);
		updateGoal(0);
	}

	public void updateGoal(int score)
	{
		if (!started) {
			return;
		}
		while (goal < goals.Length - 1 && score >= goals[goal]) {
			goal++;
		}
		transform.FindChild("Text").GetComponent<Text>().text = goals[goal].ToString();
		transform.FindChild("Bar").GetComponent<Image>().DOFillAmount(score >= goals[goal] ? 1f : (float)score / goals[goal], 0.3f);
	}
}
