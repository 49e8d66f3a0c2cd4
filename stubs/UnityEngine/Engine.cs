// Stand-in for the Unity engine (the player loop): not Unity itself; keeps the scene, calls the scripts' lifecycle by name,
// runs coroutines, clones objects and loads the levels that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	// The host's entry points: what Unity's player does around the scripts.
	public static class Host
	{
		internal static readonly Dictionary<int, Action> s_Levels = new Dictionary<int, Action>();

		// The level now loaded, or -1.
		public static int Level { get; internal set; }

		// Set by Application.Quit().
		public static bool QuitRequested { get; internal set; }

		static Host()
		{
			Level = -1;
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}

		public static void RegisterLevel(int level, Action build) { s_Levels[level] = build; }

		// One frame of 0.02 s.
		public static void Step() { Engine.Step(0.02f); }

		// Steps until that many seconds of unscaled time have passed.
		public static void Run(float seconds)
		{
			for (float t = 0f; t < seconds - 0.0001f; t += 0.02f)
				Engine.Step(0.02f);
		}

		// An object kept out of the scene: no lifecycle, not found by Find; Instantiate makes scene copies of it.
		public static GameObject Prefab(string name) { return new GameObject(name, true); }

		// The touch that Input reports during the next frame.
		public static void Touch(TouchPhase phase, Vector2 position) { Input.s_Touches.Add(new Touch(phase, position)); }

		// Like GameObject.Find, but inactive objects are found too.
		public static GameObject Find(string path) { return Engine.Find(path, true); }

		// Empties the world and the engine's own state, then reads PlayerPrefs from that file.
		public static void Reset(string prefsPath)
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Engine.DestroyAll();
			Engine.Clear();
			Level = -1;
			QuitRequested = false;
			Time.timeScale = 1f;
			Time.s_Time = 0f;
			Input.s_Touches.Clear();
			RenderSettings.fog = false;
			PlayerPrefs.Open(prefsPath);
		}
	}

	internal static class Engine
	{
		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> s_Colliders = new List<Collider>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<Routine> s_Routines = new List<Routine>();
		static readonly Dictionary<Type, Methods> s_Methods = new Dictionary<Type, Methods>();
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly HashSet<long> s_Overlaps = new HashSet<long>();
		internal static int s_PendingLevel = -1;
		internal static AsyncOperation s_PendingOperation;
		static bool s_Building;
		static float s_FixedTime;

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public object wait;
			public float until;
		}

		class Methods
		{
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnTriggerEnter;
		}

		// ---------- registry ----------

		internal static void Register(GameObject go)
		{
			if (!go.m_IsPrefab)
				s_Roots.Add(go);
		}

		internal static void ComponentAdded(Component c, bool runLifecycle)
		{
			if (c is MonoBehaviour)
				s_Behaviours.Add((MonoBehaviour)c);
			if (c is Collider)
				s_Colliders.Add((Collider)c);
			GameObject go = c.m_GameObject;
			if (runLifecycle && !s_Building && !go.m_IsPrefab && go.activeInHierarchy && c is MonoBehaviour)
				Wake((MonoBehaviour)c);
		}

		internal static bool InScene(GameObject go) { return !go.m_IsPrefab && !go.m_Destroyed; }

		internal static void Reparent(Transform t, Transform newParent)
		{
			GameObject go = t.m_GameObject;
			if (t.m_Parent != null)
				t.m_Parent.m_Children.Remove(t);
			else
				s_Roots.Remove(go);
			t.m_Parent = newParent;
			if (newParent != null) {
				newParent.m_Children.Add(t);
				SetPrefab(go, newParent.m_GameObject.m_IsPrefab);
			} else if (!go.m_IsPrefab) {
				s_Roots.Add(go);
			}
		}

		static void SetPrefab(GameObject go, bool prefab)
		{
			go.m_IsPrefab = prefab;
			foreach (Transform c in go.m_Transform.m_Children)
				SetPrefab(c.m_GameObject, prefab);
		}

		// Scene objects, depth first in hierarchy order.
		internal static List<GameObject> SceneObjects(bool includeInactive)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in s_Roots.ToArray())
				Walk(root, includeInactive, list);
			return list;
		}

		static void Walk(GameObject go, bool includeInactive, List<GameObject> list)
		{
			if (go.m_Destroyed || (!includeInactive && !go.activeSelf))
				return;
			list.Add(go);
			foreach (Transform c in go.m_Transform.m_Children)
				Walk(c.m_GameObject, includeInactive, list);
		}

		internal static GameObject Find(string path, bool includeInactive)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			bool fromRoot = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject go in SceneObjects(includeInactive)) {
				if (go.name != parts[parts.Length - 1])
					continue;
				Transform t = go.m_Transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--) {
					t = t.m_Parent;
					match = t != null && t.m_GameObject.name == parts[i];
				}
				if (match && parts.Length > 1 && t.m_Parent != null)
					match = false;
				if (match && fromRoot && t.m_Parent != null)
					match = false;
				if (match)
					return go;
			}
			return null;
		}

		// ---------- lifecycle ----------

		static Methods MethodsOf(Type type)
		{
			Methods m;
			if (s_Methods.TryGetValue(type, out m))
				return m;
			m = new Methods();
			// Only these nine methods are looked up, so no other message Unity sends by itself
			// reaches a script here: OnTriggerStay, OnTriggerExit, OnCollisionEnter, OnGUI and
			// OnApplicationQuit are never called.
			m.Awake = Method(type, "Awake", 0);
			m.OnEnable = Method(type, "OnEnable", 0);
			m.Start = Method(type, "Start", 0);
			m.Update = Method(type, "Update", 0);
			m.LateUpdate = Method(type, "LateUpdate", 0);
			m.FixedUpdate = Method(type, "FixedUpdate", 0);
			m.OnDisable = Method(type, "OnDisable", 0);
			m.OnDestroy = Method(type, "OnDestroy", 0);
			m.OnTriggerEnter = Method(type, "OnTriggerEnter", 1);
			s_Methods[type] = m;
			return m;
		}

		// The most derived method of that name, private ones included.
		internal static MethodInfo Method(Type type, string name, int parameters)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == parameters)
						return mi;
			return null;
		}

		internal static void Call(MonoBehaviour mb, MethodInfo mi, params object[] args)
		{
			if (mi == null)
				return;
			try {
				object result = mi.Invoke(mb, args);
				if (result is IEnumerator)
					StartCoroutine(mb, (IEnumerator)result);
			} catch (TargetInvocationException e) {
				Report(e.InnerException ?? e);
			}
		}

		internal static void Report(Exception e)
		{
			Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message);
			// Only the exception's type, its message and the first non-blank line of its stack
			// trace are printed to the console. Unity logs the whole exception, with its full
			// stack trace, to its log.
			string trace = e.StackTrace ?? string.Empty;
			foreach (string line in trace.Split('\n'))
				if (line.Trim().Length > 0) {
					Console.WriteLine("  " + line.Trim());
					break;
				}
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
				return;
			Methods m = MethodsOf(mb.GetType());
			if (!mb.m_Awoken) {
				mb.m_Awoken = true;
				Call(mb, m.Awake);
			}
			if (mb.m_Enabled && !mb.m_OnEnableCalled && mb.m_GameObject.activeInHierarchy && !mb.m_Destroyed) {
				mb.m_OnEnableCalled = true;
				Call(mb, m.OnEnable);
			}
		}

		static void Sleep(MonoBehaviour mb, bool stopRoutines)
		{
			if (stopRoutines)
				StopCoroutines(mb);
			if (!mb.m_OnEnableCalled)
				return;
			mb.m_OnEnableCalled = false;
			Call(mb, MethodsOf(mb.GetType()).OnDisable);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || s_Building || !InScene(b.m_GameObject) || !b.m_GameObject.activeInHierarchy)
				return;
			if (b.m_Enabled)
				Wake(mb);
			else
				Sleep(mb, false);
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (s_Building || !InScene(go))
				return;
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectBehaviours(go, list);
			foreach (MonoBehaviour mb in list) {
				if (active)
					Wake(mb);
				else
					Sleep(mb, true);
			}
		}

		static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour)
					list.Add((MonoBehaviour)c);
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				if (t.m_GameObject.activeSelf)
					CollectBehaviours(t.m_GameObject, list);
		}

		static bool Live(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Enabled && InScene(mb.m_GameObject) && mb.m_GameObject.activeInHierarchy;
		}

		static void StartPending()
		{
			for (int pass = 0; pass < 8; pass++) {
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
					if (!mb.m_Started && mb.m_Awoken && Live(mb)) {
						mb.m_Started = true;
						any = true;
						Call(mb, MethodsOf(mb.GetType()).Start);
					}
				if (!any)
					return;
			}
		}

		static void CallAll(Func<Methods, MethodInfo> which)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && Live(mb))
					Call(mb, which(MethodsOf(mb.GetType())));
		}

		internal static void Step(float dt)
		{
			if (s_PendingLevel >= 0)
				LoadPending();
			s_FixedTime += dt * Time.timeScale;
			// One FixedUpdate pass runs for each 0.02 s of scaled time that has built up. The
			// 0.0199 threshold absorbs float rounding, so a 0.02 s frame gives exactly one pass.
			// Here the step is written into the code, whereas in Unity it is Time.fixedDeltaTime,
			// which is 0.02 s by default and can be changed. With a time scale of 0, no time
			// builds up and FixedUpdate stops.
			while (s_FixedTime >= 0.0199f) {
				s_FixedTime -= 0.02f;
				Time.s_DeltaTime = 0.02f;
				StartPending();
				CallAll(m => m.FixedUpdate);
				Triggers();
			}
			Time.s_DeltaTime = dt * Time.timeScale;
			Time.s_Time += Time.s_DeltaTime;
			StartPending();
			CallAll(m => m.Update);
			RunCoroutines();
			CallAll(m => m.LateUpdate);
			Input.s_Touches.Clear();
			FlushDestroyed();
			if (s_PendingLevel >= 0)
				LoadPending();
		}

		// ---------- levels ----------

		internal static void LoadPending()
		{
			int level = s_PendingLevel;
			AsyncOperation op = s_PendingOperation;
			s_PendingLevel = -1;
			s_PendingOperation = null;
			Action build;
			if (!Host.s_Levels.TryGetValue(level, out build)) {
				Console.WriteLine("Level " + level + " is not registered");
				return;
			}
			DestroyAll();
			s_Building = true;
			try {
				build();
			} catch (Exception e) {
				Report(e);
			} finally {
				s_Building = false;
			}
			Host.Level = level;
			Console.WriteLine("Level " + level + " loaded");
			foreach (GameObject root in s_Roots.ToArray())
				if (root.activeSelf)
					ActiveChanged(root, true);
			if (op != null)
				op.m_IsDone = true;
		}

		internal static void DestroyAll()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (MonoBehaviour mb in s_Behaviours)
				if (!all.Contains(mb.m_GameObject.m_Transform.root.m_GameObject))
					all.Add(mb.m_GameObject.m_Transform.root.m_GameObject);
			foreach (GameObject root in s_Roots)
				if (!all.Contains(root))
					all.Add(root);
			foreach (GameObject root in all)
				DestroyNow(root);
			s_DestroyQueue.Clear();
			Clear();
		}

		internal static void Clear()
		{
			s_Roots.Clear();
			s_Behaviours.Clear();
			s_Colliders.Clear();
			s_Routines.Clear();
			s_Overlaps.Clear();
			s_DestroyQueue.Clear();
			s_PendingLevel = -1;
			s_PendingOperation = null;
			s_FixedTime = 0f;
		}

		// ---------- destruction ----------

		internal static void QueueDestroy(Object obj)
		{
			if (obj.m_Destroyed || obj.m_DestroyQueued)
				return;
			obj.m_DestroyQueued = true;
			s_DestroyQueue.Add(obj);
		}

		static void FlushDestroyed()
		{
			while (s_DestroyQueue.Count > 0) {
				Object[] queue = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in queue)
					DestroyNow(o);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			if (obj is GameObject) {
				GameObject go = (GameObject)obj;
				foreach (Transform child in go.m_Transform.m_Children.ToArray())
					DestroyNow(child.m_GameObject);
				foreach (Component c in go.m_Components.ToArray())
					DestroyComponent(c);
				go.m_Destroyed = true;
				Transform t = go.m_Transform;
				if (t.m_Parent != null)
					t.m_Parent.m_Children.Remove(t);
				s_Roots.Remove(go);
			} else if (obj is Component) {
				if (obj is Transform)
					DestroyNow(((Transform)obj).m_GameObject);
				else
					DestroyComponent((Component)obj);
			} else {
				obj.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed)
				return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.m_GameObject.m_IsPrefab) {
				Sleep(mb, true);
				if (mb.m_Awoken)
					Call(mb, MethodsOf(mb.GetType()).OnDestroy);
			}
			c.m_Destroyed = true;
			if (!(c is Transform))
				c.m_GameObject.m_Components.Remove(c);
			if (mb != null)
				s_Behaviours.Remove(mb);
			if (c is Collider)
				s_Colliders.Remove((Collider)c);
			StopCoroutines(mb);
		}

		// ---------- coroutines ----------

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine();
			r.owner = owner;
			r.body = body;
			if (Advance(r))
				s_Routines.Add(r);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			if (owner != null)
				s_Routines.RemoveAll(r => r.owner == (object)owner);
		}

		// Runs the routine to its next yield; false when it has ended.
		static bool Advance(Routine r)
		{
			try {
				if (!r.body.MoveNext())
					return false;
			} catch (Exception e) {
				Report(e);
				return false;
			}
			r.wait = r.body.Current;
			if (r.wait is WaitForSeconds)
				r.until = Time.s_Time + ((WaitForSeconds)r.wait).m_Seconds;
			return true;
		}

		static bool Ready(Routine r)
		{
			if (r.wait == null)
				return true;
			if (r.wait is WaitForSeconds)
				return Time.s_Time >= r.until - 0.00001f;
			if (r.wait is WWW)
				return ((WWW)r.wait).isDone;
			if (r.wait is AsyncOperation)
				return ((AsyncOperation)r.wait).isDone;
			// Any other yielded value lets the routine go on at the next frame's coroutine pass.
			// WaitForEndOfFrame, WaitForFixedUpdate and a yielded Coroutine therefore get no wait
			// of their own. Unity waits for the end of the frame, for the next fixed step, or
			// until the nested coroutine has finished.
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Routine r in s_Routines.ToArray()) {
				if (!s_Routines.Contains(r))
					continue;
				if (r.owner.m_Destroyed || !InScene(r.owner.m_GameObject) || !r.owner.m_GameObject.activeInHierarchy) {
					s_Routines.Remove(r);
					continue;
				}
				if (!Ready(r))
					continue;
				if (!Advance(r))
					s_Routines.Remove(r);
			}
		}

		// ---------- messages ----------

		// Delivered to every MonoBehaviour of an active object, as in Unity.
		internal static void SendMessage(GameObject go, string methodName, object value, bool hasValue)
		{
			if (go.m_Destroyed || !go.activeInHierarchy)
				return;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
					continue;
				MethodInfo mi = hasValue ? Method(mb.GetType(), methodName, 1) : null;
				object[] args = null;
				if (mi != null) {
					args = new object[] { Convert(value, mi.GetParameters()[0].ParameterType) };
				} else {
					mi = Method(mb.GetType(), methodName, 0);
					if (mi == null && !hasValue) {
						mi = Method(mb.GetType(), methodName, 1);
						if (mi != null)
							args = new object[] { DefaultOf(mi.GetParameters()[0].ParameterType) };
					}
				}
				if (mi == null)
					continue;
				received = true;
				Call(mb, mi, args);
			}
			if (!received)
				Console.WriteLine("SendMessage " + methodName + " has no receiver!");
		}

		static object DefaultOf(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			try {
				return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			} catch (Exception) {
				return value;
			}
		}

		// ---------- physics: triggers ----------

		static void Triggers()
		{
			List<Collider> triggers = new List<Collider>();
			List<Collider> movers = new List<Collider>();
			foreach (Collider c in s_Colliders.ToArray()) {
				if (!Physics.Usable(c))
					continue;
				if (c.isTrigger)
					triggers.Add(c);
				else if (c is CharacterController || c.GetComponentInParent<Rigidbody>() != null)
					movers.Add(c);
			}
			HashSet<long> now = new HashSet<long>();
			// Each new overlap of a trigger's bounds with a mover's bounds sends OnTriggerEnter to
			// both objects, once. The pair's key stays in s_Overlaps while they overlap, so later
			// passes skip it. Unlike Unity, nothing is sent while the pair stays together or when
			// they part, because there is no OnTriggerStay or OnTriggerExit. Once they part, the
			// key drops out, and touching again sends OnTriggerEnter again.
			foreach (Collider t in triggers)
				foreach (Collider m in movers) {
					if (t.m_GameObject == m.m_GameObject || !t.bounds.Intersects(m.bounds))
						continue;
					long key = ((long)System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(t) << 32) | (uint)System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(m);
					now.Add(key);
					if (s_Overlaps.Contains(key))
						continue;
					Enter(t.m_GameObject, m);
					Enter(m.m_GameObject, t);
				}
			s_Overlaps.Clear();
			s_Overlaps.UnionWith(now);
		}

		static void Enter(GameObject go, Collider other)
		{
			if (go.m_Destroyed)
				return;
			foreach (Component c in go.m_Components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && Live(mb))
					Call(mb, MethodsOf(mb.GetType()).OnTriggerEnter, other);
			}
		}

		// ---------- cloning ----------

		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			// Only a GameObject can be cloned here: passing a component fails this cast with an
			// InvalidCastException. Unity's Instantiate also takes a component; it clones that
			// component's whole GameObject and returns the matching component of the copy.
			GameObject source = (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceComparer.Instance);
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			Transform t = copy.m_Transform;
			t.m_LocalPosition = position;
			t.m_LocalRotation = rotation;
			t.m_LocalScale = source.m_Transform.m_LocalScale;
			if (!s_Building && copy.activeSelf)
				ActiveChanged(copy, true);
			return copy;
		}

		static GameObject CopyTree(GameObject source, GameObject parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name, false);
			if (parent != null)
				Reparent(go.m_Transform, parent.m_Transform);
			go.layer = source.layer;
			go.tag = source.tag;
			if (!source.activeSelf)
				SetActiveSilently(go, false);
			map[source] = go;
			map[source.m_Transform] = go.m_Transform;
			Transform st = source.m_Transform, t = go.m_Transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			foreach (Component c in source.m_Components) {
				if (c is Transform || c.m_Destroyed)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = go;
				go.m_Components.Add(n);
				map[c] = n;
				ComponentAdded(n, false);
			}
			foreach (Transform child in st.m_Children)
				if (!child.m_Destroyed)
					CopyTree(child.m_GameObject, go, map);
			return go;
		}

		static void SetActiveSilently(GameObject go, bool value)
		{
			bool b = s_Building;
			s_Building = true;
			go.SetActive(value);
			s_Building = b;
		}

		// Public and [SerializeField] fields, as Unity serializes them.
		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] fields;
			if (s_Fields.TryGetValue(type, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						list.Add(f);
			fields = list.ToArray();
			s_Fields[type] = fields;
			return fields;
		}

		static readonly object Skip = new object();

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in FieldsOf(from.GetType())) {
				object v = MapValue(f.GetValue(from), map, 0);
				if (v != Skip)
					f.SetValue(to, v);
			}
		}

		static object MapValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || depth > 16)
				return v;
			if (v is Object) {
				object mapped;
				return map.TryGetValue(v, out mapped) ? mapped : v;
			}
			Type type = v.GetType();
			if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType)
				return v;
			if (v is Array) {
				Array a = (Array)v;
				Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(Keep(MapValue(a.GetValue(i), map, depth + 1)), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object o in (IList)v)
					copy.Add(Keep(MapValue(o, map, depth + 1)));
				return copy;
			}
			if ((type.Attributes & TypeAttributes.Serializable) != 0 && !(v is Delegate)) {
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				// Inside a [Serializable] class, every instance field is copied, private ones
				// included, unless it is marked NonSerialized. Unity copies only the public fields
				// and those marked [SerializeField], so private fields of such a class may be
				// carried over here when Unity would leave them at their defaults.
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if ((f.Attributes & FieldAttributes.NotSerialized) == 0)
						f.SetValue(copy, Keep(MapValue(f.GetValue(v), map, depth + 1)));
				return copy;
			}
			// Not serialized: the new instance keeps what its constructor gave it.
			return Skip;
		}

		static object Keep(object v) { return v == Skip ? null : v; }

		class ReferenceComparer : IEqualityComparer<object>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
