/*
 * Runs the step-by-step hint overlay on Manager's tutorialMenu. showTutor sets the text and places
 * the arrow on the named game-menu control. closeTutor records the finished step in PlayerPrefs as
 * "tutor" plus its number and opens the next step. endTutor makes a repeated closeTutor for the
 * same step only hide the overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour {

	// Шаг ждет завершения
	public bool endTutor;

	// Текущий шаг
	private int step;

	// Куда указывает стрелка на каждом шаге
	private static string[] targets = { "doors", string.Empty, "doors", "lever", "gas", "brake", "shop", "brake", "doors" };

	private static string[] textRu = {
		"Откройте двери, чтобы пассажиры сели в поезд",
		"Пассажиры садятся. Нажмите, чтобы продолжить",
		"Закройте двери",
		"Переведите рычаг, чтобы включить ход",
		"Держите газ, чтобы поехать",
		"Нажмите тормоз, чтобы замедлить поезд",
		"Откройте магазин вещей для кабины",
		"Впереди станция. Тормозите!",
		"Откройте двери на станции"
	};

	private static string[] textEn = {
		"Open the doors to let the passengers in",
		"Passengers are boarding. Tap to go on",
		"Close the doors",
		"Move the gear lever to engage the drive",
		"Hold the gas to drive",
		"Press the brake to slow the train down",
		"Open the shop of things for your cab",
		"A station is ahead. Brake!",
		"Open the doors at the station"
	};

	// Тексты шагов на языке телефона
	public static string[] tutorText {
		// Any language but Russian gets the English texts.
		get { return Application.systemLanguage.ToString ().Equals ("Russian") ? textRu : textEn; }
	}

	// Показ шага
	public void showTutor (int step, string text, string second, string target)
	{
		GameObject tutorialMenu = GetComponent<Manager> ().tutorialMenu;
		this.step = step;
		endTutor = true;
		tutorialMenu.SetActive (true);
		if (second != string.Empty) {
			text = text + "\n" + second;
		}
		SFun.getChildGameObject (tutorialMenu, "text").GetComponent<Text> ().text = text;

		// Стрелка на цель
		GameObject arrow = SFun.getChildGameObject (tutorialMenu, "arrow");
		GameObject aim = SFun.getChildGameObject (GetComponent<Manager> ().gameMenu, target);
		// An empty or unknown target, as on step 2, hides the arrow.
		arrow.SetActive (aim != null);
		if (aim != null) {
			arrow.transform.position = aim.transform.position;
		}
		tutorialMenu.GetComponent<Button> ().enabled = true;
	}

	// Завершение шага
	public void closeTutor ()
	{
		GameObject tutorialMenu = GetComponent<Manager> ().tutorialMenu;
		if (endTutor) {
			endTutor = false;
			PlayerPrefs.SetInt ("tutor" + step, 1);
			// После шагов 1-6 идет следующий, шаги 3-7 ждут действия
			if (step <= 6) {
				// Texts and targets are zero-based while steps start at 1, so index step picks the
				// next step: after step 2, step 3 gets "Close the doors" with target "doors".
				showTutor (step + 1, tutorText [step], string.Empty, targets [step]);
				// step already holds the new number here because showTutor set it, so only step 2
				// keeps tapping enabled.
				tutorialMenu.GetComponent<Button> ().enabled = step == 2;
				return;
			}
			// Шаг 8 остановил поезд
			if (step == 8) {
				GetComponent<Manager> ().startTrainMotion ();
			}
		}
		// Steps 7 to 9, and any call with no step pending, end by hiding the overlay.
		tutorialMenu.SetActive (false);
	}
}
