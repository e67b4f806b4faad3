// Стоит вместо телефона за мостом Unity к Java: телефона нет, мост печатает то, что он показал бы,
// и держит слушателя показанного диалога, чтобы пример нажимал его кнопки.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public delegate void AndroidJavaRunnable ();

	public class AndroidJavaObject {
		public static AndroidJavaObject shownDialog;
		private string className;
		private Dictionary<string, object[]> calls = new Dictionary<string, object[]> ();

		public AndroidJavaObject (string className, params object[] args)
		{
			this.className = className;
		}

		public void Call (string methodName, params object[] args)
		{
			Call<AndroidJavaObject> (methodName, args);
		}

		// Строитель возвращает себя, как в Java
		public T Call<T> (string methodName, params object[] args)
		{
			calls [methodName] = args;
			if (methodName == "runOnUiThread") {
				((AndroidJavaRunnable) args [0]) ();
			} else if (methodName == "show" && className == "android.widget.Toast") {
				Console.WriteLine ("phone: toast " + calls ["makeText"] [1]);
			} else if (methodName == "show") {
				shownDialog = this;
				Console.WriteLine ("phone: dialog " + calls ["setMessage"] [0] + " [" + calls ["setPositiveButton"] [0] + "] [" + calls ["setNegativeButton"] [0] + "]");
			}
			return (T) (object) this;
		}

		public T CallStatic<T> (string methodName, params object[] args)
		{
			AndroidJavaObject result = new AndroidJavaObject (className);
			result.calls [methodName] = args;
			return (T) (object) result;
		}

		public T GetStatic<T> (string fieldName)
		{
			return (T) (object) new AndroidJavaObject (fieldName);
		}

		// Кнопка показанного диалога: -1 да, -2 нет, как в Android
		public void Press (bool yes)
		{
			shownDialog = null;
			((AndroidJavaProxy) calls [yes ? "setPositiveButton" : "setNegativeButton"] [1]).Invoke ("onClick", new object[] { this, yes ? -1 : -2 });
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass (string className) : base (className)
		{
		}
	}

	// Вызов из Java доходит до метода с тем же именем
	public class AndroidJavaProxy {
		public AndroidJavaProxy (string javaInterface)
		{
		}

		public virtual AndroidJavaObject Invoke (string methodName, object[] args)
		{
			GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke (this, args);
			return null;
		}
	}
}
