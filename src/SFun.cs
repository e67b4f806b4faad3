using System;
using System.Collections;
using UnityEngine;

public static class SFun {

	// Первый объект с таким именем среди детей на любой глубине, неактивные тоже
	public static GameObject getChildGameObject (GameObject parent, string name)
	{
		foreach (Transform child in parent.transform) {
			if (child.gameObject.name == name) {
				return child.gameObject;
			}
			GameObject found = getChildGameObject (child.gameObject, name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	// Есть ли сеть у телефона, без запроса на внешний адрес
	public static IEnumerator checkInternetConnection (Action<bool> done)
	{
		done (Application.internetReachability != NetworkReachability.NotReachable);
		yield break;
	}
}
