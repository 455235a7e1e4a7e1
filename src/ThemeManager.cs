using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ThemeManager : MonoBehaviour
{
	public static ThemeManager instance = null;
	// 0 light, 1 dark
	static Theme[] themes = { new Theme(false), new Theme(true) };
	public static Theme theme = themes[0];

	void Awake()
	{
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}

	public int getActiveTheme()
	{
		return Settings.isDarkThemeActive ? 1 : 0;
	}

	public Theme GetTheme(int themeId)
	{
		return themes[themeId];
	}

	// Takes the set chosen in Settings and colours the scene's background and canvas with it.
	public void ApplyActiveTheme()
	{
		theme = GetTheme(getActiveTheme());
		GameObject.Find("MainCamera").GetComponent<Camera>().backgroundColor = theme.A1;
		ApplyTheme(GameObject.Find("Canvas"), theme, false);
	}

	// Colours the Image of obj and of each child whose tag names a colour of the set.
	public void ApplyTheme(GameObject obj, Theme theme, bool animate)
	{
		FieldInfo field = obj.tag == null ? null : typeof(Theme).GetField(obj.tag);
		if (field != null) {
			Color32 color = (Color32)field.GetValue(theme);
			if (animate) {
				obj.GetComponent<Image>().DOColor(color, 0.3f);
			} else {
				obj.GetComponent<Image>().color = color;
			}
		}
		foreach (Transform child in obj.transform) {
			ApplyTheme(child.gameObject, theme, animate);
		}
	}

	// Colour of block type `type` of a family: "B" (endless, classic) or "M" (make/bonus fifteen).
	// A type with no colour of its own is drawn grey.
	public static Color32 GetThemeColor(string prefix, int type)
	{
		FieldInfo field = typeof(Theme).GetField(prefix + type);
		return field == null ? theme.C5 : (Color32)field.GetValue(theme);
	}
}
