// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// only the members that Monkey Mania's scripts call, behaving as the engine does where the game depends on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideAndDontSave = 13 }

	public class Object
	{
		public virtual string name { get; set; }
		public HideFlags hideFlags;
		internal bool destroyed;

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a;
			bool bNull = !b;
			if(aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			List<GameObject> made = new List<GameObject>();
			GameObject clone = source.Clone(null, made);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			foreach(GameObject go in made)
			{
				Engine.Wake(go);
			}
			if(original is Component)
			{
				return clone.components[source.components.IndexOf((Component)original)];
			}
			return clone;
		}

		public static void Destroy(Object obj)
		{
			if(obj)
			{
				Engine.destroyQueue.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if(go != null)
			{
				go.transform.root.gameObject.keep = true;
			}
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool prefab;
		internal bool keep;

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			prefab = Engine.makingPrefab;
			if(!prefab)
			{
				Engine.objects.Add(this);
			}
			foreach(Type t in types)
			{
				AddComponent(t);
			}
		}

		public bool active
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.active); }
			set
			{
				bool was = active;
				activeSelf = value;
				Engine.ActiveChanged(this, was);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			bool was = active;
			SetSelf(state);
			Engine.ActiveChanged(this, was);
		}

		void SetSelf(bool state)
		{
			activeSelf = state;
			foreach(Transform child in transform)
			{
				child.gameObject.SetSelf(state);
			}
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			Engine.Wake(this);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public T GetComponent<T>() where T : Component
		{
			foreach(Component c in components)
			{
				if(c is T && !c.destroyed)
				{
					return (T)c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach(Component c in components)
			{
				if(c.GetType().Name == type && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public void SendMessage(string methodName, object value)
		{
			foreach(Component c in components.ToArray())
			{
				MethodInfo m = Engine.Find(c.GetType(), methodName, true);
				// A message that no component handles is dropped silently here, whereas Unity's
				// default SendMessage logs an error when nothing receives it.
				if(m != null && !c.destroyed)
				{
					ParameterInfo[] p = m.GetParameters();
					Engine.Call(c, m, p.Length == 0 ? null : new object[] { value });
				}
			}
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// An undefined tag simply finds nothing here, whereas Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach(GameObject go in Engine.objects)
			{
				if(go.tag == tag && go.active && !go.destroyed)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}

		internal List<Component> GetComponentsInTree()
		{
			List<Component> all = new List<Component>(components);
			foreach(Transform child in transform)
			{
				all.AddRange(child.gameObject.GetComponentsInTree());
			}
			return all;
		}

		internal GameObject Clone(Transform parent, List<GameObject> made)
		{
			bool making = Engine.makingPrefab;
			Engine.makingPrefab = false;
			// Every copied object, children included, gets (Clone) added to its name; Unity adds
			// it only to the instantiated root.
			GameObject copy = new GameObject(name + "(Clone)");
			Engine.makingPrefab = making;
			made.Add(copy);
			copy.tag = tag;
			copy.activeSelf = activeSelf;
			copy.hideFlags = hideFlags;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.SetParentLocal(parent);
			for(int i = 1; i < components.Count; i++)
			{
				Component c = (Component)Activator.CreateInstance(components[i].GetType());
				foreach(FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					// Only public fields are copied, and by reference, so a clone shares arrays
					// and lists with its original; Unity also copies private fields marked
					// SerializeField and gives the clone its own copies of serialized arrays and
					// lists.
					f.SetValue(c, f.GetValue(components[i]));
				}
				copy.Attach(c);
			}
			foreach(Transform child in transform)
			{
				child.gameObject.Clone(copy.transform, made);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public Camera camera
		{
			get { return gameObject.camera; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken;
		internal bool started;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				bool was = isEnabled;
				isEnabled = value;
				// Only turning off is reported: setting enabled back to true sends no OnEnable
				// here, where Unity sends one on an active object.
				if(was && !value && awoken && gameObject.active)
				{
					Engine.Message(this, "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message)
		{
			Console.WriteLine(message);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Engine.Find(GetType(), methodName, false);
			return Engine.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartRoutine(this, routine, null);
		}

		public void StopCoroutine(string methodName)
		{
			foreach(Coroutine c in Engine.routines)
			{
				if(c.owner == this && c.name == methodName)
				{
					c.stopped = true;
				}
			}
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool stopped;
		internal object waitFor;
		internal double resumeAt;
		internal int stepFrame;
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
