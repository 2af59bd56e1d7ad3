// Stand-in for Unity's player loop: the frame loop (Engine.Step), lifecycle calls, coroutines, Invoke, Destroy,
// Instantiate, scene loading and the message queue from other threads (UnityPlayer.UnitySendMessage).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private const double EPSILON = 1e-5;

		internal sealed class Invocation
		{
			public MonoBehaviour m_Owner;
			public string m_sMethod;
			public double m_dDue;
			public bool m_bCancelled;
		}

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
		internal static readonly List<(Object, double)> s_Destroys = new List<(Object, double)>();
		internal static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
		internal static readonly ConcurrentQueue<(string, string, string)> s_Messages = new ConcurrentQueue<(string, string, string)>();
		private static readonly Dictionary<(Type, string, Type), MethodInfo> s_MethodCache = new Dictionary<(Type, string, Type), MethodInfo>();

		internal static double s_dTime;
		internal static double s_dLevelLoadTime;
		internal static float s_fDeltaTime;
		internal static long s_iFrame;
		internal static HashSet<KeyCode> s_KeysPressed = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> s_KeysNow = new HashSet<KeyCode>();
		internal static string s_sGuiButtonPressed;
		internal static string s_sGuiButtonNow;
		internal static bool s_bInGui;
		internal static iPhoneKeyboard s_Keyboard;

		public static Action<string> SceneLoader;
		public static string PlayerPrefsFile;
		public static bool QuitRequested;
		public static System.IO.TextWriter Log;
		public static int VibrateCount;

		public static float Time { get { return (float)s_dTime; } }

		public static IEnumerable<GameObject> Objects { get { return s_Objects.ToArray(); } }

		// the texts the labels and buttons of GUI and GUILayout drew in the last OnGUI pass (the game's debug overlay and menu)
		public static IEnumerable<string> GuiLabels { get { return s_lGuiLabels.ToArray(); } }
		internal static List<string> s_lGuiLabels = new List<string>();

		public static void PressKey(KeyCode key)
		{
			s_KeysPressed.Add(key);
		}

		public static void PressGuiButton(string sLabel)
		{
			s_sGuiButtonPressed = sLabel;
		}

		public static void TypeText(string sText)
		{
			if (s_Keyboard == null || !s_Keyboard.active)
			{
				WriteError("TypeText: no on-screen keyboard is open");
				return;
			}
			s_Keyboard.text = sText;
			s_Keyboard.m_bDone = true;
		}

		public static void PauseApp()
		{
			foreach (bool bPaused in new[] { true, false })
			{
				foreach (MonoBehaviour pBehaviour in s_Behaviours.ToArray())
				{
					if (!pBehaviour.m_bDestroyed && pBehaviour.m_GameObject.m_bActive)
						Callback(pBehaviour, "OnApplicationPause", bPaused, true);
				}
			}
		}

		// one frame
		public static void Step(float fSeconds)
		{
			// Each call is one frame of the given length, with only Start, Update, coroutines,
			// Invoke, destroys and OnGUI run. Unity's loop also calls FixedUpdate at fixed time
			// steps and LateUpdate after every Update, and neither is called here.
			s_dTime += fSeconds;
			s_fDeltaTime = fSeconds;
			s_iFrame++;
			s_KeysNow = s_KeysPressed;
			s_KeysPressed = new HashSet<KeyCode>();
			s_sGuiButtonNow = s_sGuiButtonPressed;
			s_sGuiButtonPressed = null;

			while (s_Messages.TryDequeue(out (string, string, string) pMessage))
			{
				GameObject pTarget = GameObject.Find(pMessage.Item1);
				if (pTarget is null)
					WriteError("UnitySendMessage: no active object '" + pMessage.Item1 + "' for " + pMessage.Item2);
				else
					pTarget.SendMessage(pMessage.Item2, pMessage.Item3);
			}

			foreach (AsyncOperation pLoad in s_Loads.ToArray())
			{
				if (pLoad.m_iFrame < s_iFrame && pLoad.m_dDue <= s_dTime + EPSILON)
				{
					s_Loads.Remove(pLoad);
					LoadScene(pLoad);
				}
			}

			foreach (MonoBehaviour pBehaviour in s_Behaviours.ToArray())
			{
				if (pBehaviour.m_bLive && !pBehaviour.m_bStarted)
				{
					pBehaviour.m_bStarted = true;
					Callback(pBehaviour, "Start", null, false);
				}
			}
			foreach (MonoBehaviour pBehaviour in s_Behaviours.ToArray())
			{
				if (pBehaviour.m_bLive && pBehaviour.m_bStarted)
					Callback(pBehaviour, "Update", null, false);
			}

			RunCoroutines(false);

			foreach (Invocation pInvoke in s_Invokes.ToArray())
			{
				if (pInvoke.m_bCancelled || pInvoke.m_dDue > s_dTime + EPSILON)
					continue;
				s_Invokes.Remove(pInvoke);
				if (!pInvoke.m_Owner.m_bDestroyed && !Callback(pInvoke.m_Owner, pInvoke.m_sMethod, null, false))
					WriteError("Trying to Invoke method: " + pInvoke.m_Owner.GetType().Name + "." + pInvoke.m_sMethod + " couldn't be called.");
			}

			Predicate<(Object, double)> pIsDue = p => p.Item2 <= s_dTime + EPSILON;
			List<(Object, double)> pDue = s_Destroys.FindAll(pIsDue);
			s_Destroys.RemoveAll(pIsDue);
			foreach ((Object, double) pDestroy in pDue)
				DestroyNow(pDestroy.Item1);

			s_bInGui = true;
			s_lGuiLabels.Clear();
			// OnGUI runs once per Step here, so the collected labels come from a single pass.
			// Unity calls OnGUI several times a frame: at least once for layout and once for
			// repaint, plus once per input event.
			foreach (MonoBehaviour pBehaviour in s_Behaviours.ToArray())
			{
				if (pBehaviour.m_bLive && pBehaviour.m_bStarted)
					Callback(pBehaviour, "OnGUI", null, false);
			}
			s_bInGui = false;

			RunCoroutines(true);
			s_KeysNow.Clear();
			s_sGuiButtonNow = null;
		}

		// destroys every object and clears the clock and all queues (for tests)
		public static void Reset()
		{
			for (int i = 0; i < 3 && s_Objects.Count > 0; i++)	// again for what an OnDisable/OnDestroy made on the way (an EZAnimator...)
			{
				foreach (GameObject pObject in s_Objects.ToArray())
					DestroyNow(pObject);
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_Loads.Clear();
			while (s_Messages.TryDequeue(out _))
			{
			}
			s_dTime = 0;
			s_dLevelLoadTime = 0;
			s_fDeltaTime = 0f;
			s_iFrame = 0;
			s_KeysPressed.Clear();
			s_KeysNow.Clear();
			s_sGuiButtonPressed = null;
			s_sGuiButtonNow = null;
			s_Keyboard = null;
			QuitRequested = false;
			VibrateCount = 0;
			PlayerPrefs.s_Values = null;
		}

		internal static void WriteError(string sText)
		{
			(Log ?? Console.Error).WriteLine(sText);
		}

		private static void LoadScene(AsyncOperation pLoad)
		{
			foreach (GameObject pObject in s_Objects.ToArray())
			{
				if (pObject.transform.m_Parent is null && !pObject.m_bKeepOnLoad)
					DestroyNow(pObject);
			}
			s_dLevelLoadTime = s_dTime;
			if (SceneLoader == null)
				WriteError("LoadLevelAsync: no SceneLoader for '" + pLoad.m_sScene + "'");
			else
				SceneLoader(pLoad.m_sScene);
			pLoad.m_fProgress = 1f;
			pLoad.m_bDone = true;
		}

		// ---- lifecycle ----

		internal static void SetActive(GameObject pObject, bool bActive)
		{
			if (pObject.m_bActive == bActive || pObject.m_bDestroyed)
				return;
			pObject.m_bActive = bActive;
			foreach (Component pComponent in pObject.m_Components.ToArray())
			{
				if (!(pComponent is MonoBehaviour pBehaviour) || pBehaviour.m_bDestroyed || pObject.m_bActive != bActive)
					continue;
				if (bActive)
					Activate(pBehaviour);
				else
				{
					Deactivate(pBehaviour);
					StopCoroutines(pBehaviour, null);
				}
			}
		}

		internal static void Activate(MonoBehaviour pBehaviour)
		{
			if (!pBehaviour.m_bAwoken)
			{
				pBehaviour.m_bAwoken = true;
				Callback(pBehaviour, "Awake", null, false);
			}
			if (!pBehaviour.m_bLive && pBehaviour.m_bEnabled && pBehaviour.m_GameObject.m_bActive && !pBehaviour.m_bDestroyed && !pBehaviour.m_bDying)
			{
				pBehaviour.m_bLive = true;
				Callback(pBehaviour, "OnEnable", null, false);
			}
		}

		internal static void Deactivate(MonoBehaviour pBehaviour)
		{
			if (!pBehaviour.m_bLive)
				return;
			pBehaviour.m_bLive = false;
			Callback(pBehaviour, "OnDisable", null, false);
		}

		internal static void ScheduleDestroy(Object pObject, float fDelay)
		{
			s_Destroys.Add((pObject, s_dTime + fDelay));
		}

		internal static void DestroyNow(Object pObject)
		{
			if (pObject is null || pObject.m_bDestroyed || pObject.m_bDying || pObject is Transform)
				return;
			pObject.m_bDying = true;
			if (pObject is GameObject pGameObject)
			{
				foreach (Transform pChild in pGameObject.transform.m_Children.ToArray())
					DestroyNow(pChild.gameObject);
				foreach (Component pComponent in pGameObject.m_Components.ToArray())
					DestroyNow(pComponent);
				Transform pTransform = pGameObject.transform;
				if (!(pTransform.m_Parent is null))
					pTransform.m_Parent.m_Children.Remove(pTransform);
				pTransform.m_Parent = null;
				pTransform.m_bDestroyed = true;
				s_Objects.Remove(pGameObject);
			}
			else if (pObject is Component pComponent)
			{
				if (pComponent is MonoBehaviour pBehaviour)
				{
					Deactivate(pBehaviour);
					if (pBehaviour.m_bAwoken)
						Callback(pBehaviour, "OnDestroy", null, false);
					StopCoroutines(pBehaviour, null);
					CancelInvokes(pBehaviour, null);
					s_Behaviours.Remove(pBehaviour);
				}
				pComponent.m_GameObject.m_Components.Remove(pComponent);
			}
			pObject.m_bDestroyed = true;
		}

		// ---- reflection calls (private and inherited methods too; the most derived declaration wins) ----

		// pArg: the argument's type (typeof(void) for none); an overload whose parameter takes it wins, as Unity picks it
		private static MethodInfo FindMethod(Type pType, string sName, Type pArg)
		{
			bool bWithArg = pArg != typeof(void);
			if (s_MethodCache.TryGetValue((pType, sName, pArg), out MethodInfo pFound))
				return pFound;
			for (Type pAt = pType; pFound == null && pAt != null && pAt != typeof(MonoBehaviour); pAt = pAt.BaseType)
			{
				foreach (MethodInfo pMethod in pAt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int iParams = pMethod.GetParameters().Length;
					if (pMethod.Name != sName || iParams > 1 || pMethod.IsGenericMethodDefinition)
						continue;
					if (pFound == null || iParams == (bWithArg ? 1 : 0) && (iParams == 0 || pArg == null || pMethod.GetParameters()[0].ParameterType.IsAssignableFrom(pArg)))
						pFound = pMethod;
				}
			}
			s_MethodCache[(pType, sName, pArg)] = pFound;
			return pFound;
		}

		private static object Run(MonoBehaviour pTarget, MethodInfo pMethod, object value)
		{
			object[] aArgs = new object[pMethod.GetParameters().Length];
			try
			{
				if (aArgs.Length == 1)
				{
					Type pParam = pMethod.GetParameters()[0].ParameterType;
					if (value == null)
						aArgs[0] = pParam.IsValueType ? Activator.CreateInstance(pParam) : null;
					else if (pParam.IsInstanceOfType(value))
						aArgs[0] = value;
					else if (pParam.IsEnum)
						aArgs[0] = Enum.Parse(pParam, value.ToString());
					else
						aArgs[0] = Convert.ChangeType(value, pParam, CultureInfo.InvariantCulture);
				}
				return pMethod.Invoke(pTarget, BindingFlags.DoNotWrapExceptions, null, aArgs, null);
			}
			catch (Exception pError)
			{
				WriteError(pTarget.GetType().Name + "." + pMethod.Name + ": " + pError);
				return null;
			}
		}

		// calls the method if the behaviour has it; a returned IEnumerator runs as a coroutine
		internal static bool Callback(MonoBehaviour pTarget, string sMethod, object value, bool bWithArg)
		{
			MethodInfo pMethod = FindMethod(pTarget.GetType(), sMethod, bWithArg ? value?.GetType() : typeof(void));
			if (pMethod == null)
				return false;
			if (Run(pTarget, pMethod, value) is IEnumerator pRoutine)
				StartCoroutine(pTarget, pRoutine, null);
			return true;
		}

		internal static IEnumerator GetRoutine(MonoBehaviour pTarget, string sMethod, object value)
		{
			MethodInfo pMethod = FindMethod(pTarget.GetType(), sMethod, value != null ? value.GetType() : typeof(void));
			return pMethod == null ? null : Run(pTarget, pMethod, value) as IEnumerator;
		}

		internal static void Send(GameObject pObject, string sMethod, object value, bool bWithArg)
		{
			if (!pObject.m_bActive || pObject.m_bDestroyed)
				return;
			bool bReceived = false;
			foreach (Component pComponent in pObject.m_Components.ToArray())
			{
				if (pComponent is MonoBehaviour pBehaviour && !pBehaviour.m_bDestroyed)
					bReceived |= Callback(pBehaviour, sMethod, value, bWithArg);
			}
			if (!bReceived)
				WriteError("SendMessage " + sMethod + " has no receiver on '" + pObject.name + "'!");
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine, string sMethod)
		{
			if (pRoutine == null)
				return null;
			if (!pOwner.m_GameObject.m_bActive || pOwner.m_bDestroyed)
			{
				WriteError("Coroutine couldn't be started because the game object '" + pOwner.name + "' is inactive!");
				return null;
			}
			Coroutine pCoroutine = new Coroutine { m_Owner = pOwner, m_sMethod = sMethod };
			pCoroutine.m_Stack.Push(pRoutine);
			Advance(pCoroutine);	// its first run comes before it counts as running (a StopCoroutine there stops older ones only)
			if (!pCoroutine.m_bDone)
				s_Coroutines.Add(pCoroutine);
			return pCoroutine;
		}

		private static void Advance(Coroutine pCoroutine)
		{
			while (!pCoroutine.m_bDone)
			{
				IEnumerator pRoutine = pCoroutine.m_Stack.Peek();
				bool bMore;
				try
				{
					bMore = pRoutine.MoveNext();
				}
				catch (Exception pError)
				{
					WriteError(pCoroutine.m_Owner.GetType().Name + " coroutine: " + pError);
					pCoroutine.m_Stack.Clear();
					bMore = false;
				}
				if (pCoroutine.m_bDone)
					return;
				if (!bMore)
				{
					if (pCoroutine.m_Stack.Count > 0)
						pCoroutine.m_Stack.Pop();
					if (pCoroutine.m_Stack.Count == 0)
					{
						Finish(pCoroutine);
						return;
					}
					continue;
				}
				object pYield = pRoutine.Current;
				if (pYield is IEnumerator pNested)
				{
					pCoroutine.m_Stack.Push(pNested);
					continue;
				}
				if (pYield is Coroutine pChild && pChild.m_bDone)
					continue;
				pCoroutine.m_Wait = pYield;
				pCoroutine.m_iFrame = s_iFrame;
				pCoroutine.m_dWake = pYield is WaitForSeconds pSeconds ? s_dTime + pSeconds.m_fSeconds : 0;
				return;
			}
		}

		private static void Finish(Coroutine pCoroutine)
		{
			pCoroutine.m_bDone = true;
			s_Coroutines.Remove(pCoroutine);
			foreach (Coroutine pWaiting in s_Coroutines.ToArray())
			{
				if (pWaiting.m_Wait == pCoroutine && !pWaiting.m_bDone)
					Advance(pWaiting);
			}
		}

		private static bool IsReady(Coroutine pCoroutine, bool bEndOfFrame)
		{
			object pWait = pCoroutine.m_Wait;
			if (pWait is WaitForEndOfFrame || bEndOfFrame)
				return pWait is WaitForEndOfFrame && bEndOfFrame;
			if (pCoroutine.m_iFrame >= s_iFrame)
				return false;
			if (pWait is WaitForSeconds)
				return s_dTime + EPSILON >= pCoroutine.m_dWake;
			if (pWait is Coroutine)
				return ((Coroutine)pWait).m_bDone;
			if (pWait is AsyncOperation)
				return ((AsyncOperation)pWait).isDone;
			if (pWait is WWW)
				return ((WWW)pWait).isDone;
			return true;
		}

		private static void RunCoroutines(bool bEndOfFrame)
		{
			foreach (Coroutine pCoroutine in s_Coroutines.ToArray())
			{
				if (pCoroutine.m_bDone)
					continue;
				if (pCoroutine.m_Owner.m_bDestroyed || !pCoroutine.m_Owner.m_GameObject.m_bActive)
					Stop(pCoroutine);
				else if (IsReady(pCoroutine, bEndOfFrame))
					Advance(pCoroutine);
			}
		}

		private static void Stop(Coroutine pCoroutine)
		{
			pCoroutine.m_bDone = true;
			s_Coroutines.Remove(pCoroutine);
		}

		internal static void StopCoroutines(MonoBehaviour pOwner, string sMethod)
		{
			foreach (Coroutine pCoroutine in s_Coroutines.ToArray())
			{
				if (pCoroutine.m_Owner == pOwner && (sMethod == null || pCoroutine.m_sMethod == sMethod))
					Stop(pCoroutine);
			}
		}

		internal static void CancelInvokes(MonoBehaviour pOwner, string sMethod)
		{
			foreach (Invocation pInvoke in s_Invokes.ToArray())
			{
				if (ReferenceEquals(pInvoke.m_Owner, pOwner) && (sMethod == null || pInvoke.m_sMethod == sMethod))
				{
					pInvoke.m_bCancelled = true;
					s_Invokes.Remove(pInvoke);
				}
			}
		}

		// ---- Instantiate: clone a hierarchy, remap references that point inside it ----

		internal static Object Clone(Object pOriginal)
		{
			if (!(pOriginal is GameObject) && !(pOriginal is Component))
			{
				return pOriginal.CloneFields();
			}
			GameObject pSource = pOriginal as GameObject ?? ((Component)pOriginal).m_GameObject;
			Dictionary<Object, Object> pMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> pClones = new List<GameObject>();
			GameObject pRoot = CloneTree(pSource, null, pMap, pClones);
			pRoot.name = pSource.name + "(Clone)";
			pRoot.transform.m_vLocalPosition = pSource.transform.position;
			pRoot.transform.m_vLocalScale = pSource.transform.LossyScale;
			foreach (KeyValuePair<Object, Object> pPair in pMap)
			{
				if (pPair.Value is Component && !(pPair.Value is Transform))
					RemapFields(pPair.Value, pMap);
			}
			foreach (GameObject pClone in pClones)
			{
				foreach (Component pComponent in pClone.m_Components.ToArray())
				{
					if (!(pComponent is MonoBehaviour pBehaviour))
						continue;
					s_Behaviours.Add(pBehaviour);
					if (pClone.m_bActive && !pBehaviour.m_bDestroyed)
						Activate(pBehaviour);
				}
			}
			return pMap[pOriginal];
		}

		private static GameObject CloneTree(GameObject pSource, GameObject pParent, Dictionary<Object, Object> pMap, List<GameObject> pClones)
		{
			GameObject pClone = new GameObject(pSource.name);
			pClone.m_bActive = pSource.m_bActive;
			pClones.Add(pClone);
			pMap[pSource] = pClone;
			pMap[pSource.transform] = pClone.transform;
			pClone.transform.m_vLocalPosition = pSource.transform.m_vLocalPosition;
			pClone.transform.m_vLocalScale = pSource.transform.m_vLocalScale;
			if (!(pParent is null))
			{
				pClone.transform.m_Parent = pParent.transform;
				pParent.transform.m_Children.Add(pClone.transform);
			}
			foreach (Component pComponent in pSource.m_Components)
			{
				if (pComponent is Transform || pComponent.m_bDestroyed)
					continue;
				Component pCopy = CloneComponent(pComponent);
				pCopy.m_GameObject = pClone;
				if (pCopy is MonoBehaviour pBehaviour)
				{
					pBehaviour.m_bAwoken = false;
					pBehaviour.m_bStarted = false;
					pBehaviour.m_bLive = false;
				}
				if (pCopy is Renderer pRenderer && !(pRenderer.m_Material is null))
					pRenderer.m_Material = (Material)pRenderer.m_Material.CloneFields();
				pClone.m_Components.Add(pCopy);
				pMap[pComponent] = pCopy;
			}
			foreach (Transform pChild in pSource.transform.m_Children)
				CloneTree(pChild.gameObject, pClone, pMap, pClones);
			return pClone;
		}

		// as Unity: a clone gets the serialized fields; every other field keeps what a new component's initializers give it
		private static Component CloneComponent(Component pComponent)
		{
			Component pCopy = (Component)pComponent.CloneFields();
			object pFresh = null;
			for (Type pType = pComponent.GetType(); pType.Assembly != typeof(Object).Assembly; pType = pType.BaseType)
			{
				foreach (FieldInfo pField in pType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(pField))
						continue;
					pFresh = pFresh ?? Activator.CreateInstance(pComponent.GetType(), true);
					pField.SetValue(pCopy, pField.GetValue(pFresh));
				}
			}
			return pCopy;
		}

		private static bool IsSerialized(FieldInfo pField)
		{
			if (pField.IsInitOnly || pField.IsNotSerialized || !(pField.IsPublic || pField.IsDefined(typeof(SerializeField), false)))
				return false;
			Type pType = pField.FieldType;
			if (pType.IsArray && pType.GetArrayRank() == 1)
				pType = pType.GetElementType();
			else if (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>))
				pType = pType.GetGenericArguments()[0];
			return pType.IsPrimitive || pType.IsEnum || pType == typeof(string) || typeof(Object).IsAssignableFrom(pType)
				|| (pType.IsValueType && pType.Assembly == typeof(Object).Assembly) || IsUserSerializable(pType);
		}

		// [Serializable] classes and structs of the game or its plug-ins (not the runtime's own, nor delegates)
		private static bool IsUserSerializable(Type pType)
		{
			return pType.IsDefined(typeof(SerializableAttribute), false) && pType.Assembly != typeof(object).Assembly
				&& !typeof(Delegate).IsAssignableFrom(pType);
		}

		private static void RemapFields(object pCopy, Dictionary<Object, Object> pMap)
		{
			for (Type pType = pCopy.GetType(); pType != null && pType.Assembly != typeof(Object).Assembly; pType = pType.BaseType)
			{
				foreach (FieldInfo pField in pType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(pField))
						continue;	// a new component's own value: nothing of the original to remap or copy
					object pValue = pField.GetValue(pCopy);
					object pNew = Remap(pValue, pMap);
					if (!ReferenceEquals(pValue, pNew))
						pField.SetValue(pCopy, pNew);
				}
			}
		}

		// arrays, lists and [Serializable] class objects are copied (each clone gets its own, as Unity's serialization gives it)
		private static object Remap(object pValue, Dictionary<Object, Object> pMap)
		{
			if (pValue is Object pObject)
				return pMap.TryGetValue(pObject, out Object pMapped) ? pMapped : pValue;
			if (pValue != null && !pValue.GetType().IsValueType && IsUserSerializable(pValue.GetType()))
			{
				object pCopy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pValue, null);
				RemapFields(pCopy, pMap);
				return pCopy;
			}
			if (pValue is Array pArray && pArray.Rank == 1)
			{
				Array pCopy = (Array)pArray.Clone();
				if (!pArray.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < pCopy.Length; i++)
						pCopy.SetValue(Remap(pCopy.GetValue(i), pMap), i);
				}
				return pCopy;
			}
			if (pValue != null && pValue.GetType().IsGenericType && pValue.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList pCopy = (IList)Activator.CreateInstance(pValue.GetType(), pValue);
				if (!pValue.GetType().GetGenericArguments()[0].IsValueType)
				{
					for (int i = 0; i < pCopy.Count; i++)
						pCopy[i] = Remap(pCopy[i], pMap);
				}
				return pCopy;
			}
			return pValue;
		}
	}

	public static class UnityPlayer
	{
		// thread-safe; delivered at the start of the next Engine.Step
		public static void UnitySendMessage(string sObjectName, string sMethodName, string sMessage)
		{
			Engine.s_Messages.Enqueue((sObjectName, sMethodName, sMessage));
		}
	}
}
