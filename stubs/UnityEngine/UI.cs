// Stand-in for Unity's UnityEngine.UI components (Graphic, Text, Image, InputField): they keep what is set on them.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
	}

	public class Image : Graphic
	{
		public Sprite sprite, overrideSprite;
		public float fillAmount = 1;
	}

	public class InputField : MonoBehaviour
	{
		public string text { get; set; } = "";
	}
}
