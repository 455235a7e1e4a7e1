using UnityEngine;

public class LangPrefabManager : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        // Applies the current language's texts as soon as this object is created.
        Lang.instance.updatePrefab(this.gameObject);
    }
}
