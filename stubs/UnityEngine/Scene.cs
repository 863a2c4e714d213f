// A plain stand-in for the Unity 4 engine's scene (not Unity): objects, components, transforms
// and the frame loop, which the host steps with Engine.frame; no rendering, physics or rotation.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;
		internal bool destroyed;

		// A copy of a prefab and its children: public fields copied, private state fresh.
		public static Object Instantiate(Object original){
			// Unlike Unity, which also clones a component passed in, this stub accepts only a
			// GameObject. Public fields are copied by reference, so a list, or a reference into
			// the original's hierarchy, is shared with the original rather than duplicated or
			// remapped as Unity does. Awake also runs on inactive objects.
			GameObject copy = Engine.copy((GameObject)original, null);
			copy.name = original.name + "(Clone)";
			foreach(GameObject g in copy.tree())
				foreach(Component c in g.components.ToArray())
					Engine.call(c, "Awake");
			return copy;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj){
			Engine.destroyed.Add(obj);
		}

		public static T[] FindObjectsOfType<T>() where T : Component {
			// This returns at most one component per active object, whereas Unity returns every
			// matching component.
			return Engine.find<T>(Engine.scene, false);
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		public Transform transform;

		public GameObject(string name){
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.scene.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value){
			active = value;
		}

		public T GetComponent<T>() where T : Component {
			foreach(Component c in components)
				if(c is T)
					return (T)c;
			return null;
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			// Awake runs at once even on an inactive object, whereas Unity waits until the object
			// becomes active.
			Engine.call(c, "Awake");
			return c;
		}

		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		// This object, then its children in order, depth first.
		internal List<GameObject> tree(){
			List<GameObject> all = new List<GameObject>{ this };
			foreach(Transform child in transform.children)
				all.AddRange(child.gameObject.tree());
			return all;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
			// This returns at most one component per object; Unity returns every matching one.
			return Engine.find<T>(gameObject.tree(), includeInactive);
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent {
			get { return parentTransform; }
			// This keeps localPosition, so the world position moves with the new parent; Unity's
			// parent setter keeps the world position instead.
			set {
				if(parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if(value != null)
					value.children.Add(this);
			}
		}

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set {
				if(parentTransform == null){
					localPosition = value;
					return;
				}
				Vector3 offset = value - parentTransform.position, scale = parentTransform.lossyScale;
				localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
			}
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		// Runs to its first yield now, then resumes on game time.
		public void StartCoroutine(IEnumerator routine){
			// Unlike Unity, this returns nothing. A routine started in Update that yields null
			// resumes again in the same frame, because the frame's routine pass comes after
			// Update, whereas Unity resumes it on the next frame.
			Engine.resume(new Engine.Routine{ owner = this, body = routine });
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds){
			this.seconds = seconds;
		}
	}

	public class Collider2D : Component {
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 center;
		public Vector2 size = new Vector2(1, 1);
	}

	// The host's side of the stand-in: it steps frames and keeps prefab assets out of the scene.
	public static class Engine {
		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public float until;
		}

		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<Object> destroyed = new List<Object>();
		static List<Routine> routines = new List<Routine>();
		static GameObject pressed;
		static bool held;

		public static void keepOut(GameObject asset){
			foreach(GameObject g in asset.tree())
				scene.Remove(g);
		}

		public static void wait(float seconds){
			for(float t = 0; t < seconds; t += Time.deltaTime)
				frame();
		}

		public static void frame(){
			Time.time += Time.deltaTime;
			run(null);
			mouse();
			run("Update");
			foreach(Routine r in routines.ToArray()){
				if(r.owner.destroyed)
					routines.Remove(r);
				else if(Time.time >= r.until)
					resume(r);
			}
			foreach(Object o in destroyed.ToArray())
				remove(o);
			destroyed.Clear();
			Input.inputString = string.Empty;
			Input.keysDown.Clear();
			if(Application.level != null){
				load();
				run(null);
			}
		}

		// Start once before an active behaviour's first Update, then the given message; objects
		// made meanwhile are reached in the same frame.
		static void run(string message){
			for(int i = 0; i < scene.Count; i++)
				for(int k = 0; k < scene[i].components.Count; k++){
					MonoBehaviour b = scene[i].components[k] as MonoBehaviour;
					if(b == null || b.destroyed || !scene[i].activeInHierarchy)
						continue;
					if(!b.started){
						b.started = true;
						call(b, "Start");
					}
					if(message != null)
						call(b, message);
				}
		}

		static void mouse(){
			if(Input.mouseHeld && !held){
				pressed = hit(Input.mousePosition);
				send(pressed, "OnMouseDown");
			}
			else if(Input.mouseHeld)
				send(pressed, "OnMouseDrag");
			else if(held){
				send(pressed, "OnMouseUp");
				if(pressed != null && hit(Input.mousePosition) == pressed)
					send(pressed, "OnMouseUpAsButton");
				pressed = null;
			}
			held = Input.mouseHeld;
		}

		// The nearest active collider under the point: smallest z, then the one made last.
		static GameObject hit(Vector3 point){
			GameObject found = null;
			foreach(GameObject g in scene){
				BoxCollider2D box = g.GetComponent<BoxCollider2D>();
				if(box == null || !g.activeInHierarchy)
					continue;
				Vector3 p = g.transform.position, s = g.transform.lossyScale;
				if(System.Math.Abs(point.x - p.x - s.x * box.center.x) <= System.Math.Abs(s.x * box.size.x) / 2
					&& System.Math.Abs(point.y - p.y - s.y * box.center.y) <= System.Math.Abs(s.y * box.size.y) / 2
					&& (found == null || p.z <= found.transform.position.z))
					found = g;
			}
			return found;
		}

		static void send(GameObject g, string message){
			if(g != null && !g.destroyed)
				foreach(Component c in g.components.ToArray())
					call(c, message);
		}

		// Unity's messages reach private methods too.
		internal static void call(Component c, string message){
			if(!(c is MonoBehaviour))
				return;
			MethodInfo m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if(m != null)
				m.Invoke(c, null);
		}

		internal static T[] find<T>(List<GameObject> objects, bool includeInactive) where T : Component {
			List<T> found = new List<T>();
			foreach(GameObject g in objects)
				if((includeInactive || g.activeInHierarchy) && g.GetComponent<T>() != null)
					found.Add(g.GetComponent<T>());
			return found.ToArray();
		}

		internal static void resume(Routine r){
			if(r.body.MoveNext()){
				WaitForSeconds wait = r.body.Current as WaitForSeconds;
				r.until = Time.time + (wait == null ? 0 : wait.seconds);
				if(!routines.Contains(r))
					routines.Add(r);
			}
			else
				routines.Remove(r);
		}

		internal static GameObject copy(GameObject original, Transform parent){
			GameObject g = new GameObject(original.name);
			g.active = original.active;
			g.transform.parent = parent;
			g.transform.localPosition = original.transform.localPosition;
			g.transform.localScale = original.transform.localScale;
			foreach(Component c in original.components){
				if(c is Transform)
					continue;
				Component n = (Component)System.Activator.CreateInstance(c.GetType());
				n.gameObject = g;
				g.components.Add(n);
				foreach(FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					f.SetValue(n, f.GetValue(c));
			}
			foreach(Transform child in original.transform.children)
				copy(child.gameObject, g.transform);
			return g;
		}

		static void remove(Object o){
			GameObject g = o as GameObject;
			Component c = o as Component;
			if(g != null){
				if(g.transform.parent != null)
					g.transform.parent.children.Remove(g.transform);
				foreach(GameObject d in g.tree()){
					d.destroyed = true;
					scene.Remove(d);
					foreach(Component k in d.components)
						k.destroyed = true;
				}
			}
			else if(c != null){
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		// LoadLevel, at the end of the frame: every scene object gives way to a fresh scene from
		// the host's loader.
		static void load(){
			string level = Application.level;
			Application.level = null;
			foreach(GameObject g in scene.ToArray())
				remove(g);
			routines.Clear();
			pressed = null;
			Application.levels[level]();
		}
	}
}
