// Stand-in for Unity's UI components (UnityEngine.UI): not Unity's code. Nothing is drawn; the Player's "show" prints the texts.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color color;
	}

	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return enabled;
		}

		protected virtual void OnFillVBO(List<UIVertex> vbo)
		{
		}
	}

	public class Image : Graphic
	{
		public float fillAmount = 1.0f;
		public Sprite sprite;
		public Sprite overrideSprite;
	}

	public class Text : Graphic
	{
		public string text = "";
	}
}
