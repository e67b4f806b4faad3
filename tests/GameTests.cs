/*
 * Drives a Manager from Program.buildScene with text commands sent through Program.command and
 * frames stepped by SceneManager.Frame, then checks UI objects, PlayerPrefs keys and captured
 * console lines. Each test gets a new instance, and its constructor resets the static state that
 * earlier tests change. The Advertisement stub calls resultCallback right away with its static
 * result, so a test sets Advertisement.result before a command to pick the video outcome. The
 * helpers build on each other: depart gets the train moving, driveTo holds gas until a z mark, and
 * brakeAtStation uses driveTo to stop at the next station.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Состояние замены Unity общее, тесты идут по одному
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Настоящий Manager в сцене примера, кадр за кадром
public class GameTests : IDisposable {

	/// <summary>
	/// Reassigned by start, so a test that calls start again works on a rebuilt scene while the
	/// same PlayerPrefs file and output buffer stay in use.
	/// </summary>
	private Manager manager;
	/// <summary>
	/// Collects every console line since the constructor, including lines from before a restart, so
	/// printed counts are running totals.
	/// </summary>
	private StringWriter output = new StringWriter ();

	public GameTests ()
	{
		// A new temp file per test keeps saved keys such as countmoney or tutor flags from leaking
		// between tests; Dispose deletes it.
		PlayerPrefs.file = Path.GetTempFileName ();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Advertisement.result = ShowResult.Finished;
		// English UI text is expected by default; the offline test switches to ru-RU and then
		// expects the Russian toast.
		CultureInfo.CurrentUICulture = new CultureInfo ("en-US");
		// Redirected before start so anything printed while the scene is built is captured too.
		Console.SetOut (output);
		start ();
	}

	public void Dispose ()
	{
		File.Delete (PlayerPrefs.file);
	}

	private void start ()
	{
		manager = Program.buildScene ();
		SceneManager.Frame (Program.frame);
	}

	/// <summary>
	/// Commands run in order, and some carry an argument after a space, as in "wait 3" or "byuStaff
	/// 3".
	/// </summary>
	private void run (params string[] commands)
	{
		foreach (string command in commands) {
			Program.command (manager, command);
		}
	}

	private GameObject find (GameObject parent, string name)
	{
		return SFun.getChildGameObject (parent, name);
	}

	/// <summary>
	/// The manager's z position is the distance along the track that tests compare with marks like
	/// 1900 or 4100.
	/// </summary>
	private float z { get { return manager.transform.position.z; } }

	private string text (string name)
	{
		return find (manager.gameMenu, name).GetComponent<Text> ().text;
	}

	private Sprite sprite (string name)
	{
		return find (manager.gameMenu, name).GetComponent<Image> ().sprite;
	}

	private bool playing (string clip)
	{
		// Single throws unless exactly one AudioSource on the manager has a clip with that name.
		return manager.gameObject.GetComponents<AudioSource> ().Single (s => s.clip.name == clip).isPlaying;
	}

	private int printed (string pattern)
	{
		// The argument is a regex, so literal ?, [, ] and + in expected lines must be escaped.
		return Regex.Matches (output.ToString (), pattern).Count;
	}

	private void skipTutorial ()
	{
		// Setting tutor1..tutor9 before StartGame stands for a finished tutorial; the tutorial
		// test shows that finishing it sets these same nine keys to 1.
		for (int i = 1; i <= 9; i++) {
			PlayerPrefs.SetInt ("tutor" + i, 1);
		}
	}

	// Посадка на первой станции, рычаг включен
	private void depart ()
	{
		// The first closeDoors opens the doors and boards passengers, and the second closes them
		// after boarding. Without gearLeverClick, gas does not move the train, as the speed test
		// shows.
		run ("closeDoors", "wait 3", "closeDoors", "gearLeverClick");
	}

	private void driveTo (float to)
	{
		run ("gasDown");
		// The 6000-frame cap ends the loop even if the train never reaches the mark. Gas stays
		// pressed, so callers send gasUp themselves.
		for (int i = 0; i < 6000 && z < to; i++) {
			SceneManager.Frame (Program.frame);
		}
	}

	// Тормозим у станции, как в README
	private void brakeAtStation ()
	{
		// Braking for 2 seconds from z 1900 is expected to stop the train between 1970 and 2065,
		// around the station clone placed 2050 past the template.
		driveTo (1900);
		run ("gasUp", "brakeDown", "wait 2", "brakeUp");
	}

	private void assertStep (int step)
	{
		Assert.True (manager.tutorialMenu.activeSelf);
		// Steps are 1-based, and tutorText is indexed from 0.
		Assert.Equal (Tutorial.tutorText [step - 1], find (manager.tutorialMenu, "text").GetComponent<Text> ().text);
	}

	[Fact]
	public void StartGameLaysTrackAndCountsSavedCoins ()
	{
		PlayerPrefs.SetInt ("countmoney", 300);
		run ("StartGame");
		Assert.False (manager.mainMenu.activeSelf);
		List<Transform> track = manager.gameScreen.transform.Cast<Transform> ().ToList ();
		// The first run lays 50 road clones and places the station and stop sign 2050 ahead of
		// their templates and the traffic light 2090 ahead.
		Assert.Equal (50, track.Count (t => t.gameObject.name == "road(Clone)"));
		Assert.Contains (track, t => t.gameObject.name == "grass(Clone)");
		Assert.Equal (manager.station.transform.position.z + 2050, track.Single (t => t.gameObject.name == "station(Clone)").position.z);
		Assert.Equal (manager.traffic_light.transform.position.z + 2090, track.Single (t => t.gameObject.name == "traffic_light(Clone)").position.z);
		Assert.Equal (manager.stop_sign.transform.position.z + 2050, track.Single (t => t.gameObject.name == "stop_sign(Clone)").position.z);
		assertStep (1);
		// Counters count toward their value over time, so the saved 300 is checked only after
		// waiting.
		run ("wait 1.1");
		Assert.Equal ("300", text ("countmoney"));
	}

	[Fact]
	public void DoorsBoardPassengersAtFirstStationAndLetTrainLeave ()
	{
		skipTutorial ();
		run ("StartGame", "gearLeverClick", "gasDown", "wait 1", "gasUp");
		// With the gear lever on but doors not yet worked, gas leaves z at 0.
		Assert.Equal (0, z);
		run ("closeDoors", "wait 1", "closeDoors", "wait 2");
		Assert.Equal (manager.doorOpened, sprite ("doors"));
		// The first closeDoors opens the doors, boards 10 to 149 passengers and pays no coins.
		Assert.InRange (int.Parse (text ("countpasstrain")), 10, 149);
		Assert.Equal (0, PlayerPrefs.GetInt ("countmoney"));
		Assert.False (find (manager.traffic_lightStart, "green_light").activeSelf);
		run ("closeDoors");
		Assert.Equal (manager.doorClosed, sprite ("doors"));
		Assert.True (find (manager.traffic_lightStart, "green_light").activeSelf);
		// closeDoors pressed while the train is moving leaves the doors closed.
		run ("gasDown", "wait 1", "closeDoors");
		Assert.True (z > 0);
		Assert.Equal (manager.doorClosed, sprite ("doors"));
	}

	[Fact]
	public void GasDrivesUpToSpeedLimitAndBrakeStopsFasterThanCoasting ()
	{
		skipTutorial ();
		run ("StartGame", "closeDoors", "wait 3", "closeDoors", "gasDown", "wait 1");
		Assert.Equal (0, z);
		run ("gearLeverClick", "wait 1");
		Assert.True (manager.speedCamera > 0 && z > 0);
		// The speed needle turns by minus two degrees per unit of speed.
		Assert.Equal (-manager.speedCamera * 2, find (manager.gameMenu, "speed_arrow").transform.rotation.eulerAngles.z);
		run ("wait 10");
		Assert.Equal (manager.speedLimit, manager.speedCamera);
		run ("gasUp", "wait 0.5");
		// Speed lost in 0.5 s of coasting must be less than speed lost in the next 0.5 s with the
		// brake held.
		float coasting = manager.speedLimit - manager.speedCamera;
		float speed = manager.speedCamera;
		run ("brakeDown", "wait 0.5");
		Assert.True (speed - manager.speedCamera > coasting);
		run ("wait 10");
		Assert.True (manager.speedCamera <= 0);
		List<Transform> track = manager.gameScreen.transform.Cast<Transform> ().ToList ();
		// Track pieces more than destroyConst behind the train are removed, while road keeps being
		// laid more than 500 ahead.
		Assert.All (track, t => Assert.True (t.position.z + manager.destroyConst >= z));
		Assert.Contains (track, t => t.gameObject.name == "road(Clone)" && t.position.z > z + 500);
	}

	[Fact]
	public void TrainStopsAtNextStationBelowTwentyAndPassengersPayCoins ()
	{
		skipTutorial ();
		run ("StartGame");
		depart ();
		int aboard = int.Parse (text ("countpasstrain"));
		brakeAtStation ();
		Assert.InRange (z, 1970, 2065);
		Assert.Equal (0, manager.speedCamera);
		run ("closeDoors", "wait 3");
		int coins = PlayerPrefs.GetInt ("countmoney");
		Assert.InRange (coins, 10, 149);
		Assert.Equal (coins.ToString (), text ("countmoney"));
		// Coins are taken as the number who got off: with 80 aboard and 50 coins, 30 stayed, so
		// new boarders are the count minus 30, and Max keeps this at 0 or more.
		Assert.InRange (int.Parse (text ("countpasstrain")) - Math.Max (0, aboard - coins), 10, 149);
		run ("closeDoors");
		driveTo (4100);
		Assert.Equal (manager.speedLimit, manager.speedCamera);
	}

	[Fact]
	public void ShopHoldsTrainAndSellsItemsForCoins ()
	{
		skipTutorial ();
		// 110 coins with item 1 unlocked: item 3 costs 10 (110 to 100), and buying items 1 and 3
		// next leaves 0.
		PlayerPrefs.SetInt ("countmoney", 110);
		PlayerPrefs.SetInt ("stuffopen1", 1);
		run ("StartGame");
		depart ();
		driveTo (100);
		run ("showStuff");
		// An open shop holds the train, so z must not change while waiting.
		float held = z;
		run ("wait 1");
		Assert.Equal (held, z);
		run ("byuStaff 3");
		Assert.Equal (100, PlayerPrefs.GetInt ("countmoney"));
		Assert.True (find (manager.stuffMenu, "stuff3_done").activeSelf);
		Assert.True (find (manager.gameMenu, "stuff3").activeSelf);
		run ("byuStaff 1", "byuStaff 3");
		Assert.Equal (0, PlayerPrefs.GetInt ("countmoney"));
		Assert.Equal (manager.stuffSprite, sprite ("wheel"));
		Assert.False (find (manager.stuffMenu, "nomoney").activeSelf);
		run ("byuStaff 9");
		Assert.True (find (manager.stuffMenu, "nomoney").activeSelf);
		Assert.Equal (0, PlayerPrefs.GetInt ("stuff9"));
		// A second showStuff closes the shop and the train moves on.
		run ("closeNoMoney", "showStuff", "wait 1");
		Assert.False (find (manager.stuffMenu, "nomoney").activeSelf);
		Assert.True (z > held);
	}

	[Fact]
	public void LockedItemOpensOnlyForWatchedVideo ()
	{
		// Item 6 is locked at first, so buying it asks to watch a video; the stub finishes it and
		// the lock goes away.
		run ("byuStaff 6");
		Assert.Equal (1, printed ("phone: dialog Open a new thing for watching video\\? \\[Show\\] \\[Cancel\\]"));
		run ("yes");
		Assert.Equal (1, printed ("Unity Ads: video"));
		Assert.False (find (manager.stuffMenu, "stuff6_lock").activeSelf);
		PlayerPrefs.SetInt ("countmoney", 50);
		run ("byuStaff 6");
		Assert.Equal (1, PlayerPrefs.GetInt ("stuff6"));
		run ("byuStaff 7", "no");
		Assert.True (find (manager.stuffMenu, "stuff7_lock").activeSelf);
		Assert.Equal (0, PlayerPrefs.GetInt ("stuffopen7"));
	}

	[Fact]
	public void VideoFailedOrOfflineShowsToastInPhoneLanguage ()
	{
		// A skipped video shows no toast, and a failed one shows a toast and keeps the lock.
		Advertisement.result = ShowResult.Skipped;
		run ("byuStaff 7", "yes");
		Assert.Equal (0, printed ("phone: toast"));
		Advertisement.result = ShowResult.Failed;
		run ("byuStaff 7", "yes");
		Assert.Equal (1, printed ("phone: toast Failed to load the video"));
		Assert.True (find (manager.stuffMenu, "stuff7_lock").activeSelf);
		Application.internetReachability = NetworkReachability.NotReachable;
		CultureInfo.CurrentUICulture = new CultureInfo ("ru-RU");
		// Offline and in Russian after a rebuild: the toast is localized, and the video total
		// stays at 2 from the two earlier tries, so no video is started.
		start ();
		run ("byuStaff 1", "yes");
		Assert.Equal (1, printed ("phone: toast Не удалось загрузить видео"));
		Assert.Equal (2, printed ("Unity Ads: video"));
	}

	[Fact]
	public void AdsBetweenRunsFollowShowAdOrder ()
	{
		skipTutorial ();
		run ("StartGame");
		// The first StartGame shows an interstitial; Back then shows advMenu, and after closead a
		// second StartGame shows another.
		Assert.Equal (1, printed ("interstitial shown"));
		Assert.False (manager.advMenu.activeSelf);
		run ("Back");
		Assert.True (manager.advMenu.activeSelf);
		run ("closead", "StartGame");
		Assert.False (manager.advMenu.activeSelf);
		Assert.Equal (2, printed ("interstitial shown"));
		run ("showStuff");
		Assert.Equal (2, printed ("interstitial shown"));
		// Opening the shop once shows no interstitial, while two more showStuff presses bring the
		// total to 3.
		run ("showStuff", "showStuff");
		Assert.Equal (3, printed ("interstitial shown"));
	}

	[Fact]
	public void TutorialStepsFollowPlayAndStayDone ()
	{
		// A tap on step 1 does not advance it; only the expected action moves to the next step.
		run ("StartGame", "tap");
		assertStep (1);
		run ("closeDoors");
		assertStep (2);
		run ("tap", "tap");
		assertStep (3);
		run ("wait 3", "closeDoors");
		assertStep (4);
		run ("gearLeverClick");
		assertStep (5);
		run ("gasDown");
		assertStep (6);
		run ("brakeDown", "brakeUp");
		assertStep (7);
		run ("showStuff");
		Assert.False (manager.tutorialMenu.activeSelf);
		run ("showStuff");
		driveTo (1500);
		run ("wait 1");
		// Near the station, step 8 holds the train, and a tap does not dismiss it; braking does.
		assertStep (8);
		float held = z;
		run ("wait 1", "tap");
		Assert.Equal (held, z);
		run ("brakeDown", "brakeUp");
		Assert.False (manager.tutorialMenu.activeSelf);
		brakeAtStation ();
		assertStep (9);
		run ("closeDoors");
		Assert.False (manager.tutorialMenu.activeSelf);
		for (int i = 1; i <= 9; i++) {
			Assert.Equal (1, PlayerPrefs.GetInt ("tutor" + i));
		}
		// After all nine steps are saved, a new run shows no tutorial.
		run ("Back", "StartGame");
		Assert.False (manager.tutorialMenu.activeSelf);
	}

	[Fact]
	public void HornPlaysAtMostOncePerSecond ()
	{
		run ("beepButton");
		Assert.True (playing ("beep"));
		// A press 0.9 s after the first gives no sound; 1.1 s after it, the horn plays again.
		run ("wait 0.9", "beepButton");
		Assert.False (playing ("beep"));
		run ("wait 0.2", "beepButton");
		Assert.True (playing ("beep"));
	}

	[Fact]
	public void WipersRunAndStopWithTheirButton ()
	{
		foreach (bool on in new bool[] { true, false }) {
			run ("glassWindClick");
			Assert.Equal (on ? manager.glasswindPress : manager.glasswindUp, sprite ("glasswind"));
			foreach (string wiper in new string[] { "sh1", "sh2" }) {
				Animation animation = find (manager.gameMenu, wiper).GetComponent<Animation> ();
				Assert.True (animation.isPlaying);
				// Turning the wipers off keeps the animations playing at speed 0, while on sets
				// speed 1.
				Assert.Equal (on ? 1 : 0, animation.Cast<AnimationState> ().Single ().speed);
			}
		}
	}

	[Fact]
	public void BackAndEscapeReturnToMainMenuAndQuit ()
	{
		bool quit = false;
		Application.quitting += () => quit = true;
		// Leaving by Back during step 1 does not save tutor1.
		run ("StartGame", "Back");
		Assert.False (manager.tutorialMenu.activeSelf);
		Assert.Equal (0, PlayerPrefs.GetInt ("tutor1"));
		skipTutorial ();
		run ("StartGame");
		depart ();
		driveTo (300);
		// The first escape in game resets track, z and both needles and returns to the main menu;
		// the second, from the menu, raises Application.quitting.
		run ("escape");
		Assert.True (manager.mainMenu.activeSelf);
		Assert.Empty (manager.gameScreen.transform.Cast<Transform> ());
		Assert.Equal (0, z);
		Assert.Equal (0, find (manager.gameMenu, "speed_arrow").transform.rotation.eulerAngles.z);
		Assert.Equal (0, find (manager.gameMenu, "taho_arrow").transform.rotation.eulerAngles.z);
		Assert.False (quit);
		run ("escape");
		Assert.True (quit);
	}

	[Fact]
	public void MoreOpensMarketSearch ()
	{
		// More prints a phone open line for a store search.
		run ("More");
		Assert.Equal (1, printed ("phone: open market://search\\?q=pub:Sample\\+Games\\+Studio"));
	}

	[Fact]
	public void CountersCountSmoothlyAndShowCurrentNumberAtOnce ()
	{
		skipTutorial ();
		// Two seconds after boarding starts, the counter is still between 1 and one below its
		// value a second later. After a restart it shows 0 at once.
		run ("StartGame", "closeDoors", "wait 2");
		int midway = int.Parse (text ("countpasstrain"));
		run ("wait 1");
		Assert.InRange (midway, 1, int.Parse (text ("countpasstrain")) - 1);
		run ("Back", "StartGame", "wait 1");
		Assert.Equal ("0", text ("countpasstrain"));
	}
}
