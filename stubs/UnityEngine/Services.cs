// Stand-in for the Unity engine's services: time, screen, input, levels, saved preferences, resources, sound volume,
// the web request, and the camera (which renders nothing: the renderer is not rebuilt).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum KeyCode { None, Space, UpArrow, DownArrow, RightArrow, LeftArrow }

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

	public static class Time
	{
		public static float timeScale = 1;
		public static double time;
		public static float realtimeSinceStartup;

		public static float deltaTime
		{
			get { return Engine.step * timeScale; }
		}
	}

	public static class Screen
	{
		public static int width;
		public static int height;
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key)
		{
			return Engine.keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return Engine.keysUp.Contains(key);
		}
	}

	public static class Application
	{
		public static void LoadLevel(int index)
		{
			Engine.pendingLevel = index;
		}

		public static void Quit()
		{
			Engine.quitting = true;
		}
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();

		/// <summary>
		/// Any path gives a 64 by 64 texture, cached per path, unlike Unity, which returns null
		/// when nothing is at the path.
		/// </summary>
		public static Object Load(string path)
		{
			Texture2D blank;
			if(!loaded.TryGetValue(path, out blank))
			{
				blank = new Texture2D(64, 64);
				blank.name = path;
				loaded[path] = blank;
			}
			return blank;
		}
	}

	public static class PlayerPrefs
	{
		static string file;
		static Dictionary<string, object> values = new Dictionary<string, object>();

		// Where the device keeps the preferences; set by the host, read at once.
		public static string path
		{
			get { return file; }
			set
			{
				file = value;
				values = new Dictionary<string, object>();
				if(File.Exists(file))
				{
					foreach(string line in File.ReadAllLines(file))
					{
						string[] parts = line.Split('\t');
						string text = parts[2].Replace("\\n", "\n").Replace("\\\\", "\\");
						values[parts[0]] = parts[1] == "i" ? int.Parse(text) : parts[1] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
					}
				}
			}
		}

		static void Save()
		{
			if(file == null)
			{
				return;
			}
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, object> pair in values)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\n", "\\n");
				lines.Add(pair.Key + "\t" + type + "\t" + text);
			}
			File.WriteAllLines(file, lines);
		}

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		/// <summary>
		/// Writes the whole file on every set, unlike Unity, which writes on PlayerPrefs.Save or
		/// quit; with no path set, values stay in memory.
		/// </summary>
		static void Set(string key, object value)
		{
			values[key] = value;
			Save();
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static string GetString(string key) { return Get(key, string.Empty); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			values.Clear();
			Save();
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	// Posts the form over HTTP; the coroutine that yields it resumes once the reply is in.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task request;
		public string text = string.Empty;
		public string error;

		public WWW(string url, WWWForm form)
		{
			request = Post(url, form);
		}

		async Task Post(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage reply = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				text = await reply.Content.ReadAsStringAsync();
				if(!reply.IsSuccessStatusCode)
				{
					error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
				}
			}
			catch(Exception e)
			{
				error = e.Message;
			}
		}

		public bool isDone
		{
			get { return request.IsCompleted; }
		}

		internal bool Wait()
		{
			return request.Wait(TimeSpan.FromSeconds(30));
		}
	}

	public class RenderTexture : Texture
	{
		bool created;

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			RenderTexture texture = new RenderTexture();
			texture.width = width;
			texture.height = height;
			texture.name = "TempBuffer";
			texture.created = true;
			return texture;
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			temp.created = false;
		}

		public bool IsCreated()
		{
			return created;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Texture> globals = new Dictionary<string, Texture>();

		/// <summary>
		/// Never null here: an unknown name still gives a shader, unlike Unity.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}

		public static void SetGlobalTexture(string propertyName, Texture tex)
		{
			globals[propertyName] = tex;
		}

		public static Texture GetGlobalTexture(string propertyName)
		{
			Texture tex;
			return globals.TryGetValue(propertyName, out tex) ? tex : null;
		}
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		public float depth;

		public int pixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		public int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		/// <summary>
		/// Copies only these four fields and the pose, where Unity copies all camera settings.
		/// </summary>
		public void CopyFrom(Camera other)
		{
			backgroundColor = other.backgroundColor;
			clearFlags = other.clearFlags;
			targetTexture = other.targetTexture;
			depth = other.depth;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		/// <summary>
		/// Empty, so nothing is rendered, unlike Unity, which renders the camera with the
		/// replacement shader.
		/// </summary>
		public void RenderWithShader(Shader shader, string replacementTag)
		{
		}
	}
}
