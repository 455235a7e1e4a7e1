// Stand-in for the bought UI kit's PopupOpener: opens a popup prefab as the topmost child of the Canvas.
using UnityEngine;

public class PopupOpener : MonoBehaviour
{
	public GameObject popupPrefab;

	public void OpenPopup() { OpenPrefab(popupPrefab); }

	public void OpenPrefab(GameObject prefab)
	{
		GameObject popup = Instantiate(prefab);
		popup.transform.SetParent(GameObject.Find("Canvas").transform, false);
		popup.transform.SetAsLastSibling();
	}
}
