using UnityEngine;
using DG.Tweening;

public class AnimatedBlock : MonoBehaviour
{
	// A tap that cannot be played: the block squeezes and springs back.
	public void Press()
	{
		transform.DOPunchScale(new Vector3(-0.2f, -0.2f, 0), 0.3f, 5, 1);
	}
}
