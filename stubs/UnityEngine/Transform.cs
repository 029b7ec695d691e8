// Stand-in for the Unity engine's Transform: a local pose under an optional parent, no scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		Quaternion local = Quaternion.identity;

		public Quaternion localRotation
		{
			get { return local; }
			set { local = value.Normalized(); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				SetParentLocal(value);
				position = p;
				rotation = r;
			}
		}

		internal void SetParentLocal(Transform value)
		{
			if(parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = value;
			if(value != null)
			{
				value.children.Add(this);
				if(value.gameObject.prefab)
				{
					gameObject.prefab = true;
					Engine.objects.Remove(gameObject);
				}
			}
		}

		public Transform root
		{
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? local : (parentTransform.rotation * local).Normalized(); }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public void Rotate(Vector3 eulers)
		{
			localRotation = local * Quaternion.Euler(eulers);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = local * Quaternion.AngleAxis(angle, axis);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : rotation * translation;
		}

		public int childCount
		{
			get { return children.Count; }
		}

		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list, unlike Unity,
		/// which throws a UnityException.
		/// </summary>
		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void DetachChildren()
		{
			foreach(Transform child in children.ToArray())
			{
				child.parent = null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}
}
