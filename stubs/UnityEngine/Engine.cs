// Stand-in for the Unity engine's player loop: the host (the example, or a test) registers scene builders,
// makes prefabs, feeds input and runs frames; the engine sends the messages that Unity sends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float step = 1f / 30;
		public static int frameCount;
		public static bool quit;
		public static readonly List<string> drawn = new List<string>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static readonly HashSet<string> held = new HashSet<string>();
		internal static string clicked;
		internal static bool makingPrefab;
		internal static int building = -1;
		internal static int pendingLevel = -1;
		internal static bool quitting;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly List<string> openGroups = new List<string>();

		public static void RegisterScene(int level, Action builder)
		{
			scenes[level] = builder;
		}

		// Makes an asset: outside every scene, never updated nor found, kept across loads.
		public static GameObject Prefab(string name)
		{
			makingPrefab = true;
			GameObject go = new GameObject(name);
			makingPrefab = false;
			return go;
		}

		public static IList<GameObject> Objects
		{
			get { return objects.AsReadOnly(); }
		}

		public static GameObject Find(string name)
		{
			foreach(GameObject go in objects)
			{
				if(go.name == name && !go.destroyed)
				{
					return go;
				}
			}
			return null;
		}

		public static void Key(KeyCode key, bool down)
		{
			(down ? keysDown : keysUp).Add(key);
		}

		public static void Click(string style)
		{
			clicked = style;
		}

		public static void Hold(string style, bool down)
		{
			if(down)
			{
				held.Add(style);
			}
			else
			{
				held.Remove(style);
			}
		}

		/// <summary>
		/// Sends OnMouseDown to every component of the object with no collider or raycast involved,
		/// unlike Unity, which needs a collider under the pointer.
		/// </summary>
		public static void Tap(GameObject go)
		{
			foreach(Component c in go.components.ToArray())
			{
				Message(c, "OnMouseDown");
			}
		}

		// Ends every object without messages and clears time, input and drawing: a fresh start for the host.
		public static void Clear()
		{
			foreach(GameObject go in objects)
			{
				go.destroyed = true;
			}
			objects.Clear();
			destroyQueue.Clear();
			routines.Clear();
			scenes.Clear();
			keysDown.Clear();
			keysUp.Clear();
			held.Clear();
			drawn.Clear();
			clicked = null;
			pendingLevel = -1;
			quit = quitting = false;
			frameCount = 0;
			Time.timeScale = 1;
			Time.time = 0;
			Time.realtimeSinceStartup = 0;
			GUI.enabled = true;
		}

		public static void Frame()
		{
			if(quit)
			{
				return;
			}
			LoadPending();
			frameCount++;
			foreach(Behaviour b in Live())
			{
				if(!b.started && b.awoken)
				{
					b.started = true;
					Message(b, "Start");
				}
			}
			foreach(Behaviour b in Live())
			{
				if(b.started)
				{
					Message(b, "Update");
				}
			}
			foreach(Coroutine c in routines.ToArray())
			{
				if(!c.owner || c.stopped)
				{
					routines.Remove(c);
				}
				else if(c.stepFrame != frameCount && Ready(c))
				{
					Step(c);
				}
			}
			foreach(Behaviour b in Live())
			{
				Camera cam = b.gameObject.camera;
				if(cam != null && cam.enabled && b.started)
				{
					Message(b, "OnPreRender");
				}
			}
			drawn.Clear();
			GUI.enabled = true;
			openGroups.Clear();
			foreach(Behaviour b in Live())
			{
				if(b.started)
				{
					Message(b, "OnGUI");
				}
			}
			clicked = null;
			keysDown.Clear();
			keysUp.Clear();
			EndFrame();
			// Time moves by the fixed step scaled by timeScale, not by measured time as in Unity;
			// realtimeSinceStartup moves by the unscaled step.
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += step;
		}

		static void EndFrame()
		{
			foreach(Object o in destroyQueue.ToArray())
			{
				DestroyNow(o);
			}
			destroyQueue.Clear();
			LoadPending();
			if(quitting)
			{
				foreach(Behaviour b in Live())
				{
					Message(b, "OnDisable");
				}
				quit = true;
			}
		}

		static void LoadPending()
		{
			if(pendingLevel < 0)
			{
				return;
			}
			int level = pendingLevel;
			pendingLevel = -1;
			foreach(GameObject go in objects.ToArray())
			{
				if(!go.transform.root.gameObject.keep && go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			int first = objects.Count;
			building = level;
			scenes[level]();
			building = -1;
			foreach(GameObject go in objects.GetRange(first, objects.Count - first))
			{
				Wake(go);
			}
			foreach(Object o in destroyQueue.ToArray())
			{
				DestroyNow(o);
			}
			destroyQueue.Clear();
		}

		static List<Behaviour> Live()
		{
			List<Behaviour> live = new List<Behaviour>();
			foreach(GameObject go in objects.ToArray())
			{
				if(go.active && !go.destroyed)
				{
					foreach(Component c in go.components.ToArray())
					{
						if(c is Behaviour && ((Behaviour)c).enabled && !c.destroyed)
						{
							live.Add((Behaviour)c);
						}
					}
				}
			}
			return live;
		}

		internal static void Wake(GameObject go)
		{
			if(go.prefab || building >= 0 || !go.active)
			{
				return;
			}
			foreach(Component c in go.components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if(b != null && !b.awoken)
				{
					b.awoken = true;
					Message(b, "Awake");
				}
			}
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.active;
			foreach(Component c in go.GetComponentsInTree())
			{
				Behaviour b = c as Behaviour;
				if(b == null || b.gameObject.prefab)
				{
					continue;
				}
				if(now && !was)
				{
					Wake(b.gameObject);
				}
				else if(was && !now && b.awoken && b.enabled)
				{
					Message(b, "OnDisable");
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if(!obj)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if(go == null)
			{
				Component c = (Component)obj;
				if(c is Behaviour && ((Behaviour)c).awoken && ((Behaviour)c).enabled && c.gameObject.active)
				{
					Message(c, "OnDisable");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			foreach(Transform child in go.transform)
			{
				DestroyNow(child.gameObject);
			}
			if(go.active)
			{
				foreach(Component c in go.components.ToArray())
				{
					if(c is Behaviour && ((Behaviour)c).awoken && ((Behaviour)c).enabled)
					{
						Message(c, "OnDisable");
					}
				}
			}
			go.destroyed = true;
			foreach(Component c in go.components)
			{
				c.destroyed = true;
			}
			go.transform.SetParentLocal(null);
			objects.Remove(go);
		}

		internal static MethodInfo Find(Type type, string name, bool withArgument)
		{
			string key = type.FullName + "." + name + withArgument;
			MethodInfo found;
			if(!methods.TryGetValue(key, out found))
			{
				for(Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if(m.Name == name && m.GetParameters().Length <= (withArgument ? 1 : 0))
						{
							found = m;
						}
					}
				}
				methods[key] = found;
			}
			return found;
		}

		internal static void Message(Component target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, false);
			if(m != null)
			{
				// The return value is dropped, so a Start written as an IEnumerator only builds
				// its enumerator here, unlike Unity, which runs such a Start as a coroutine.
				Call(target, m, null);
			}
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch(TargetInvocationException e)
			{
				Exception inner = e.InnerException;
				string trace = inner.StackTrace ?? string.Empty;
				int end = trace.IndexOf('\n');
				Console.WriteLine(inner.GetType().Name + ": " + inner.Message + " " + (end < 0 ? trace : trace.Substring(0, end)).Trim());
				return null;
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.name = name;
			routines.Add(c);
			Step(c);
			return c;
		}

		static bool Ready(Coroutine c)
		{
			if(c.waitFor is WaitForSeconds)
			{
				return Time.time + 1e-5 >= c.resumeAt;
			}
			// Waiting on a WWW blocks the whole frame for up to 30 seconds until the reply
			// arrives, unlike Unity, where frames go on and the coroutine resumes later; if the
			// wait times out, the coroutine is checked again next frame.
			if(c.waitFor is WWW)
			{
				return ((WWW)c.waitFor).Wait();
			}
			return true;
		}

		static void Step(Coroutine c)
		{
			c.stepFrame = frameCount;
			bool more = false;
			try
			{
				more = c.routine.MoveNext();
			}
			catch(Exception e)
			{
				Console.WriteLine(e.GetType().Name + ": " + e.Message);
			}
			if(!more || c.stopped)
			{
				routines.Remove(c);
				return;
			}
			c.waitFor = c.routine.Current;
			if(c.waitFor is WaitForSeconds)
			{
				c.resumeAt = Time.time + ((WaitForSeconds)c.waitFor).seconds;
			}
		}

		internal static void Draw(string item)
		{
			if(openGroups.Count == 0)
			{
				drawn.Add(item);
			}
			else
			{
				drawn[drawn.Count - 1] += " " + item;
			}
		}

		internal static void Open(string kind)
		{
			Draw(openGroups.Count == 0 ? kind + ":" : "[");
			openGroups.Add(kind);
		}

		internal static void Close()
		{
			if(openGroups.Count > 0)
			{
				openGroups.RemoveAt(openGroups.Count - 1);
				if(openGroups.Count > 0)
				{
					Draw("]");
				}
			}
		}

		internal static bool Pressed(GUIStyle style, bool repeat)
		{
			string name = style == null ? string.Empty : style.name;
			Draw("button " + name + (style != null && style.normal.background != null ? " (" + style.normal.background.name + ")" : string.Empty));
			if(!GUI.enabled)
			{
				return false;
			}
			if(repeat)
			{
				return held.Contains(name);
			}
			if(clicked != null && clicked == name)
			{
				clicked = null;
				return true;
			}
			return false;
		}
	}
}
