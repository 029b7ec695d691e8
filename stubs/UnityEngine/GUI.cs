// Stand-in for the Unity engine's immediate GUI: nothing is rendered; each frame records what was drawn
// (buttons by style name, labels by text or texture name, grouped as drawn) in Engine.drawn for the host to print.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill }

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Font : Object
	{
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public Font font;
	}

	public class GUILayoutOption
	{
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public static class GUI
	{
		public static bool enabled = true;

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Engine.Pressed(style, false);
		}

		public static bool RepeatButton(Rect position, string text, GUIStyle style)
		{
			return Engine.Pressed(style, true);
		}

		public static void Label(Rect position, Texture image)
		{
			Engine.Draw(image == null ? "(none)" : image.name);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Engine.Draw("label \"" + text.Replace("\n", "\\n") + "\"");
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			if(position.width > 0 && position.height > 0)
			{
				Engine.Draw(image == null ? "texture (none)" : "texture " + image.name);
			}
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			DrawTexture(position, image);
		}

		public static void BeginGroup(Rect position)
		{
			Engine.Open("group");
		}

		public static void EndGroup()
		{
			Engine.Close();
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect)
		{
			Engine.Open("area");
		}

		public static void EndArea()
		{
			Engine.Close();
		}

		/// <summary>
		/// Unity opens a vertical layout group here; this stub's empty body lays out nothing, and
		/// EndVertical likewise closes nothing.
		/// </summary>
		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return Engine.Pressed(style, false);
		}

		/// <summary>
		/// Unity's option fixes the control's width; here the argument is ignored and the option
		/// carries nothing, as with Height.
		/// </summary>
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}
	}
}
