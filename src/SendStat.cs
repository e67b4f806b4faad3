/*
 * Shows the game's own ad screen by activating Manager's advMenu.
 */
using UnityEngine;

public class SendStat : MonoBehaviour {

	// Своя реклама
	public void showAD ()
	{
		GetComponent<Manager> ().advMenu.SetActive (true);
	}
}
