/*
 * Builds a scrollable list of languages from an Api.instance reply. loadLanguages clears old
 * entries and shows a loading indicator, then its callback parses the JSON, sizes the content
 * panel and instantiates one item prefab per language. Each item gets its name label, the language
 * code for its change button, and an icon downloaded by a coroutine. Awake keeps the first
 * instance in the static field, destroys later duplicates and persists across scene loads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

public class LangManager : MonoBehaviour
{
    public GameObject Content, item, loading;

    public static LangManager instance;

    void Awake()
    {
        Application.targetFrameRate = 60;
        //Singleton
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    public void Start()
    {
        loadLanguages();
    }

    public void loadLanguages()
    {
        loading.SetActive(true);
        //Destroys current items before reloading
        foreach (Transform child in Content.transform)
        {
         Destroy(child.gameObject);
        }
        Api.instance.getLanguages(delegate (string result) {
            // The indicator is hidden before the success check, so a failed reply does not leave
            // it showing.
            loading.SetActive(false);
            JSONNode json = JSON.Parse(result);
            
            if (json["success"].AsInt == 0)
                return;

            //Sets height according to amount of items
            int height  = 1100;
            // Each item takes 260 units and the panel never shrinks below 1100: 3 items give 780,
            // which stays 1100, while 5 items give 1300.
            if (260 * json["data"].Count > 1100)
            {
                height = 260 * json["data"].Count;
            }
            Content.GetComponent<RectTransform>().sizeDelta = new Vector2(Content.GetComponent<RectTransform>().sizeDelta.x, height);

            //Adds new items to list
            for(int i = 0; i < json["data"].Count; i++)
            {
                JSONNode theLang = json["data"][i];

                string name = theLang["name"].Value;
                string icon = theLang["icon"].Value;
                string lang = theLang["lang"].Value;

                addLangItem(icon, name, lang);
            }
        });
    }

    private void addLangItem(string icon, string name, string lang)
    {
        //Creates list item
        GameObject langItem = Instantiate(item);
        langItem.name = "item_" + lang;

        //Sets the language of the change button
        langItem.transform.FindChild("changeLangButton").GetComponent<ChangeLangController>().lang = lang;
        
        //Sets name onto the item
        langItem.transform.FindChild("name").GetComponent<Text>().text = name;

        StartCoroutine(setSpritePhotoFromUrl(langItem.transform.FindChild("logo").GetComponent<Image>(), icon));
        
        // Passing false keeps the prefab's local layout instead of its world position.
        langItem.transform.SetParent(Content.transform, false);
    }

    public IEnumerator setSpritePhotoFromUrl(Image image, string url)
    {
        WWW www = new WWW(url);
        yield return www;

        // Only the 50x50 region at the texture's bottom-left is used, with a centered pivot at 100
        // pixels per unit.
        Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, 50, 50), new Vector2(0.5f, 0.5f), 100);
        image.sprite = sprite;
    }
}
