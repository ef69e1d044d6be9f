// Stand-in for Unity 4's player loop (no Unity counterpart as a class): scenes, prefab views, the frame,
// the component life cycle, Destroy and Instantiate. Used by the console player, the game's start and NGUI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Func<GameObject>> s_views = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> s_templates = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Component> s_components = new List<Component>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static string s_pendingLevel;

		internal static bool PrefabMode, Loading;
		internal static int FrameCount;
		public static bool QuitRequested;
		public static string ResourcesPath = AppContext.BaseDirectory + "Resources";

		public static IEnumerable<GameObject> Objects { get { return s_objects.FindAll(g => !g.m_destroyed); } }

		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

		public static void RegisterView(string path, Func<GameObject> build)
		{
			s_views[path] = build;
			s_templates.Remove(path);
		}

		internal static GameObject View(string path)
		{
			Func<GameObject> build;
			if (!s_views.TryGetValue(path, out build)) return null;
			GameObject t;
			if (!s_templates.TryGetValue(path, out t))
			{
				bool old = PrefabMode;
				PrefabMode = true;
				try { t = build(); }
				finally { PrefabMode = old; }
				s_templates[path] = t;
			}
			return t;
		}

		public static void LoadScene(string name)
		{
			Action build;
			if (!s_scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded");
				return;
			}
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroy) DestroyNow(go);
			// Unity's AddComponent calls Awake at once, but while Loading is set, Added holds back
			// Awake and OnEnable so that the scene builder can fill every field first; the loop
			// after the build then wakes the active objects.
			Loading = true;
			try { build(); }
			catch (Exception e) { LogException(e); }
			finally { Loading = false; }
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.activeInHierarchy) Wake(go);
		}

		internal static void QueueLevel(string name) { s_pendingLevel = name; }

		public static void Frame()
		{
			FrameCount++;
			Time.BeginFrame();
			Input.BeginFrame();
			Component[] comps = s_components.ToArray();
			foreach (Component c in comps)
				if (!c.m_started && Live(c)) { c.m_started = true; Call(c, "Start", null); }
			Run(comps, "Update");
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				if (co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) co.m_done = true;
				else if (co.Ready) Step(co);
			}
			Run(comps, "LateUpdate");
			// OnGUI runs once per frame here, whereas Unity calls it several times a frame, once
			// for each GUI event such as layout and repaint.
			Run(comps, "OnGUI");

			float now = Time.time;
			List<Object> due = new List<Object>();
			s_destroys.RemoveAll(d => d.Value <= now && Add(due, d.Key));
			foreach (Object o in due) DestroyNow(o);
			if (s_pendingLevel != null)
			{
				string level = s_pendingLevel;
				s_pendingLevel = null;
				LoadScene(level);
			}
			s_objects.RemoveAll(g => g.m_destroyed);
			s_components.RemoveAll(c => c.m_destroyed);
			s_coroutines.RemoveAll(c => c.m_done);
			Input.EndFrame();
		}

		static bool Add(List<Object> list, Object o) { list.Add(o); return true; }

		static void Run(Component[] comps, string method)
		{
			foreach (Component c in comps)
				if (c.m_started && Live(c)) Call(c, method, null);
		}

		static bool Live(Component c)
		{
			return !c.m_destroyed && c.m_awoken && IsEnabled(c) && c.m_gameObject.activeInHierarchy;
		}

		static bool IsEnabled(Component c) { return !(c is Behaviour) || ((Behaviour)c).enabled; }

		public static void Send(GameObject go, string method, object arg)
		{
			if (go == null) return;
			foreach (Component c in go.m_components.ToArray())
				if (!c.m_destroyed && IsEnabled(c)) Call(c, method, arg);
		}

		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (s_methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) { m = mi; break; }
			s_methods[key] = m;
			return m;
		}

		static void Call(Component c, string method, object arg)
		{
			MethodInfo m = Find(c.GetType(), method);
			if (m == null) return;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { arg } : null);
				// Any called method that returns an enumerator starts a coroutine, Update and
				// LateUpdate included, whereas Unity runs only certain message methods such as
				// Start as coroutines and rejects a coroutine Update with an error.
				if (r is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (ArgumentException e) { LogException(e); }
		}

		internal static void LogException(Exception e)
		{
			string trace = e.StackTrace ?? "";
			int nl = trace.IndexOf('\n');
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + (nl < 0 ? trace : trace.Substring(0, nl)).Trim());
		}

		// ---- objects and life cycle ----

		internal static void Register(GameObject go) { if (!go.m_template) s_objects.Add(go); }
		internal static void Register(Component c) { if (!c.m_gameObject.m_template) s_components.Add(c); }

		internal static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.m_children) Collect(t.gameObject, list);
		}

		static bool CanWake(GameObject go) { return !go.m_template && !go.m_destroyed && !Loading && go.activeInHierarchy; }

		internal static void Added(Component c)
		{
			if (CanWake(c.m_gameObject)) WakeOne(c);
		}

		static void Wake(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (!go.activeInHierarchy || go.m_destroyed) return;
				WakeOne(c);
			}
		}

		static void WakeOne(Component c)
		{
			if (c.m_destroyed) return;
			if (!c.m_awoken) { c.m_awoken = true; Call(c, "Awake", null); }
			if (!c.m_enabledCalled && IsEnabled(c) && !c.m_destroyed && c.m_gameObject.activeInHierarchy)
			{
				c.m_enabledCalled = true;
				Call(c, "OnEnable", null);
			}
		}

		static void Sleep(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_enabledCalled) { c.m_enabledCalled = false; Call(c, "OnDisable", null); }
				StopCoroutines(c, null);
			}
		}

		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree);
			bool[] before = tree.ConvertAll(g => g.activeInHierarchy).ToArray();
			change();
			if (go.m_template) return;
			for (int i = 0; i < tree.Count; i++)
			{
				GameObject g = tree[i];
				bool now = g.activeInHierarchy;
				if (now == before[i] || g.m_destroyed) continue;
				if (now) { if (CanWake(g)) Wake(g); }
				else Sleep(g);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			GameObject go = b.m_gameObject;
			if (b.m_destroyed || !b.m_awoken || go.m_template || !go.activeInHierarchy) return;
			if (b.enabled && !b.m_enabledCalled) { b.m_enabledCalled = true; Call(b, "OnEnable", null); }
			else if (!b.enabled && b.m_enabledCalled) { b.m_enabledCalled = false; Call(b, "OnDisable", null); }
		}

		internal static void DestroyLater(Object o, float delay)
		{
			if (!ReferenceEquals(o, null)) s_destroys.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.m_destroyed) return;
			GameObject go = o as GameObject;
			Component comp = o as Component;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray()) Kill(c);
				foreach (GameObject g in tree) g.m_destroyed = true;
				Transform p = go.transform.m_parent;
				if (!ReferenceEquals(p, null)) p.m_children.Remove(go.transform);
			}
			else if (comp != null)
			{
				// Destroying a Transform is silently ignored here, whereas Unity refuses it with
				// an error.
				if (comp is Transform) return;
				Kill(comp);
				comp.m_gameObject.m_components.Remove(comp);
			}
			else o.m_destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c.m_destroyed) return;
			if (c.m_enabledCalled) { c.m_enabledCalled = false; Call(c, "OnDisable", null); }
			StopCoroutines(c, null);
			if (c.m_awoken) Call(c, "OnDestroy", null);
			c.m_destroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (owner.m_gameObject.m_template || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(Component owner, string name)
		{
			foreach (Coroutine co in s_coroutines)
				if (ReferenceEquals(co.m_owner, owner) && (name == null || co.m_name == name)) co.m_done = true;
		}

		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					LogException(e);
					co.m_done = true;
					return;
				}
				if (!moved)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) co.m_done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.m_stack.Push((IEnumerator)y); continue; }
				co.Wait(y);
				return;
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original)
		{
			// Every instance field is copied, private and unserialized ones too, whereas Unity's
			// Instantiate copies only serialized fields. Lists and arrays become new containers
			// with references into the copied tree remapped. Other class objects keep the new
			// component's own value when it has one, and otherwise share the original's.
			GameObject src = original as GameObject;
			if (ReferenceEquals(src, null)) src = ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> from = new List<GameObject>();
			Collect(src, from);
			List<GameObject> to = new List<GameObject>();
			List<Component> comps = new List<Component>();
			foreach (GameObject s in from)
			{
				GameObject d = new GameObject(s.name);
				d.m_active = s.m_active;
				Transform st = s.transform, dt = d.transform;
				map[s] = d;
				map[st] = dt;
				dt.localPosition = st.localPosition;
				dt.localScale = st.localScale;
				dt.localRotation = st.localRotation;
				if (s != src) dt.SetParentRaw((Transform)map[st.m_parent]);
				foreach (Component sc in s.m_components)
				{
					if (sc is Transform || sc.m_destroyed) continue;
					map[sc] = d.Attach(sc.GetType());
					comps.Add(sc);
				}
				to.Add(d);
			}
			foreach (Component sc in comps) CopyFields(sc, map[sc], map);
			to[0].name = src.name + "(Clone)";
			foreach (GameObject d in to)
				if (CanWake(d)) Wake(d);
			return (Object)map[original];
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(dst, Remap(f.GetValue(src), f.GetValue(dst), map));
		}

		static object Remap(object v, object fresh, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object m;
			if (v is Object) return map.TryGetValue(v, out m) ? m : v;
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), null, map), i);
				return a;
			}
			if (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in (IList)v) list.Add(Remap(x, null, map));
				return list;
			}
			return fresh ?? v;
		}
	}
}
