/*
 * Calls Android through Unity's Java bridge. Both methods fetch the current activity and post
 * their work to its UI thread with runOnUiThread. One makes a short toast; the other builds an
 * AlertDialog whose two buttons call back into the Manager on the same GameObject.
 */
using System;
using UnityEngine;

public class AndroidExtras : MonoBehaviour {

	// Тост Android
	public void showToast (string text)
	{
		AndroidJavaObject activity = currentActivity ();
		activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
			// 0 - LENGTH_SHORT
			new AndroidJavaClass ("android.widget.Toast").CallStatic<AndroidJavaObject> ("makeText", activity, text, 0).Call ("show");
		}));
	}

	// Диалог с двумя кнопками, ответ уходит в Manager
	public void showAlertDialog (string message, string yes, string no)
	{
		AndroidJavaObject activity = currentActivity ();
		// Manager is fetched before posting, so the listeners capture it instead of looking it up
		// on the UI thread.
		Manager manager = GetComponent<Manager> ();
		activity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
			AndroidJavaObject builder = new AndroidJavaObject ("android.app.AlertDialog$Builder", activity);
			builder.Call<AndroidJavaObject> ("setMessage", message);
			builder.Call<AndroidJavaObject> ("setPositiveButton", yes, new DialogListener (manager.alertButtonYes));
			builder.Call<AndroidJavaObject> ("setNegativeButton", no, new DialogListener (manager.alertButtonNo));
			builder.Call ("show");
		}));
	}

	private AndroidJavaObject currentActivity ()
	{
		return new AndroidJavaClass ("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject> ("currentActivity");
	}

	// Слушатель кнопки диалога
	private class DialogListener : AndroidJavaProxy {
		private Action click;

		public DialogListener (Action click) : base ("android.content.DialogInterface$OnClickListener")
		{
			this.click = click;
		}

		/// <summary>
		/// which is ignored; each listener is bound to exactly one Manager handler.
		/// </summary>
		void onClick (AndroidJavaObject dialog, int which)
		{
			click ();
		}
	}
}
