// Стоит вместо движка Unity: объекты сцены, компоненты и корутины.
// Движок не пересобран, это простая замена, с которой код игры работает.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	public class Object {
		public string name;

		// Копия объекта с детьми и компонентами
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			// Only GameObjects can be copied here; Unity also instantiates components and other
			// objects.
			GameObject copy = ((GameObject) original).copy (null);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		// Убираем объект из сцены
		public static void Destroy (Object obj)
		{
			GameObject gameObject = (GameObject) obj;
			gameObject.transform.SetParent (null);
			// Removed at once here, while Unity waits until the end of the frame.
			gameObject.remove ();
		}
	}

	public class GameObject : Object {
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		private bool active = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			SceneManager.objects.Add (this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool value)
		{
			// Unlike Unity, no OnEnable or OnDisable is called.
			active = value;
		}

		public T GetComponent<T> ()
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		// В порядке добавления
		public T[] GetComponents<T> ()
		{
			return components.OfType<T> ().ToArray ();
		}

		public T AddComponent<T> () where T : Component, new()
		{
			// Unlike Unity's AddComponent, Awake and OnEnable are not called here.
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		// Активный объект с таким именем
		public static GameObject Find (string name)
		{
			// Only exact names match here; Unity also accepts a path with slashes.
			return SceneManager.objects.FirstOrDefault (o => o.name == name && o.activeInHierarchy);
		}

		internal GameObject copy (Transform parent)
		{
			GameObject copy = new GameObject (name);
			copy.active = active;
			copy.transform.position = transform.position;
			copy.transform.rotation = transform.rotation;
			copy.transform.SetParent (parent);
			foreach (Component component in components.Where (c => c != transform)) {
				Component clone = component.clone ();
				clone.gameObject = copy;
				copy.components.Add (clone);
			}
			foreach (Transform child in transform) {
				child.gameObject.copy (copy.transform);
			}
			return copy;
		}

		internal void remove ()
		{
			SceneManager.objects.Remove (this);
			foreach (Transform child in transform) {
				child.gameObject.remove ();
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T> ();
		}

		internal Component clone ()
		{
			return (Component) MemberwiseClone ();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		// Идет сразу до первого yield
		public void StartCoroutine (IEnumerator routine)
		{
			SceneManager.run (routine);
		}

		public void StopCoroutine (IEnumerator routine)
		{
			SceneManager.routines.RemoveAll (r => r.routine == routine);
		}

		internal void call (string method)
		{
			MethodInfo info = GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (info != null) {
				((Action) info.CreateDelegate (typeof (Action), this)) ();
			}
		}
	}

	// Мировые позиция и поворот, родитель и дети
	public class Transform : Component, IEnumerable {
		/// <summary>
		/// World position that does not follow the parent: moving a parent leaves its children in
		/// place, unlike Unity.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation;
		private Transform parentTransform;
		private List<Transform> children = new List<Transform> ();

		public Transform parent {
			get { return parentTransform; }
			set { SetParent (value); }
		}

		public void SetParent (Transform parent)
		{
			if (parentTransform != null) {
				parentTransform.children.Remove (this);
			}
			parentTransform = parent;
			if (parent != null) {
				parent.children.Add (this);
			}
		}

		// Дети, неактивные тоже
		public IEnumerator GetEnumerator ()
		{
			return children.ToList ().GetEnumerator ();
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}
}

namespace UnityEngine.SceneManagement {

	// Сцена и цикл кадров, которые в Unity ведет движок
	public static class SceneManager {
		internal class Routine {
			public IEnumerator routine;
			public int frame;
			public double time;
		}

		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<Routine> routines = new List<Routine> ();
		private static int frameCount;
		private static double time;

		// Новая пустая сцена: объекты и корутины прежней забыты
		public static void NewScene ()
		{
			objects.Clear ();
			routines.Clear ();
		}

		// Один кадр: Start, Update, корутины, звуки
		public static void Frame (float deltaTime)
		{
			Time.deltaTime = deltaTime;
			time += deltaTime;
			frameCount++;
			Input.frame ();
			List<Component> components = objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components).ToList ();
			List<MonoBehaviour> scripts = components.OfType<MonoBehaviour> ().Where (s => s.enabled).ToList ();
			foreach (MonoBehaviour script in scripts.Where (s => !s.started).ToList ()) {
				script.started = true;
				script.call ("Start");
			}
			foreach (MonoBehaviour script in scripts) {
				script.call ("Update");
			}
			// Coroutines keep running here after their object is deactivated; Unity stops them.
			foreach (Routine routine in routines.ToList ()) {
				if (routine.frame < frameCount && routine.time <= time + 0.0001 && routines.Remove (routine)) {
					run (routine.routine);
				}
			}
			foreach (AudioSource source in components.OfType<AudioSource> ()) {
				source.frame (deltaTime);
			}
		}

		internal static void run (IEnumerator routine)
		{
			if (routine.MoveNext ()) {
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				routines.Add (new Routine { routine = routine, frame = frameCount, time = time + (wait == null ? 0 : wait.seconds) });
			}
		}
	}
}
