// Stand-in for the Unity engine: immediate-mode GUI calls. Nothing is drawn; the calls return what
// Unity would (scroll positions clamped to the content, text areas return their text).
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor;
		public Texture2D background;
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;

		float lineHeight => (fontSize > 0 ? fontSize : 13) * 1.2f;

		/// <summary>Height of the text at this width: lines, wrapped when wordWrap, assuming characters half as wide as the font size.</summary>
		public float CalcHeight(GUIContent content, float width)
		{
			int perLine = Math.Max(1, (int)(width / ((fontSize > 0 ? fontSize : 13) * 0.5f)));
			int lines = 0;
			foreach (var line in (content?.text ?? "").Split('\n'))
				lines += wordWrap ? Math.Max(1, (line.Length + perLine - 1) / perLine) : 1;
			return lines * lineHeight;
		}
	}

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }

		public static string TextArea(Rect position, string text, GUIStyle style) => text;

		/// <summary>Returns the scroll position clamped so the view stays inside the content.</summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			float maxX = Math.Max(0f, viewRect.width - position.width), maxY = Math.Max(0f, viewRect.height - position.height);
			return new Vector2(Mathf.Clamp(scrollPosition.x, 0f, maxX), Mathf.Clamp(scrollPosition.y, 0f, maxY));
		}

		public static void EndScrollView() { }
	}
}
