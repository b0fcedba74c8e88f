// Stand-in for Unity's object model (Object, GameObject, Component, Transform, MonoBehaviour): not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		private string sName;
		internal bool bDestroyed;
		internal bool bDoomed;

		public virtual string name { get { return sName; } set { sName = value; } }

		internal Object Copy()
		{
			return (Object)MemberwiseClone();
		}

		public static bool operator ==(Object a, Object b)
		{
			bool bNullA = (object)a == null || a.bDestroyed;
			bool bNullB = (object)b == null || b.bDestroyed;
			if (bNullA || bNullB)
			{
				return bNullA && bNullB;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static Object Instantiate(Object original)
		{
			GameObject hSource = original as GameObject ?? ((Component)original).gameObject;
			GameObject hClone = Engine.Clone(hSource, null);
			hClone.name = hSource.name + "(Clone)";
			Engine.Register(hClone);
			return original is Component ? hClone.GetComponent(original.GetType()) : hClone;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0.0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj != null)
			{
				Engine.ScheduleDestroy(obj, Time.time + t);
			}
		}

		/// <summary>
		/// This stub marks the root of the hierarchy, whereas Unity accepts only root objects and
		/// warns when given a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject hObject = target as GameObject ?? ((Component)target).gameObject;
			hObject.transform.root.gameObject.bKept = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Component c in Engine.LiveComponents())
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform hTransform;
		internal bool bKept;
		internal bool bPrefab;
		private bool bActive = true;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, false)
		{
			Engine.roots.Add(this);
		}

		internal GameObject(string name, bool bPrefabObject)
		{
			this.name = name;
			bPrefab = bPrefabObject;
			SetTransform(new Transform());
		}

		internal void SetTransform(Transform t)
		{
			if (hTransform != null)
			{
				components.Remove(hTransform);
			}
			t.hGameObject = this;
			hTransform = t;
			components.Insert(0, t);
		}

		public Transform transform { get { return hTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return bActive; } }
		public bool activeInHierarchy { get { return bActive && (hTransform.parent == null || hTransform.parent.gameObject.activeInHierarchy); } }

		internal void SetActiveQuiet(bool value)
		{
			bActive = value;
		}

		public void SetActive(bool value)
		{
			bool bWasActive = activeInHierarchy;
			bActive = value;
			if (value && !bWasActive && activeInHierarchy && !bPrefab)
			{
				Engine.AwakeAll(this);
			}
		}

		/// <summary>
		/// Only compares the strings here, whereas Unity also logs an error when the tag is not
		/// defined in the project.
		/// </summary>
		public bool CompareTag(string t)
		{
			return tag == t;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.hGameObject = this;
			components.Add(c);
			if (!bPrefab && activeInHierarchy)
			{
				Engine.Awake(c);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.bDestroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T c = GetComponent<T>();
			for (int i = 0; c == null && i < hTransform.childCount; i++)
			{
				if (hTransform.GetChild(i).gameObject.activeInHierarchy)
				{
					c = hTransform.GetChild(i).gameObject.GetComponentInChildren<T>();
				}
			}
			return c;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, Missing.Value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, Missing.Value, options);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool bReceived = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour && !c.bDestroyed)
				{
					bReceived |= Engine.Call(c, methodName, value);
				}
			}
			if (!bReceived && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject hRoot in Engine.roots.ToArray())
			{
				GameObject hFound = Engine.FindActive(hRoot, name);
				if (hFound != null)
				{
					return hFound;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject hGameObject;
		internal bool bAwake;
		internal bool bStarted;

		public GameObject gameObject { get { return hGameObject; } }
		public Transform transform { get { return hGameObject.transform; } }
		public string tag { get { return hGameObject.tag; } set { hGameObject.tag = value; } }
		public override string name { get { return hGameObject.name; } set { hGameObject.name = value; } }

		internal virtual void OnCloned()
		{
		}

		public T GetComponent<T>() where T : Component { return hGameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return hGameObject.GetComponentInChildren<T>(); }
		public bool CompareTag(string t) { return hGameObject.CompareTag(t); }
		public void SendMessage(string methodName) { hGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { hGameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { hGameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { hGameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float fSeconds;

		public WaitForSeconds(float seconds)
		{
			fSeconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour hOwner;
		internal IEnumerator hRoutine;
		internal string sName;
		internal object hWait;
		internal float fWaitUntil;
		internal int iFrame;
		internal bool bDone;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, Missing.Value);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator hRoutine = (IEnumerator)Engine.Invoke(this, methodName, value);
			return Engine.StartCoroutine(this, hRoutine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform hParent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return hParent; } set { SetParent(value, true); } }
		public Transform root { get { return hParent == null ? this : hParent.root; } }
		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 vPosition = position;
			Quaternion qRotation = rotation;
			if (hParent != null)
			{
				hParent.children.Remove(this);
			}
			else
			{
				Engine.roots.Remove(gameObject);
			}
			hParent = p;
			if (p != null)
			{
				p.children.Add(this);
			}
			else if (!gameObject.bPrefab)
			{
				Engine.roots.Add(gameObject);
			}
			if (worldPositionStays)
			{
				position = vPosition;
				rotation = qRotation;
			}
		}

		/// <summary>
		/// Multiplies the scales per axis and ignores parent rotation, whereas Unity's lossyScale
		/// also accounts for rotation.
		/// </summary>
		public Vector3 lossyScale { get { return hParent == null ? localScale : Vector3.Scale(hParent.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return hParent == null ? localPosition : hParent.TransformPoint(localPosition); }
			set { localPosition = hParent == null ? value : hParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return hParent == null ? localRotation : hParent.rotation * localRotation; }
			set { localRotation = hParent == null ? value : Quaternion.Inverse(hParent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set
			{
				Vector3 v = value.normalized;
				rotation = Quaternion.Euler((float)(-Math.Asin(v.y) * 180.0 / Math.PI), (float)(Math.Atan2(v.x, v.z) * 180.0 / Math.PI), 0.0f);
			}
		}

		public Vector3 TransformPoint(Vector3 v)
		{
			return position + rotation * Vector3.Scale(lossyScale, v);
		}

		public Vector3 InverseTransformPoint(Vector3 v)
		{
			Vector3 s = lossyScale;
			Vector3 l = Quaternion.Inverse(rotation) * (v - position);
			return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
		}

		public void Rotate(Vector3 eulers)
		{
			localRotation = localRotation * Quaternion.Euler(eulers);
		}

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string sPart in name.Split('/'))
			{
				t = t.children.Find(c => c.name == sPart && !c.bDestroyed);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}
	}

	public class RectTransform : Transform
	{
		public float width = 100.0f;
		public float height = 100.0f;

		/// <summary>
		/// Always centred as if the pivot were at the middle, whereas Unity's rect moves with the
		/// RectTransform's pivot.
		/// </summary>
		public Rect rect { get { return new Rect(-width / 2, -height / 2, width, height); } }
	}
}
