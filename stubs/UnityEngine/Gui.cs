// Stands in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIUtility, Font):
// nothing is drawn; each call is recorded for the frame (Host.Drawn), and a button reports a click
// only when the host pressed its text (Host.PressButton).
namespace UnityEngine
{
	public class Font : Object { }
	public class GUISkin : Object { }
	public class GUIStyleState { public Color textColor = Color.black; }
	public class GUIStyle
	{
		public Font font;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		public static Color color { get => Engine.S.guiColor; set => Engine.S.guiColor = value; }
		public static int depth { get => Engine.S.guiDepth; set => Engine.S.guiDepth = value; }
		public static GUISkin skin { get => Engine.S.guiSkin; set => Engine.S.guiSkin = value; }

		internal static void Record(string kind, string text, Rect rect, Texture texture = null) =>
			Engine.S.records.Add(new GuiRecord { Kind = kind, Text = text, Rect = rect, Texture = texture });
		internal static bool Pressed(string text) => Engine.S.presses.Remove(text);

		public static void DrawTexture(Rect position, Texture image) => Record("texture", image?.name, position, image);
		public static void Label(Rect position, string text) => Record("label", text, position);
		public static void Label(Rect position, string text, GUIStyle style) => Record("label", text, position);
		public static void Box(Rect position, string text) => Record("box", text, position);
		public static bool Button(Rect position, string text) { Record("button", text, position); return Pressed(text); }
	}

	// Laid out simply: one 20-pixel row per item, side by side inside a horizontal group.
	public static class GUILayout
	{
		static Rect Next(string text)
		{
			var s = Engine.S;
			var r = new Rect(s.layoutX, s.layoutY, 8 * (text ?? "").Length + 8, 20);
			if (s.layoutRow > 0) s.layoutX += r.width;
			else s.layoutY += 20;
			return r;
		}
		public static void Label(string text) => GUI.Label(Next(text), text);
		public static bool Button(string text) => GUI.Button(Next(text), text);
		public static void Box(string text) => GUI.Box(Next(text), text);
		public static void Space(float pixels)
		{
			if (Engine.S.layoutRow > 0) Engine.S.layoutX += pixels;
			else Engine.S.layoutY += pixels;
		}
		public static void BeginHorizontal() => Engine.S.layoutRow++;
		public static void EndHorizontal()
		{
			var s = Engine.S;
			if (--s.layoutRow > 0) return;
			s.layoutX = 0;
			s.layoutY += 20;
		}
	}

	public static class GUIUtility
	{
		// Scales what follows around a pivot; the records keep the rects as the script gave them.
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
	}
}
