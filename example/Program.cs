// Пример: делает часть Unity - строит сцену, ведет кадры и передает игре нажатия, по команде в строке.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game from text. buildScene makes the objects that the game scripts look up by name.
/// Main runs frames through SceneManager.Frame. command turns each input line into a button
/// handler, a key press or simulated time. status prints what the screen would show.
/// </summary>
public static class Program {

	// Длина кадра
	public const float frame = 1f / 60;

	// Обработчики Manager, которые вызывают кнопки сцены
	private static string[] buttons = { "StartGame", "closeDoors", "gearLeverClick", "gasDown", "gasUp", "brakeDown", "brakeUp", "showStuff", "byuStaff", "closeNoMoney", "beepButton", "glassWindClick", "Back", "More" };

	static void Main ()
	{
		Manager manager = buildScene ();
		bool quit = false;
		// Application.Quit raises quitting, and this flag stops the loop before another line is
		// read.
		Application.quitting += () => quit = true;
		// One frame runs before any input so the camera's scripts get Start; for example, Admob
		// has already requested its first ad.
		SceneManager.Frame (frame);
		string line;
		while (!quit && (line = Console.ReadLine ()) != null) {
			command (manager, line);
			// Status is printed after every line, including unknown commands.
			Console.WriteLine (status (manager));
		}
	}

	// Новая сцена с объектами, которые ищут скрипты игры; арт - пустые заглушки
	public static Manager buildScene ()
	{
		SceneManager.NewScene ();
		// The camera carries every sound and every game script, so the scripts reach each other
		// with GetComponent. Its z position is the z that status prints.
		GameObject camera = child (null, "Main Camera", 0, 10, 0);
		string[] sounds = { "beep", "buy", "cheer", "click", "close", "gear", "glass", "open", "run", "start", "stop", "wait" };
		float[] lengths = { 0.8f, 0.5f, 2, 0.2f, 1.5f, 0.5f, 1.5f, 1.5f, 3, 8, 3, 4 };
		// Sources keep this order, and status lists playing clips in the same order.
		for (int i = 0; i < sounds.Length; i++) {
			AudioSource source = camera.AddComponent<AudioSource> ();
			source.clip = new AudioClip { name = sounds [i], length = lengths [i] };
			// Only "run" and "wait" loop. Any other clip stops by itself once its length has
			// passed, e.g. "click" after 0.2 s.
			source.loop = sounds [i] == "run" || sounds [i] == "wait";
		}
		// Scripts on one object get Start and Update in the order added: Manager first, then
		// Tutorial, Admob, SendStat and AndroidExtras.
		Manager manager = camera.AddComponent<Manager> ();
		camera.AddComponent<Tutorial> ();
		camera.AddComponent<Admob> ();
		camera.AddComponent<SendStat> ();
		camera.AddComponent<AndroidExtras> ();

		// Sprites are only named placeholders. status tells the doors apart by comparing the doors
		// image with this same doorOpened object.
		manager.doorOpened = new Sprite { name = "doorOpened" };
		manager.doorClosed = new Sprite { name = "doorClosed" };
		manager.glasswindPress = new Sprite { name = "glasswindPress" };
		manager.glasswindUp = new Sprite { name = "glasswindUp" };
		manager.stuffSprite = new Sprite { name = "stuffSprite" };

		// Меню
		manager.mainMenu = child (null, "mainMenu");
		manager.gameScreen = child (null, "gameScreen");
		// status and Tutorial find these children by name with SFun.getChildGameObject, so the
		// names must match those lookups.
		GameObject menu = manager.gameMenu = child (null, "gameMenu");
		child (menu, "speed_arrow", 860, 300, 0);
		child (menu, "taho_arrow", 1060, 300, 0);
		child (menu, "wheel", 960, 100, 0).AddComponent<Image> ().sprite = new Sprite { name = "wheel" };
		for (int i = 2; i <= 9; i++) {
			child (menu, "stuff" + i).SetActive (false);
		}
		child (menu, "glasswind", 100, 1000, 0).AddComponent<Image> ().sprite = manager.glasswindUp;
		// status reports the wipers from the Animation on sh1.
		child (menu, "sh1", 600, 800, 0).AddComponent<Animation> ();
		child (menu, "sh2", 1300, 800, 0).AddComponent<Animation> ();
		child (menu, "doors", 1700, 200, 0).AddComponent<Image> ().sprite = manager.doorClosed;
		foreach (string name in new string[] { "countpasstrain", "countmoney" }) {
			// countpasstrain sits at y 900 and countmoney at y 1000. status prints their
			// SmoothCounter values.
			GameObject counter = child (menu, name, 1700, name == "countmoney" ? 1000 : 900, 0);
			counter.AddComponent<Text> ().text = "0";
			counter.AddComponent<SmoothCounter> ();
		}
		child (menu, "lever", 300, 200, 0);
		child (menu, "gas", 1500, 150, 0);
		child (menu, "brake", 1300, 150, 0);
		child (menu, "shop", 1800, 1000, 0);

		manager.tutorialMenu = child (null, "tutorialMenu");
		manager.tutorialMenu.SetActive (false);
		// The Button's enabled flag decides whether the "tap" command closes a tutorial step.
		manager.tutorialMenu.AddComponent<Button> ();
		child (manager.tutorialMenu, "text").AddComponent<Text> ();
		child (manager.tutorialMenu, "arrow");
		manager.advMenu = child (null, "advMenu");
		manager.advMenu.SetActive (false);
		manager.stuffMenu = child (null, "stuffMenu");
		manager.stuffMenu.SetActive (false);
		// nomoney sits under the inactive stuffMenu, so status shows "no money" only while both
		// are active.
		child (manager.stuffMenu, "nomoney").SetActive (false);
		GameObject table = child (manager.stuffMenu, "table");
		table.AddComponent<GridLayoutGroup> ();
		for (int i = 1; i <= 9; i++) {
			GameObject item = child (table, "item" + i);
			child (item, "stuff" + i + "_done");
			// Only items 1, 6 and 7 get a lock marker, so only those numbers can appear as locked
			// in status.
			if (i == 1 || i == 6 || i == 7) {
				child (item, "stuff" + i + "_lock");
			}
		}

		// Заготовки и начало пути
		manager.station = child (null, "station", 30, 0, 0);
		// traffic_light at z 0 and traffic_lightStart at z 40 both start red. status reports the
		// light from traffic_lightStart only.
		manager.traffic_light = light (20, 0);
		manager.stop_sign = child (null, "stop_sign", 25, 0, 0);
		for (int i = 0; i < 12; i++) {
			manager.objectsList.Add (child (null, "object" + i));
		}
		manager.grassTerrain = child (null, "grass");
		manager.grassTerrain.AddComponent<Terrain> ().terrainData = new TerrainData { size = new Vector3 (1000, 0, 1000) };
		manager.road = child (null, "road");
		manager.road.AddComponent<SpriteRenderer> ().bounds = new Bounds { size = new Vector3 (20, 0, 50) };
		manager.roadStart = child (null, "roadStart");
		manager.traffic_lightStart = light (20, 40);
		// grassStart lies one terrain length, 1000, behind the origin along z.
		manager.grassStart = child (null, "grassStart", 0, 0, -1000);
		return manager;
	}

	/// <summary>
	/// The position is set before parenting and SetParent leaves it unchanged, so x, y and z are
	/// world coordinates.
	/// </summary>
	private static GameObject child (GameObject parent, string name, float x = 0, float y = 0, float z = 0)
	{
		GameObject made = new GameObject (name);
		made.transform.position = new Vector3 (x, y, z);
		if (parent != null) {
			made.transform.SetParent (parent.transform);
		}
		return made;
	}

	// Светофор, горит красный
	private static GameObject light (float x, float z)
	{
		GameObject light = child (null, "traffic_light", x, 0, z);
		// status reads green_light's own active flag to report the light.
		child (light, "red_light");
		child (light, "green_light").SetActive (false);
		return light;
	}

	// Одна команда: нажатие в игре или действие хоста
	public static void command (Manager manager, string line)
	{
		// Words are split on single spaces: "wait 0.5" gives "wait" and "0.5", while two spaces in
		// a row produce an empty word.
		string[] words = line.Split (' ');
		switch (words [0]) {
		case "wait":
			// Seconds become a whole number of frames. "wait 0.5" runs Math.Round(0.5 * 60) = 30
			// frames, and anything under half a frame runs none.
			for (int i = 0; i < Math.Round (float.Parse (words [1], CultureInfo.InvariantCulture) / frame); i++) {
				SceneManager.Frame (frame);
			}
			break;
		case "escape":
			// The press is seen only in the following frame, so one frame runs at once to deliver
			// it.
			Input.PressKey (KeyCode.Escape);
			SceneManager.Frame (frame);
			break;
		case "tap":
			// Кнопка меню обучения жмется, только когда включена
			if (manager.tutorialMenu.activeSelf && manager.tutorialMenu.GetComponent<Button> ().enabled) {
				manager.GetComponent<Tutorial> ().closeTutor ();
			}
			break;
		case "yes":
		case "no":
			// Answers the last shown dialog. Press clears it, so a second "yes" without a new
			// dialog does nothing.
			if (AndroidJavaObject.shownDialog != null) {
				AndroidJavaObject.shownDialog.Press (words [0] == "yes");
			}
			break;
		case "closead":
			manager.advMenu.SetActive (false);
			break;
		default:
			if (buttons.Contains (words [0])) {
				// Extra words become int arguments, and "gasDown" alone calls manager.gasDown()
				// with none. A word that is not an integer throws FormatException. No frame runs
				// here, so Update and coroutines react only on a later "wait" or "escape".
				typeof (Manager).GetMethod (words [0]).Invoke (manager, words.Skip (1).Select (word => (object) int.Parse (word)).ToArray ());
			} else {
				Console.WriteLine ("unknown command: " + line);
			}
			break;
		}
	}

	// Что показывает экран
	public static string status (Manager manager)
	{
		GameObject menu = manager.gameMenu;
		// The label is "main menu" whenever mainMenu is active; overlays are appended after it,
		// e.g. "game + shop, locked 1 6 7, bought 2".
		string screen = manager.mainMenu.activeSelf ? "main menu" : "game";
		if (manager.stuffMenu.activeSelf) {
			screen += " + shop, locked" + marks (manager, "_lock") + ", bought" + marks (manager, "_done");
		}
		if (SFun.getChildGameObject (manager.stuffMenu, "nomoney").activeInHierarchy) {
			screen += " + no money";
		}
		if (manager.advMenu.activeSelf) {
			screen += " + own ad";
		}
		Animation wiper = SFun.getChildGameObject (menu, "sh1").GetComponent<Animation> ();
		// Speed is half the speedometer arrow's z angle with the sign flipped, so an arrow at z
		// -60 reads 30. The lever counts as on at any nonzero z angle. Wipers count as on only
		// while sh1 plays with its first state's speed above 0.
		string line = string.Format (CultureInfo.InvariantCulture, "[{0}] z {1:0.#} speed {2:0.#} passengers {3} coins {4} doors {5} light {6} lever {7} wipers {8}",
			screen,
			manager.transform.position.z,
			0 - SFun.getChildGameObject (menu, "speed_arrow").transform.rotation.eulerAngles.z / 2,
			SFun.getChildGameObject (menu, "countpasstrain").GetComponent<SmoothCounter> ().currentNumber,
			SFun.getChildGameObject (menu, "countmoney").GetComponent<SmoothCounter> ().currentNumber,
			SFun.getChildGameObject (menu, "doors").GetComponent<Image> ().sprite == manager.doorOpened ? "open" : "closed",
			SFun.getChildGameObject (manager.traffic_lightStart, "green_light").activeSelf ? "green" : "red",
			SFun.getChildGameObject (menu, "lever").transform.rotation.eulerAngles.z != 0 ? "on" : "off",
			wiper.isPlaying && wiper.Cast<AnimationState> ().First ().speed > 0 ? "on" : "off");
		if (manager.tutorialMenu.activeSelf) {
			line += " tutorial \"" + SFun.getChildGameObject (manager.tutorialMenu, "text").GetComponent<Text> ().text + "\"";
		}
		// Names of playing clips in the camera's source order, e.g. "sounds click,run"; empty when
		// nothing plays.
		return line + " sounds " + string.Join (",", manager.gameObject.GetComponents<AudioSource> ().Where (s => s.isPlaying).Select (s => s.clip.name));
	}

	// Номера вещей магазина с видимой отметкой
	private static string marks (Manager manager, string mark)
	{
		// Checks items 1 to 9 under stuffMenu. A marker counts only if it exists and its own flag
		// is active, giving e.g. " 1 6 7".
		return string.Concat (Enumerable.Range (1, 9).Where (i => {
			GameObject shown = SFun.getChildGameObject (manager.stuffMenu, "stuff" + i + mark);
			return shown != null && shown.activeSelf;
		}).Select (i => " " + i));
	}
}
