// The host's command interpreter (wait, key, drag, call, set, print), shared by the program and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Interprets one text command per line and reaches scene objects by reflection. Paths take the
/// form TYPE.member.member…, where TYPE is a simple type name and each later segment is a field, a
/// property or a list index.
/// </summary>
public static class Commands {
	/// <summary>
	/// Non-public and static members are included, so the private serialized fields of components
	/// can be read and written like public ones.
	/// </summary>
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	/// <summary>
	/// Maps simple type names to types. It stays null until the first FindType call fills it, and
	/// it is never rebuilt after that.
	/// </summary>
	static Dictionary<string, Type> types;

	/// <summary>
	/// A failing scene load is logged instead of thrown, so the input loop keeps running.
	/// </summary>
	public static void Load(string scene) {
		try { Engine.LoadScene(scene); }
		catch (Exception e) { Error("load " + scene + ": " + Inner(e)); }
	}

	public static void Execute(string line) {
		// A null separator splits on any whitespace and drops empty entries, so "set A.b 1  2"
		// gives four words. The set case joins everything after the path back together with single
		// spaces.
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines whose first word starts with # are ignored.
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		// Any exception is caught and logged together with the line, including the index error
		// from a missing argument, so one bad command never ends the run.
		try {
			switch (w[0]) {
			case "wait": Engine.Run(F(w[1])); break;
			// Key names are matched case-insensitively. One 1/60 s frame follows so that the press
			// is processed.
			case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Engine.Frame(1 / 60f); break;
			// Takes four numbers: start x, start y, end x, end y.
			case "drag": Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
			case "call": Call(w[1], w.Skip(2).ToArray()); break;
			case "set": Set(w[1], string.Join(" ", w.Skip(2))); break;
			case "print": Engine.Log(w[1] + " = " + Show(Get(w[1]))); break;
			case "quit": Engine.Quit(); break;
			default: Error("unknown command: " + line.Trim()); break;
			}
		} catch (Exception e) { Error(line.Trim() + ": " + Inner(e)); }
	}

	static void Error(string s) { Engine.Log("[error] " + s); }
	/// <summary>
	/// Reflection wraps exceptions thrown by invoked members. Unwrapping them makes the log name
	/// the exception that the called code actually threw.
	/// </summary>
	static string Inner(Exception e) {
		while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
		return e.GetType().Name + ": " + e.Message;
	}
	/// <summary>
	/// Uses the invariant culture, so "0.5" parses the same in every locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, Inv); }

	// press for a frame, move over half a second, release for a frame
	public static void Drag(Vector2 a, Vector2 b) {
		// The button is held on every frame except the last one. Lerp runs over i/30 for i =
		// 1..30, so the 30th move lands exactly on b. For example, from (0,0) to (300,0) the
		// pointer moves in 10-unit steps. In all, the drag takes 32 frames.
		Engine.SetMouse(a, true); Engine.Frame(1 / 60f);
		for (int i = 1; i <= 30; i++) { Engine.SetMouse(Vector2.Lerp(a, b, i / 30f), true); Engine.Frame(1 / 60f); }
		Engine.SetMouse(b, false); Engine.Frame(1 / 60f);
	}

	// Type lookup by simple name over the host's assembly and everything it references
	public static Type FindType(string name) {
		// The cache is filled once, breadth-first, starting from this assembly and following its
		// references.
		if (types == null) {
			types = new Dictionary<string, Type>();
			var seen = new HashSet<string>();
			var queue = new Queue<Assembly>();
			queue.Enqueue(typeof(Commands).Assembly);
			while (queue.Count > 0) {
				Assembly a = queue.Dequeue();
				// Assemblies are keyed by full name, so each one is scanned only once even when
				// several others reference it.
				if (!seen.Add(a.FullName)) continue;
				Type[] ts;
				// When some types fail to load, the ones that did load are still used.
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
				// The first type seen with a given simple name wins. Because the walk is
				// breadth-first, types in the host assembly shadow same-named types found later.
				// Open generic definitions are skipped.
				foreach (Type t in ts) if (!t.IsGenericTypeDefinition && !types.ContainsKey(t.Name)) types[t.Name] = t;
				foreach (AssemblyName r in a.GetReferencedAssemblies()) {
					// System, Microsoft, netstandard and xunit assemblies are neither scanned nor
					// followed.
					if (r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || r.Name == "netstandard" || r.Name.StartsWith("xunit")) continue;
					// Referenced assemblies that cannot be loaded are skipped silently.
					try { queue.Enqueue(Assembly.Load(r)); } catch { }
				}
			}
		}
		Type res;
		if (!types.TryGetValue(name, out res)) throw new Exception("no type " + name);
		return res;
	}

	// the first live (active) component of a type, or null
	public static object Live(Type t) {
		// Types that are not components return null, so printing a plain class name shows "null".
		if (!typeof(Component).IsAssignableFrom(t)) return null;
		Object o = Object.FindObjectOfType(t);
		// Unity's overloaded == is used here, so a destroyed object comes back as a real null.
		return o == null ? null : o;
	}

	internal static MemberInfo Member(Type t, string name) {
		// DeclaredOnly is applied at each level while walking up the base types, which also
		// reaches private members declared in base classes. At each level a field beats a property
		// of the same name, and the most derived declaration wins.
		for (; t != null; t = t.BaseType) {
			MemberInfo m = (MemberInfo)t.GetField(name, All | BindingFlags.DeclaredOnly) ?? t.GetProperty(name, All | BindingFlags.DeclaredOnly);
			if (m != null) return m;
		}
		return null;
	}
	static bool IsStatic(MemberInfo m) {
		// For a property, staticness is read from its first accessor, whether that is the getter
		// or the setter.
		return m is FieldInfo f ? f.IsStatic : ((PropertyInfo)m).GetAccessors(true)[0].IsStatic;
	}
	static Type MType(MemberInfo m) { return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType; }
	internal static object GetM(MemberInfo m, object o) { return m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o); }
	internal static void SetM(MemberInfo m, object o, object v) {
		if (m is FieldInfo f) f.SetValue(o, v); else ((PropertyInfo)m).SetValue(o, v);
	}

	// resolves "TYPE.first" to (owner object or null for static, member)
	static object Root(string[] p, out Type type, out MemberInfo m) {
		type = FindType(p[0]);
		m = Member(type, p[1]);
		if (m == null) throw new Exception("no member " + p[1] + " in " + p[0]);
		if (IsStatic(m)) return null;
		object o = Live(type);
		if (o == null) throw new Exception("no live " + p[0]);
		return o;
	}

	static object Step(object cur, string seg) {
		// Destroyed Unity objects count as null here, so the error names the segment that could
		// not be reached.
		if (cur == null || (cur is Object uo && uo == null)) throw new Exception("null before ." + seg);
		int idx;
		// A numeric segment indexes any IList (arrays or List<T>); any other segment is looked up
		// as a member name.
		if (cur is IList list && int.TryParse(seg, out idx)) return list[idx];
		MemberInfo m = Member(cur.GetType(), seg);
		if (m == null) throw new Exception("no member " + seg + " in " + cur.GetType().Name);
		return GetM(m, IsStatic(m) ? null : cur);
	}

	public static object Get(string path) {
		string[] p = path.Split('.');
		// A bare type name returns the live component itself.
		if (p.Length == 1) return Live(FindType(p[0]));
		Type t; MemberInfo m;
		// For "GPController.rows.0.nick", Root finds the live GPController and its member rows and
		// reads the array. Step then takes element 0 and reads nick from it.
		object owner = Root(p, out t, out m), cur = GetM(m, owner);
		for (int i = 2; i < p.Length; i++) cur = Step(cur, p[i]);
		return cur;
	}

	public static void Set(string path, string value) {
		string[] p = path.Split('.');
		// At least one member is required, because a type itself cannot be assigned.
		if (p.Length < 2) throw new Exception("set needs TYPE.PATH");
		Type t; MemberInfo m;
		object owner = Root(p, out t, out m);
		SetAlong(owner, m, p, 2, value);
	}

	// sets p[i..] inside the value of member m of owner; value types are written back
	static void SetAlong(object owner, MemberInfo m, string[] p, int i, string value) {
		// Index i is the next unread segment. Once all segments are consumed, the text is
		// converted to the member's declared type and assigned.
		if (i == p.Length) { SetM(m, owner, Convert(value, MType(m))); return; }
		object child = GetM(m, owner);
		if (child == null || (child is Object uo && uo == null)) throw new Exception("null at ." + p[i - 1]);
		int idx;
		if (child is IList list && int.TryParse(p[i], out idx)) {
			// The element type is the array's element type, or the first generic argument of a
			// generic list. Otherwise it is object, and Convert then falls through to ChangeType.
			Type et = child.GetType().IsArray ? child.GetType().GetElementType() : (child.GetType().IsGenericType ? child.GetType().GetGenericArguments()[0] : typeof(object));
			if (i == p.Length - 1) list[idx] = Convert(value, et);
			else {
				// For a struct element, this is a boxed copy. SetInside changes the box, and the
				// next step stores it back into the list.
				object el = list[idx];
				SetInside(el, p, i + 1, value);
				if (el != null && el.GetType().IsValueType) list[idx] = el;
			}
			return;
		}
		MemberInfo cm = Member(child.GetType(), p[i]);
		if (cm == null) throw new Exception("no member " + p[i] + " in " + child.GetType().Name);
		SetAlong(IsStatic(cm) ? null : child, cm, p, i + 1, value);
		// Struct values are copies, so after the inner assignment the changed child is written
		// back into its owner, and this repeats at each level. For example, with "set T.pos.x 3"
		// on a Vector3 field, x is set on the boxed copy and the box is then assigned to pos.
		if (child.GetType().IsValueType) SetM(m, owner, child);
	}

	/// <summary>
	/// Resolves the next segment as a member of a list element and continues the recursion on it.
	/// </summary>
	static void SetInside(object boxed, string[] p, int i, string value) {
		MemberInfo cm = Member(boxed.GetType(), p[i]);
		if (cm == null) throw new Exception("no member " + p[i] + " in " + boxed.GetType().Name);
		SetAlong(IsStatic(cm) ? null : boxed, cm, p, i + 1, value);
	}

	public static object Call(string target, string[] args) {
		int dot = target.LastIndexOf('.');
		if (dot < 0) throw new Exception("call needs TYPE.METHOD");
		string prefix = target.Substring(0, dot), name = target.Substring(dot + 1);
		// TYPE.METHOD, or TYPE.PATH.METHOD on the object at that path
		object on = prefix.Contains('.') ? Get(prefix) : null;
		if (prefix.Contains('.') && (on == null || (on is Object uo && uo == null))) throw new Exception(prefix + " is null");
		Type t = on != null ? on.GetType() : FindType(prefix);
		MethodInfo mi = null;
		// The search starts at the most derived type and moves up. It takes the first method with
		// the right name that accepts this many arguments, with every remaining parameter
		// optional. Overloads are not told apart by parameter types.
		for (Type b = t; b != null && mi == null; b = b.BaseType)
			mi = b.GetMethods(All | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition
				&& x.GetParameters().Length >= args.Length && x.GetParameters().Skip(args.Length).All(q => q.IsOptional));
		if (mi == null) throw new Exception("no method " + name + " with " + args.Length + " argument(s) in " + t.Name);
		object self = null;
		if (!mi.IsStatic) {
			self = on ?? Live(t);
			if (self == null) throw new Exception("no live " + t.Name);
		}
		ParameterInfo[] ps = mi.GetParameters();
		object[] a = new object[ps.Length];
		// Parameters beyond the given arguments receive their declared default values.
		for (int i = 0; i < ps.Length; i++) a[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
		object r = mi.Invoke(self, a);
		// Results other than void are logged, except enumerators, which are only returned.
		if (mi.ReturnType != typeof(void) && !(r is IEnumerator)) Engine.Log(target + " -> " + Show(r));
		return r;
	}

	public static object Convert(string s, Type t) {
		// Strings are checked first, so "null" stays literal text for string targets but becomes
		// null for other reference types.
		if (t == typeof(string)) return s;
		if (s == "null" && !t.IsValueType) return null;
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(bool)) return bool.Parse(s);
		if (t == typeof(int)) return int.Parse(s, Inv);
		if (t == typeof(long)) return long.Parse(s, Inv);
		if (t == typeof(float)) return float.Parse(s, Inv);
		if (t == typeof(double)) return double.Parse(s, Inv);
		if (t.IsValueType) {
			// vectors and colours: "x,y[,z[,w]]" or "(x, y, z)"
			string[] parts = s.Trim('(', ')').Split(',');
			ConstructorInfo c = t.GetConstructors().FirstOrDefault(x => x.GetParameters().Length == parts.Length && x.GetParameters().All(q => q.ParameterType == typeof(float)));
			if (c != null) return c.Invoke(parts.Select(x => (object)float.Parse(x.Trim(), Inv)).ToArray());
		}
		if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) {
			// GameObject.Find only sees active objects. For component types, the result of
			// GetComponent is returned, which can be null.
			GameObject go = GameObject.Find(s);
			if (go == null) throw new Exception("no active object " + s);
			return t == typeof(GameObject) ? go : go.GetComponent(t);
		}
		return System.Convert.ChangeType(s, t, Inv);
	}

	public static string Show(object v) {
		// Destroyed Unity objects print as "null".
		if (v == null || (v is Object uo && uo == null)) return "null";
		if (v is string s) return s;
		if (v is bool b) return b ? "true" : "false";
		if (v is GameObject go) return go.name;
		if (v is Component c) return c.gameObject.name + " (" + c.GetType().Name + ")";
		if (v is Object uo2) return uo2.name;
		if (v is IList list) {
			var items = new List<string>();
			foreach (object o in list) items.Add(Show(o));
			// For example, a three-element list prints as "[3] a, b, c", with each item shown
			// recursively.
			return "[" + list.Count + "] " + string.Join(", ", items);
		}
		// Numbers and vectors are formatted with the invariant culture.
		if (v is IFormattable f) return f.ToString(null, Inv);
		Type t = v.GetType();
		// Types that keep object's ToString print their public instance fields recursively, as
		// {name=value, …}.
		if (t.GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(object))   // plain data: its public fields
			return "{" + string.Join(", ", t.GetFields().Where(x => !x.IsStatic).Select(x => x.Name + "=" + Show(x.GetValue(v)))) + "}";
		return v.ToString();
	}
}
