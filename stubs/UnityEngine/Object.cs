// Stand-in for Unity's object model (Object, GameObject, Component, Transform, Behaviour and the small
// components the game touches), with Unity 3.x semantics: per-object `active`, fake null for destroyed objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_bDestroyed;
		internal bool m_bDying;
		private string m_sName = "";

		public virtual string name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		// a destroyed object compares equal to null, as in Unity
		public static bool operator ==(Object a, Object b)
		{
			bool bANull = a is null || a.m_bDestroyed;
			bool bBNull = b is null || b.m_bDestroyed;
			if (bANull || bBNull)
				return bANull == bBNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object exists)
		{
			return !(exists is null) && !exists.m_bDestroyed;
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		internal Object CloneFields()
		{
			Object pCopy = (Object)MemberwiseClone();
			pCopy.m_bDestroyed = false;
			pCopy.m_bDying = false;
			return pCopy;
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj)
				Engine.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject pObject = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (pObject is null)
				return;
			Transform pRoot = pObject.transform;
			while (!(pRoot.m_Parent is null))
				pRoot = pRoot.m_Parent;
			pRoot.gameObject.m_bKeepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject pObject in Engine.s_Objects)
			{
				if (!pObject.m_bActive || pObject.m_bDestroyed)
					continue;
				Component pFound = pObject.GetComponent(type);
				if (!(pFound is null))
					return pFound;
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal bool m_bActive = true;
		internal bool m_bKeepOnLoad;
		internal readonly List<Component> m_Components = new List<Component>();
		private readonly Transform m_Transform;

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.s_Objects.Add(this);
		}

		public bool active
		{
			get { return m_bActive; }
			set { Engine.SetActive(this, value); }
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		public Renderer renderer
		{
			// On an object with no Renderer, Unity's property gives null, but this stub adds a
			// Renderer on first read. So the result is never null, and a later
			// GetComponent<Renderer> on the same object finds the added one.
			get { return GetComponent<Renderer>() ?? AddComponent<Renderer>(); }
		}

		public void SetActiveRecursively(bool state)
		{
			Engine.SetActive(this, state);
			foreach (Transform pChild in m_Transform.m_Children.ToArray())
				pChild.gameObject.SetActiveRecursively(state);
		}

		// active object by name, or by slash path "a/b/c" (each part the parent of the next; leading '/' = from a root)
		public static GameObject Find(string name)
		{
			string[] aParts = name.TrimStart('/').Split('/');
			bool bRooted = name.StartsWith("/");
			foreach (GameObject pObject in Engine.s_Objects)
			{
				if (!pObject.m_bActive || pObject.m_bDestroyed || pObject.name != aParts[aParts.Length - 1])
					continue;
				Transform pAt = pObject.m_Transform;
				int i = aParts.Length - 2;
				for (; i >= 0; i--)
				{
					pAt = pAt.m_Parent;
					if (pAt is null || pAt.gameObject.name != aParts[i])
						break;
				}
				if (i < 0 && (!bRooted || pAt.m_Parent is null))
					return pObject;
			}
			return null;
		}

		public Component AddComponent(Type componentType)
		{
			Component pComponent = (Component)Activator.CreateInstance(componentType, true);
			pComponent.m_GameObject = this;
			m_Components.Add(pComponent);
			if (pComponent is MonoBehaviour)
			{
				Engine.s_Behaviours.Add((MonoBehaviour)pComponent);
				if (m_bActive)
					Engine.Activate((MonoBehaviour)pComponent);
			}
			return pComponent;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component pComponent in m_Components)
			{
				if (!pComponent.m_bDestroyed && type.IsInstanceOfType(pComponent))
					return pComponent;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>()
		{
			List<T> pFound = new List<T>();
			foreach (Component pComponent in m_Components)
			{
				if (!pComponent.m_bDestroyed && pComponent is T pOfType)
					pFound.Add(pOfType);
			}
			return pFound.ToArray();
		}

		// self first, then the children depth first; only active objects, as in Unity 3
		public T GetComponentInChildren<T>()
		{
			if (!m_bActive)
				return default(T);
			Component pFound = GetComponent(typeof(T));
			if (!(pFound is null))
				return (T)(object)pFound;
			foreach (Transform pChild in m_Transform.m_Children)
			{
				T pInChild = pChild.gameObject.GetComponentInChildren<T>();
				if (pInChild != null)
					return pInChild;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> pFound = new List<T>();
			CollectInChildren(pFound);
			return pFound.ToArray();
		}

		private void CollectInChildren<T>(List<T> pFound)
		{
			if (!m_bActive)
				return;
			foreach (Component pComponent in m_Components)
			{
				if (!pComponent.m_bDestroyed && pComponent is T)
					pFound.Add((T)(object)pComponent);
			}
			foreach (Transform pChild in m_Transform.m_Children)
				pChild.gameObject.CollectInChildren(pFound);
		}

		public void SendMessage(string methodName)
		{
			Engine.Send(this, methodName, null, false);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.Send(this, methodName, value, true);
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }

		public override string name
		{
			get { return m_GameObject.name; }
			set { m_GameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public void SendMessage(string methodName)
		{
			m_GameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_GameObject.SendMessage(methodName, value);
		}
	}

	// position/scale only (the game never rotates); setting parent keeps the world position and scale, as in Unity
	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_vLocalPosition;
		internal Vector3 m_vLocalScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_vLocalPosition; }
			set { m_vLocalPosition = value; }
		}

		public Vector3 localScale
		{
			get { return m_vLocalScale; }
			set { m_vLocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent is null ? m_vLocalPosition : m_Parent.TransformPoint(m_vLocalPosition); }
			set { m_vLocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
		}

		internal Vector3 LossyScale
		{
			get { return m_Parent is null ? m_vLocalScale : Mul(m_Parent.LossyScale, m_vLocalScale); }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (ReferenceEquals(value, m_Parent))
					return;
				Vector3 vPosition = position;
				Vector3 vScale = LossyScale;
				if (!(m_Parent is null))
					m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (!(value is null))
					value.m_Children.Add(this);
				position = vPosition;
				m_vLocalScale = value is null ? vScale : Div(vScale, value.LossyScale);
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		internal Vector3 TransformPoint(Vector3 vLocal)
		{
			return position + Mul(LossyScale, vLocal);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 vOrigin = this.position;
			return Div(new Vector3(position.x - vOrigin.x, position.y - vOrigin.y, position.z - vOrigin.z), LossyScale);
		}

		private static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		private static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x != 0f ? a.x / b.x : a.x, b.y != 0f ? a.y / b.y : a.y, b.z != 0f ? a.z / b.z : a.z);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
					return;
				m_bEnabled = value;
				if (this is MonoBehaviour && !m_bDestroyed && m_GameObject.m_bActive)
				{
					if (value)
						Engine.Activate((MonoBehaviour)this);
					else
						Engine.Deactivate((MonoBehaviour)this);
				}
			}
		}
	}

	public class Renderer : Component
	{
		internal Material m_Material;

		public bool enabled { get; set; } = true;

		public Material material
		{
			get { return m_Material ?? (m_Material = new Material()); }
			set { m_Material = value; }
		}
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
	}

	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
		internal readonly byte[] m_aData;

		internal Texture2D(byte[] aData)
		{
			m_aData = aData;
		}
	}

	// no sound output here: it holds what the game sets (a started sound plays until stopped)
	public sealed class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	// legacy particles: nothing is drawn, so there is nothing to clear
	public class ParticleEmitter : Component
	{
		public void ClearParticles()
		{
		}
	}
}
