/*
 * Runs one train-driving session on the object this script sits on, moving that object along +z as
 * the train and building the world ahead of it. UI button handlers only set flags (gas, brake,
 * gear, doors, pause), and Update reads those flags each frame to speed up, slow down, turn the
 * gauge needles and stop at stations. Two coroutine chains that start themselves again spawn road,
 * terrain and scenery at intervals that depend on speed, and addBlock also culls whatever has
 * fallen behind. Each station stop needs two door taps: the first swaps passengers for coins, the
 * second lets the train leave. PlayerPrefs holds coins, tutorial progress and shop purchases, and
 * Reset puts everything back before each StartGame or Back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class Manager : MonoBehaviour {

	public GameObject mainMenu;
	public GameObject gameScreen;
	public GameObject gameMenu;
	public GameObject tutorialMenu;
	public GameObject advMenu;
	public GameObject stuffMenu;

	// блоки
	public GameObject station;
	public GameObject traffic_light;
	public GameObject stop_sign;
	/// <summary>
	/// addBlock reads entries 1–4 and 6–11 of this list, so it must hold at least 12 prefabs.
	/// </summary>
	public List<GameObject> objectsList = new List<GameObject> ();
	public GameObject grassTerrain;
	// блоки

	public Sprite doorOpened;
	public Sprite doorClosed;
	public Sprite glasswindPress;
	public Sprite glasswindUp;
	public Sprite stuffSprite;

	public GameObject road;
	public GameObject roadStart;
	public GameObject traffic_lightStart;
	public GameObject grassStart;

	// Скорость поезда
	public float speedCamera;
	/// <summary>
	/// Needle objects found under gameMenu in Start and turned by rotateArrows in proportion to
	/// speedCamera.
	/// </summary>
	private GameObject speedArrow;
	private GameObject tahoArrow;

	// Константа скорости
	public float speedConst = 0.1f;

	// Ограничение скорости
	public float speedLimit = 100;

	// Начальная позиция
	private Vector3 camStartPosition;

	// Цель
	private Vector3 targetCam;

	// Начальные жесты
	private bool startGame = true;

	// Лист с объектами
	private List<GameObject> allBlocks = new List<GameObject> ();
	/// <summary>
	/// Every spawned instance goes into one of these lists, so addBlock can cull it once it is
	/// behind the camera and Reset can destroy it.
	/// </summary>
	private List<GameObject> allRoad = new List<GameObject> ();
	private List<GameObject> allGrass = new List<GameObject> ();
	private List<GameObject> stationArray = new List<GameObject> ();
	private List<GameObject> trafficLightArray = new List<GameObject> ();
	/// <summary>
	/// Shop prices filled in Start. Item id N costs cost[N - 1], so valid ids are 1 to 9.
	/// </summary>
	private List<int> cost = new List<int>();

	// Счетчик
	private Vector3 tcam;
	private Vector3 bgcam;
	/// <summary>
	/// Counts addBlock calls. Its value modulo 40 decides whether a call places a station, scenery
	/// or nothing.
	/// </summary>
	private int countObjects;
	/// <summary>
	/// Counts showAd calls, and the count sets which ad component runs.
	/// </summary>
	private int countGames;
	/// <summary>
	/// Passengers aboard. Door openings change it and it is never negative after waitPassWait runs.
	/// </summary>
	private int countpasstrain;

	// Старт объекта
	private bool startAddBlock = true;
	/// <summary>
	/// One-shot latches that start the road and block coroutine chains on the first frame the train
	/// is free to move. Only Reset sets them again.
	/// </summary>
	private bool startRepeatRoad = true;
	/// <summary>
	/// Turns station proximity checks on or off. A station stop clears it, and it is set again only
	/// when addBlock culls a passed station.
	/// </summary>
	private bool runTrain = true;
	private bool startDoors = true;
	/// <summary>
	/// True while the train is held at a station, and also at game start. It blocks movement,
	/// spawning, gas and brake until the doors have been cycled.
	/// </summary>
	private bool stationStop = true;
	/// <summary>
	/// The first door close after a Reset turns the starting traffic light green. Later closes act
	/// on the spawned lights.
	/// </summary>
	private bool firstTrafficLight = true;
	private bool startBeep = true;
	/// <summary>
	/// Stays true until the first door close, so the opening door cycle only boards passengers and
	/// pays no coins.
	/// </summary>
	private bool startStation = true;

	// Удаление объектов
	public float destroyConst = 500;

	// Звуки
	private AudioSource beepS;
	/// <summary>
	/// Every AudioSource field is filled in Start by its position in the component list, not by
	/// name.
	/// </summary>
	private AudioSource buyS;
	private AudioSource clickS;
	private AudioSource closeS;
	private AudioSource gearS;
	private AudioSource glassS;
	private AudioSource openS;
	private AudioSource startS;
	private AudioSource waitS;
	private AudioSource cheerS;
	private AudioSource runS;
	private AudioSource stopS;

	// Флаги
	private bool startMotion;
	/// <summary>
	/// Set while the brake button is held. Update clears it once speed reaches zero.
	/// </summary>
	private bool stopMotion;
	private bool openDoors;
	/// <summary>
	/// Pause flag set by stopTrainMotion. It freezes movement and spawning while the coroutine
	/// chains keep running.
	/// </summary>
	private bool fullStop;

	// Двери
	private GameObject doors;

	// Счетчик пассажиров
	private GameObject countPassTrain;

	// Счетчик монет
	private GameObject countMoney;

	// Рычаг
	private GameObject lever;

	// Корутинка пассажиров
	private IEnumerator waitPassWaitCour;
	/// <summary>
	/// Handles to the running coroutines, kept so Reset and the speed logic can stop them. The road
	/// and block handles are replaced by each new step of their chains.
	/// </summary>
	private IEnumerator appPassWaitCor;
	private IEnumerator startRoadCor;
	private IEnumerator startBlockCor;
	private IEnumerator runSoundCor;

	// Счетчик дорожек
	private int countRoad;

	// Открытие нового барахла
	private int openStuff;

	// Стекла
	private bool glassWind;

	// ПРоверка рычага
	private bool gearClick;

	// Проверка интернета
	private bool isInternetConnected;

	/// <summary>
	/// The starting position is saved here so Reset can return the train to it.
	/// </summary>
	void Start () {
		camStartPosition = gameObject.transform.position;

		// The AudioSource components on this GameObject must be ordered to match these indices,
		// and there must be at least 12 of them.
		AudioSource[] audioS = gameObject.GetComponents<AudioSource> ();
		beepS = audioS[0];
		buyS = audioS[1];
		cheerS = audioS[2];
		clickS = audioS[3];
		closeS = audioS[4];
		gearS = audioS[5];
		glassS = audioS[6];
		openS = audioS[7];
		runS = audioS[8];
		startS = audioS[9];
		stopS = audioS[10];
		waitS = audioS[11];

		doors = GameObject.Find ("doors");
		countPassTrain = GameObject.Find ("countpasstrain");
		countMoney = GameObject.Find ("countmoney");
		lever = GameObject.Find ("lever");

		// The connection check runs in the background, so isInternetConnected stays false until
		// the callback runs.
		StartCoroutine (SFun.checkInternetConnection ((isConnected) => {
			isInternetConnected = isConnected;
		}));

		// Shop cells are a quarter of the screen tall with a 1.38 width ratio. Screen.height / 4
		// is integer division, so a height of 1082 gives 270 by 372.6.
		SFun.getChildGameObject (stuffMenu, "table").GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (Screen.height / 4 * 1.38f, Screen.height / 4);
		SFun.getChildGameObject (stuffMenu, "table").GetComponent<GridLayoutGroup> ().spacing = new Vector2 (Screen.width * 0.05f, Screen.height * 0.025f);
			
		speedArrow = SFun.getChildGameObject(gameMenu, "speed_arrow");
		tahoArrow = SFun.getChildGameObject(gameMenu, "taho_arrow");

		cost.Add (100);
		cost.Add (500);
		cost.Add (10);
		cost.Add (200);
		cost.Add (350);
		cost.Add (50);
		cost.Add (150);
		cost.Add (250);
		cost.Add (75);
		// Makes the shop UI and the cab decorations match the purchases already saved.
		checkStuff ();
	}

	// Остановка движения
	public void stopTrainMotion()
	{
		startMotion = false;
		stopMotion = false;
		fullStop = true;

		if (startS.isPlaying) {
			startS.Stop ();
		}
		if (runS.isPlaying) {
			runS.Pause ();
		}
		if (stopS.isPlaying) {
			stopS.Stop ();
		}
		if (waitS.isPlaying) {
			waitS.Stop ();
		}
	}

	// Старт движения
	public void startTrainMotion()
	{
		fullStop = false;
		if (speedCamera <= 0 && !waitS.isPlaying) {
			waitS.Play ();
		}
	}

	/// <summary>
	/// Plays a rewarded video and unlocks the item stored in openStuff when the result is 1. A
	/// result of 0 shows a failure message in Russian or English, chosen by system language, and
	/// any other result does nothing.
	/// </summary>
	private void WatchVideo()
	{
		if (isInternetConnected) {
			OpenChoose.showAd ((int result) => {
				if (result == 1) {
					PlayerPrefs.SetInt ("stuffopen" + openStuff, 1);
					checkStuff ();
				} else if (result == 0) {
					if (Application.systemLanguage.ToString ().Equals ("Russian")) {
						if (Application.isEditor) {
							Debug.Log ("Unity AD Load failed");
						} else {
							GetComponent<AndroidExtras> ().showToast ("Не удалось загрузить видео. Проверьте соединение с интернетом");
						}
					} else {
						if (Application.isEditor) {
							Debug.Log ("Unity AD Failed");
						} else {
							GetComponent<AndroidExtras> ().showToast ("Failed to load the video. Check internet connection");
						}
					}
				}
			});
		} else {
			if (Application.systemLanguage.ToString ().Equals ("Russian")) {
				if (Application.isEditor) {
					Debug.Log ("Unity AD No internet");
				} else {
					GetComponent<AndroidExtras> ().showToast ("Не удалось загрузить видео. Проверьте соединение с интернетом");
				}
			} else {
				if (Application.isEditor) {
					Debug.Log ("Unity AD No internet");
				} else {
					GetComponent<AndroidExtras> ().showToast ("Failed to load the video. Check internet connection");
				}
			}
		}
	}

	/// <summary>
	/// Unlocks whichever item byuStaff last stored in openStuff.
	/// </summary>
	public void alertButtonYes()
	{
		WatchVideo ();
	}

	public void alertButtonNo()
	{
	}
	
	
	/// <summary>
	/// The motion block below runs only while the doors are closed, the train is not held at a
	/// station and the run is not paused.
	/// </summary>
	void Update () {
		// Возврат назад
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// In game, Escape acts like Back. On the main menu it quits.
			if (!mainMenu.activeSelf) {
				Back ();
			} else {
				Application.Quit ();
			}
		}

		// Громкость звука
		if (!mainMenu.activeSelf) {
			// Fades the idle sound in at 0.2 per second after Reset sets it to 0. It stops once it
			// passes 0.6, which can be slightly above 0.6 by one frame's step.
			float volume = waitS.volume;
			if (volume < 0.6) {
				volume += 0.2f * Time.deltaTime;
				waitS.volume = volume;
			}
		}

		// Определение объекта
		if (startGame) {
			startGame = false;
			targetCam = gameObject.transform.position;
		}

		// Определение объекта
		if (!openDoors && !stationStop && !fullStop) {
			// Проверка движения вперед
			if (startRepeatRoad) {
				// Each chain reschedules itself, so one start per game is enough.
				startRepeatRoad = false;
				startRoadCor = repeatRoadWait (0.1f);
				StartCoroutine (startRoadCor);
			}
			// Проверка начала дороги
			if (startAddBlock) {
				startAddBlock = false;
				startBlockCor = addBlockWait (0.1f);
				StartCoroutine (startBlockCor);
			}
				
			// Постоянное движение вперед
			if (startMotion && !stopMotion && gearClick) {
				// Цель
				targetCam = gameObject.transform.position;
				// The target is speedCamera units ahead and the step is speedCamera × deltaTime,
				// so the train covers speedCamera units per second.
				targetCam.z = targetCam.z + speedCamera;

				// Константа скорости
				if (speedCamera < 20) {
					speedConst = 0.2f;
				} else if (speedCamera < 100) {
					speedConst = 0.4f;
				} else {
					speedConst = 0.1f;
				}

				// Движение камеры
				float step = speedCamera * Time.deltaTime;
				gameObject.transform.position = Vector3.MoveTowards (gameObject.transform.position, targetCam, step);

				// Постепенное увеличение скорости
				if (speedCamera <= speedLimit) {
					speedCamera = speedCamera + speedConst;
					if (speedCamera >= speedLimit) {
						speedCamera = speedLimit;
					}
				}

				// Движение звука
				if (stopS.isPlaying) {
					stopS.Stop ();
				}
				if (waitS.isPlaying) {
					waitS.Stop ();
				}
				// Below 20 the start sound plays, and a 6.5 s coroutine later swaps it for the
				// running sound. Above 20, once the start sound ends, that pending swap is
				// cancelled and the running sound is played directly.
				if (speedCamera < 20) {
					if (runS.isPlaying) {
						runS.Pause ();
					}
					if (!startS.isPlaying) {
						startS.Play ();
						runSoundCor = runSoundWait (6.5f);
						StartCoroutine (runSoundCor);
					}
				} else {
					if (!startS.isPlaying) {
						if (runSoundCor != null){
							StopCoroutine (runSoundCor);
						}
						if (!runS.isPlaying) {
							runS.Play ();
						}
					}
				}

				// Цель достигнута
				if (gameObject.transform.position == targetCam) {
				}
			}

			// Торможение и остановка
			if (startMotion && stopMotion || !startMotion && !stopMotion || !startMotion && stopMotion || !gearClick) {
				// Цель
				targetCam = gameObject.transform.position;
				targetCam.z = targetCam.z + speedCamera;

				// Движение камеры
				float step = speedCamera * Time.deltaTime;
				gameObject.transform.position = Vector3.MoveTowards (gameObject.transform.position, targetCam, step);

				// Константа скорости
				if (!startMotion && stopMotion) {
					if (speedCamera < 20) {
						speedConst = 0.6f;
					} else if (speedCamera < 100) {
						speedConst = 1f;
					} else {
						speedConst = 0.5f;
					}
				} else {
					if (speedCamera < 20) {
						speedConst = 0.25f;
					} else if (speedCamera < 100) {
						speedConst = 0.5f;
					} else {
						speedConst = 0.15f;
					}
				}

				// Уменьшение скорости
				if (speedCamera > 0) {
					speedCamera = speedCamera - speedConst;
					if (speedCamera < 0) {
						speedCamera = 0;
					}

					// Движение звука
					if (startS.isPlaying) {
						startS.Stop ();
					}
					// Braking plays the brake sound and halves the running sound. Coasting keeps
					// the running sound at full volume and cancels the start-to-run swap.
					if (stopMotion && !startMotion) {
						if (!stopS.isPlaying) {
							stopS.Play ();
						}
						runS.volume = 0.5f;
					} else {
						if (runSoundCor != null){
							StopCoroutine (runSoundCor);
						}
						runS.volume = 1;
						if (!runS.isPlaying) {
							runS.Play ();
						}
					}
				}
				else
				{
					// At standstill the brake flag is dropped, so the brake must be pressed again
					// to take effect, and the idle sound takes over.
					stopMotion = false;

					// Движение звука
					if (stopS.isPlaying) {
						stopS.Stop ();
					}
					if (runS.isPlaying) {
						runS.Stop ();
					}
					if (startS.isPlaying) {
						startS.Stop ();
					}
					if (!waitS.isPlaying) {
						waitS.Play ();
					}

					targetCam = gameObject.transform.position;
					speedConst = 0.9f;
				}


				// Цель достигнута
				if (gameObject.transform.position == targetCam) {
				}
			}
			rotateArrows ();
		

			// These checks run only while at least two stations are tracked and runTrain is set.
			if (stationArray.Count > 1 && runTrain) {
				for (int i = 0; i < stationArray.Count; i++){
					
				// Within 500 units of a station, the brake tutorial step is shown and the run is
				// paused until it is dismissed.
				if (stationArray [i].transform.position.z - 500 <= gameObject.transform.position.z) {
					if (PlayerPrefs.GetInt ("tutor8") == 0 && !tutorialMenu.activeSelf) {
						GetComponent<Tutorial> ().showTutor (8, Tutorial.tutorText[7], string.Empty, "brake");
							tutorialMenu.GetComponent<Button> ().enabled = false;
						stopTrainMotion ();
					}
				}
				
				// Below speed 20, the train stops if it is between 80 units before the station and
				// 15 units past it.
				if (speedCamera < 20) {
					
						if (stationArray [i].transform.position.z - 80 <= gameObject.transform.position.z) {
							if (stationArray [i].transform.position.z + 15 >= gameObject.transform.position.z) {
								stopTrainStation ();
							}
						}
					}
				
				}
				
			}
		}
	}

	/// <summary>
	/// The needles turn clockwise by 1.5° and 2° per speed unit. Speed 100 gives −150° and −200°.
	/// </summary>
	private void rotateArrows()
	{
		tahoArrow.transform.rotation = Quaternion.Euler(0, 0, -speedCamera * 1.5f);
		speedArrow.transform.rotation = Quaternion.Euler(0, 0, -speedCamera * 2);
	}

	// Остановка поезда
	private void stopTrainStation()
	{
		if (PlayerPrefs.GetInt ("tutor9") == 0) {
			GetComponent<Tutorial> ().showTutor (9, Tutorial.tutorText [8], string.Empty, "doors");
			tutorialMenu.GetComponent<Button> ().enabled = false;
		}
			
		speedCamera = 0;
		stationStop = true;
		startMotion = false;
		stopMotion = false;
		runTrain = false;

		speedArrow.transform.rotation = Quaternion.Euler(0, 0, 0);
		tahoArrow.transform.rotation = Quaternion.Euler(0, 0, 0);


		// Цель
		targetCam = gameObject.transform.position;

		// Движение звука
		if (runS.isPlaying) {
			runS.Stop ();
		}
		if (stopS.isPlaying) {
			stopS.Stop ();
		}
		if (startS.isPlaying) {
			startS.Stop ();
		}
		if (!waitS.isPlaying) {
			waitS.Play ();
		}
	}

	// Добавление объектов
	private void addBlock()
	{
		// Every 40th call places a station, a traffic light 40 units further on and a stop sign.
		// Their z is the prefab's z + count × 50 + 50, so count 40 puts the station at +2050 and
		// the light at +2090.
		countObjects++;

		float delta = 50f;

		if (countObjects % 40 == 0) {
			// Создаем станцию
			Vector3 loadPosition = station.transform.position;
			loadPosition.z += countObjects * 50f + delta;
			GameObject instance_object = Instantiate (station, loadPosition, station.transform.rotation) as GameObject;
			instance_object.transform.parent = gameScreen.transform;
			stationArray.Add (instance_object);

			Vector3 loadTrafficPosition = traffic_light.transform.position;
			loadTrafficPosition.z += countObjects * 50f + 40 + delta;
			GameObject instance_object_traffic = Instantiate (traffic_light, loadTrafficPosition, traffic_light.transform.rotation) as GameObject;
			instance_object_traffic.transform.SetParent (gameScreen.transform);
			trafficLightArray.Add (instance_object_traffic);

			// Создаем стоп
			Vector3 loadStopPosition = stop_sign.transform.position;
			loadStopPosition.z += countObjects * 50f + delta;
			GameObject instance_object_stop = Instantiate (stop_sign, loadStopPosition, stop_sign.transform.rotation) as GameObject;
			instance_object_stop.transform.parent = gameScreen.transform;
			allBlocks.Add (instance_object_stop);
		}

		// Барахло
		else if (countObjects % 40 > 1 && countObjects % 40 < 38) {
			GameObject instance = null;

			// Определяем, есть или нет непроходимый блок
			Vector3 blockPosition = gameObject.transform.position;
			bool randPosition = false;
			bool nextBlock = false;
			// Of the 100 roll values, below 5 gives objectsList[4] at a fixed x of 100, 5–39 a
			// cluster of seven pieces, 40–59 one of entries 1–3, and 60–99 one of entries 6–11.
			int randBlock = Random.Range (0, 100);
			if (randBlock < 5) {
				instance = objectsList [4];
				blockPosition.x = 100;
				blockPosition.y = blockPosition.y - 10;
			} else {
				// Тройной столбик
				if (randBlock < 40) {
					nextBlock = true;

					int randPos = Random.Range (0, 100);
					// Chooses a side of the track for the cluster: 70 units left or 65 units right
					// of the camera.
					if (randPos < 50) {
						blockPosition.x = blockPosition.x - 70;
					} else {
						blockPosition.x = blockPosition.x + 65;
					}

					// Случайный блок справа
					blockPosition.z = blockPosition.z + countObjects * 40 + delta;
					// x shifts accumulate across the seven pieces, and so do the z steps of i × 2.
					// The pieces therefore sit at z offsets 0, 2, 6, 12, 20, 30 and 42, spanning
					// 42 units.
					for (int i = 0; i < 7; i++) {
						GameObject blockInstance;

						int randBlockStolb = Random.Range (0, 100);
						if (randBlockStolb < 15) {
							blockInstance = objectsList [6];
							blockPosition.x = blockPosition.x - 5;
						} else if (randBlockStolb < 30) {
							blockInstance = objectsList [7];
							blockPosition.x = blockPosition.x - 8;
						} else if (randBlockStolb < 45) {
							blockInstance = objectsList [8];
							blockPosition.x = blockPosition.x + 3;
						} else if (randBlockStolb < 60) {
							blockInstance = objectsList [9];
							blockPosition.x = blockPosition.x + 5;
						} else if (randBlockStolb < 75) {
							blockInstance = objectsList [10];
							blockPosition.x = blockPosition.x + 1;
						} else {
							blockInstance = objectsList [11];
						}

						blockPosition.z = blockPosition.z + i*2;
						GameObject instance_object_block = Instantiate (blockInstance, blockPosition, blockInstance.transform.rotation) as GameObject;
						instance_object_block.transform.parent = gameScreen.transform;
						allBlocks.Add (instance_object_block);
					}
				} else if (randBlock < 60) {
					randPosition = true;

					// Фонарь или скамейка
					blockPosition.y = blockPosition.y - 3;
					int randTree = Random.Range (0, 100);
					if (randTree < 30) {
						instance = objectsList [1];
					} else if (randTree < 60) {
						instance = objectsList [2];
					} else {
						instance = objectsList [3];
					}
				} else {
					randPosition = true;
					int randBlockStolb = Random.Range (0, 100);
					if (randBlockStolb < 15) {
						instance = objectsList [6];
					} else if (randBlockStolb < 30) {
						instance = objectsList [7];
					} else if (randBlockStolb < 45) {
						instance = objectsList [8];
					} else if (randBlockStolb < 60) {
						instance = objectsList [9];
					} else if (randBlockStolb < 75) {
						instance = objectsList [10];
					} else {
						instance = objectsList [11];
					}
				}
			}

			// Single objects are placed at camera z + count × 40 + 50. For example, count 10 puts
			// one 450 units ahead.
			blockPosition.z = blockPosition.z + countObjects * 40 + delta;


			// Случайный блок
			if (randPosition) {
				int randPos = Random.Range (0, 100);
				if (randPos < 50) {
					blockPosition.x = blockPosition.x - 55;
				} else {
					blockPosition.x = blockPosition.x + 45;
				}
			}

			// A cluster has already been placed in the loop above.
			if (!nextBlock) {
				GameObject instance_object_block = Instantiate (instance, blockPosition, instance.transform.rotation) as GameObject;
				instance_object_block.transform.parent = gameScreen.transform;
				allBlocks.Add (instance_object_block);
			}
		}

		// Удаляем лишние объекты
		if (allBlocks.Count > 0) {
			// Removes anything more than destroyConst behind the camera. The i-- after Remove
			// keeps the loop from skipping the element that moves into slot i.
			for (int i = 0; i < allBlocks.Count; i++) {
				if (allBlocks [i].transform.position.z + destroyConst < gameObject.transform.position.z) {
					Destroy (allBlocks [i]);
					allBlocks.Remove (allBlocks [i]);
					i--;
				}
			}
		}

		// Удаляем лишнюю дорогу
		if (allRoad.Count > 0) {
			for (int i = 0; i < allRoad.Count; i++) {
				if (allRoad [i].transform.position.z + destroyConst < gameObject.transform.position.z) {
					Destroy (allRoad [i]);
					allRoad.Remove (allRoad [i]);
					i--;
				}
			}
		}

		// Удаляем лишнюю землю
		if (allGrass.Count > 0) {
			for (int i = 0; i < allGrass.Count; i++) {
				if (allGrass [i].transform.position.z + destroyConst < gameObject.transform.position.z) {
					Destroy (allGrass [i]);
					allGrass.Remove (allGrass [i]);
					i--;
				}
			}
		}

		// Удаляем лишние станции
		if (stationArray.Count > 0) {
			for (int i = 0; i < stationArray.Count; i++) {
				if (stationArray [i].transform.position.z + destroyConst < gameObject.transform.position.z) {
					Destroy (stationArray [i]);
					stationArray.Remove (stationArray [i]);
					// Passing a station re-enables station checks for the next one.
					runTrain = true;
					i--;
				}
			}
		}
		if (trafficLightArray.Count > 0) {
			for (int i = 0; i < trafficLightArray.Count; i++) {
				if (trafficLightArray [i].transform.position.z + destroyConst < gameObject.transform.position.z) {
					Destroy (trafficLightArray [i]);
					trafficLightArray.Remove (trafficLightArray [i]);
					i--;
				}
			}
		}
	}

	// Повторение дорожек
	private void repeatRoad()
	{
		// Adds one road sprite, one sprite length past the last piece or past roadStart. When
		// countRoad is a multiple of 20, including the first call, it also adds a terrain tile one
		// terrain length past the last tile.
		Vector3 roadSize = road.GetComponent<SpriteRenderer> ().bounds.size;
		Vector3 grassSize = grassTerrain.GetComponent<Terrain> ().terrainData.size;
		if (countRoad % 20 == 0) {
			// Создаем землю
			Vector3 pos = new Vector3();
			Quaternion rot = new Quaternion();
			if (allGrass.Count == 0) {
				pos = grassStart.transform.position;
				rot = grassStart.transform.rotation;
			} else {
				pos = allGrass [allGrass.Count - 1].transform.position;
				rot = allGrass [allGrass.Count - 1].transform.rotation;
			}
			pos.z = pos.z + grassSize.z;

			GameObject instance = Instantiate (grassTerrain, pos, rot) as GameObject;
			instance.transform.parent = gameScreen.transform;
			allGrass.Add (instance);
		}

		Vector3 roadLoadPosition = new Vector3();
		Quaternion roadLoadQuaternion = new Quaternion();
		if (allRoad.Count == 0) {
			roadLoadPosition = roadStart.transform.position;
			roadLoadQuaternion = roadStart.transform.rotation;
		} else {
			roadLoadPosition = allRoad [allRoad.Count - 1].transform.position;
			roadLoadQuaternion = allRoad [allRoad.Count - 1].transform.rotation;
		}
		roadLoadPosition.z += roadSize.z;

		GameObject instance_object = Instantiate (road, roadLoadPosition, roadLoadQuaternion) as GameObject;
		instance_object.transform.parent = gameScreen.transform;
		allRoad.Add (instance_object);
		countRoad++;
	}

	// Еще игры
	public void More() 
	{
		Application.OpenURL("market://search?q=pub:Sample+Games+Studio");
	}

	// Waiting
	private IEnumerator runSoundWait(float waitTime)
	{
		// Swaps the start sound for the running sound unless the speed logic has stopped this
		// coroutine first.
		yield return new WaitForSeconds (waitTime);
		if (startS.isPlaying) {
			startS.Stop ();
		}
		if (!runS.isPlaying) {
			runS.Play ();
		}
	}
	private IEnumerator repeatRoadWait(float waitTime)
	{
		// Each step adds road only while the train is moving and not paused. It then picks the
		// next delay from speed, for example 0.3 s at 70, and starts a new step. The spawn rate is
		// set by time, not by distance.
		yield return new WaitForSeconds (waitTime);
		// Стоим - ничего не добавляем
		if (speedCamera > 0 && !fullStop) {
			repeatRoad ();
		}
		float time;
		if (speedCamera > 80) {
			time = 0.1f;
		} else if (speedCamera > 60) {
			time = 0.3f;
		} else if (speedCamera > 40) {
			time = 0.5f;
		} else if (speedCamera > 20) {
			time = 0.6f;
		} else {
			time = 0.8f;
		}
		// The handle is replaced so that Reset stops the newest step, which ends the chain.
		startRoadCor = repeatRoadWait (time);
		StartCoroutine (startRoadCor);
	}
	private IEnumerator addBlockWait(float waitTime)
	{
		// Works the same way as repeatRoadWait, with slightly longer delays at low speed: 0.7 s
		// above 20 and 0.9 s at 20 or below.
		yield return new WaitForSeconds (waitTime);
		if (speedCamera > 0 && !fullStop) {
			addBlock ();
		}
		float time;
		if (speedCamera > 80) {
			time = 0.1f;
		} else if (speedCamera > 60) {
			time = 0.3f;
		} else if (speedCamera > 40) {
			time = 0.5f;
		} else if (speedCamera > 20) {
			time = 0.7f;
		} else {
			time = 0.9f;
		}
		startBlockCor = addBlockWait (time);
		StartCoroutine (startBlockCor);
	}

	// Звуковые сигналы
	public void beepButton()
	{
		// startBeep debounces the horn, so taps within one second of a beep are ignored.
		if (startBeep) {
			startBeep = false;
			if (!beepS.isPlaying) {
				beepS.Play ();
			}
			StartCoroutine (BeepWait (1f));
		}
	}
	
	private IEnumerator BeepWait(float waitTime)
	{
		yield return new WaitForSeconds (waitTime);
		startBeep = true;
	}
	
	// Закрытие дверей
	public void closeDoors()
	{
		// One button both opens and closes the doors. Clearing stationStop straight away ignores
		// further taps until appPassWait sets it again, 3 s after the doors open.
		if (stationStop) {
			stationStop = false;
			if (startDoors) {
				startDoors = false;
				if (openDoors) {
					
					if (!closeS.isPlaying) {
						closeS.Play ();
					}
					// Closing leaves stationStop false, so Update releases the train. It also
					// marks the first departure done, so later stops pay coins.
					openDoors = false;
					startDoors = true;
					startStation = false;
					doors.GetComponent<Image> ().sprite = doorClosed;

					if (PlayerPrefs.GetInt ("tutor3") == 0) {
						GetComponent<Tutorial> ().closeTutor ();
					}
					// Проверка светофора
					if (firstTrafficLight) {
						firstTrafficLight = false;
						SFun.getChildGameObject (traffic_lightStart, "red_light").SetActive (false);
						SFun.getChildGameObject (traffic_lightStart, "green_light").SetActive (true);
					} else {
						if (trafficLightArray.Count > 0) {
							for (int i = 0; i < trafficLightArray.Count; i++) {
								// This turns green every tracked light whose z is within 200 units
								// ahead of the camera or anywhere behind it.
								if (trafficLightArray [i].transform.position.z - 200 <= gameObject.transform.position.z) {
									SFun.getChildGameObject (trafficLightArray [i], "red_light").SetActive (false);
									SFun.getChildGameObject (trafficLightArray [i], "green_light").SetActive (true);
								}
							}
						}
					}
				} else {
					if (!openS.isPlaying) {
						openS.Play ();
					}
					openDoors = true;
					doors.GetComponent<Image> ().sprite = doorOpened;

					if (PlayerPrefs.GetInt ("tutor1") == 0) {
						GetComponent<Tutorial> ().closeTutor ();
					}

					if (PlayerPrefs.GetInt ("tutor8") == 1 && PlayerPrefs.GetInt ("tutor9") == 0) {
						GetComponent<Tutorial> ().closeTutor ();
					}

					// Passenger exchange starts 1.5 s after the doors open.
					waitPassWaitCour = waitPassWait (1.5f);
					StartCoroutine (waitPassWaitCour);
				}
			}
		}
	}
	
	private IEnumerator waitPassWait(float waitTime)
	{
		yield return new WaitForSeconds (waitTime);
		if (!cheerS.isPlaying) {
			cheerS.Play ();
		}

		appPassWaitCor = appPassWait (1.5f);
		StartCoroutine (appPassWaitCor);

		// Добавление пассажиров
		int rout = 0;
		if (!startStation) {
			rout = Random.Range (10, 150);

			countpasstrain = countpasstrain - rout;

		}
		if (countpasstrain < 0) {
			countpasstrain = 0;
		}
		countpasstrain = countpasstrain + Random.Range (10, 150);
		countPassTrain.GetComponent<SmoothCounter> ().setTo = countpasstrain;

		// Перезапись монет
		int money = PlayerPrefs.GetInt ("countmoney") + rout;
		countMoney.GetComponent<SmoothCounter> ().setTo = money;
		PlayerPrefs.SetInt ("countmoney", money);
	}
	
	private IEnumerator appPassWait(float waitTime)
	{
		// Re-arms the door button and holds the train until the doors are closed.
		yield return new WaitForSeconds(waitTime);
		startDoors = true;
		stationStop = true;
	}

	// Покупка барахла
	public void byuStaff(int id)
	{
		if (!clickS.isPlaying) {
			clickS.Play ();
		}
		// Items 1, 6 and 7 must be unlocked by video before they can be bought. Once unlocked,
		// they are paid for with coins like the rest.
		if (id == 1 || id == 6 || id == 7) {
			if (PlayerPrefs.GetInt ("stuffopen" + id) != 1) {
				openStuff = id;
				if (Application.systemLanguage.ToString ().Equals ("Russian")) {
					if (Application.isEditor) {
						WatchVideo ();
						Debug.Log ("Unity AD Show ad");
					} else {
						GetComponent<AndroidExtras> ().showAlertDialog ("Открыть новую вещь за посмотр видео?", "Посмотреть", "Отмена");
					}
				} else {
					if (Application.isEditor) {
						Debug.Log ("Unity AD Show ad");
						WatchVideo ();
					} else {
						GetComponent<AndroidExtras> ().showAlertDialog ("Open a new thing for watching video?", "Show", "Cancel");
					}
				}
			} else {
				// Result codes: 1 means bought (saved as "stuff"+id), 2 means already owned, 0
				// means not enough coins and shows the nomoney panel.
				if (byuStaffMoney(id) == 1) {
					PlayerPrefs.SetInt ("stuff" + id, 1);
				} else if (byuStaffMoney(id) == 2){
					Debug.Log ("Already buyed");
				} else {
					Debug.Log ("No money");
					SFun.getChildGameObject (stuffMenu, "nomoney").SetActive (true);
				}
				checkStuff ();
			}
		} else {
			if (byuStaffMoney (id) == 1) {
				PlayerPrefs.SetInt ("stuff" + id, 1);
			} else if (byuStaffMoney(id) == 2){
				Debug.Log ("Already buyed");
			} else {
				Debug.Log ("No money");
				SFun.getChildGameObject (stuffMenu, "nomoney").SetActive (true);
			}
			checkStuff ();
		}
	}

	// Вычитание монет
	private int byuStaffMoney(int id)
	{
		// This only deducts coins; the caller records ownership. Mathf.Sign returns 1 for zero, so
		// exactly enough coins is enough: 100 coins buys item 1 and leaves 0.
		if (PlayerPrefs.GetInt ("stuff" + id) == 1) {
			return 2;
		} else {
			int countM = PlayerPrefs.GetInt ("countmoney") - cost [id-1];
			if (Mathf.Sign (countM) > 0) {
				PlayerPrefs.SetInt ("countmoney", countM);
				countMoney.GetComponent<SmoothCounter> ().setTo = countM;
				if (!buyS.isPlaying) {
					buyS.Play ();
				}
				return 1;
			} else {
				return 0;
			}
		}
	}

	// Показ барахла
	public void showStuff()
	{
		if (!clickS.isPlaying) {
			clickS.Play ();
		}
		// Opening the shop pauses the run, retries a failed internet check and counts an ad
		// opportunity. Closing it resumes the run.
		if (stuffMenu.activeSelf) {
			stuffMenu.SetActive (false);
			startTrainMotion ();
		} else {

			if (!isInternetConnected) {
				StartCoroutine (SFun.checkInternetConnection ((isConnected) => {
					isInternetConnected = isConnected;
				}));
			}

			stuffMenu.SetActive (true);
			stopTrainMotion ();
			if (PlayerPrefs.GetInt ("tutor7") == 0) {
				GetComponent<Tutorial> ().closeTutor ();
			}
			showAd ();
		}
	}

	// Показ рекламы
	private void showAd()
	{
		// Count 2 calls SendStat.showAD, odd counts call Admob.GameOver, and other even counts do
		// nothing. So 1 → GameOver, 2 → SendStat, 3 → GameOver, 4 → nothing.
		countGames++;
		if (countGames == 2) {
			GetComponent<SendStat> ().showAD ();
		} else if (countGames % 2 != 0) {
			GetComponent<Admob> ().GameOver ();
			Debug.Log ("Show inter");
		}
	}

	// Проверка барахла
	private void checkStuff()
	{
		// For ids 1–9 this sets the shop's done marks and, for 1, 6 and 7, the lock icons. It also
		// adds owned items to the cab: item 1 swaps the wheel sprite and the others enable
		// "stuff"+i. Nothing here disables a cab item that is not owned.
		for (int i = 1; i <= 9; i++) {
			if (PlayerPrefs.GetInt ("stuff" + i) == 1) {
				SFun.getChildGameObject (stuffMenu, "stuff" + i + "_done").SetActive (true);
			} else {
				SFun.getChildGameObject (stuffMenu, "stuff" + i + "_done").SetActive (false);
			}

			if (i == 1 || i == 6 || i == 7) {
				if (PlayerPrefs.GetInt ("stuffopen" + i) == 1) {
					SFun.getChildGameObject (stuffMenu, "stuff" + i + "_lock").SetActive (false);
				} else {
					SFun.getChildGameObject (stuffMenu, "stuff" + i + "_lock").SetActive (true);
				}
			}

			if (PlayerPrefs.GetInt ("stuff" + i) == 1) {
				if (i == 1) {
					SFun.getChildGameObject (gameMenu, "wheel").GetComponent<Image> ().sprite = stuffSprite;
				} else {
					SFun.getChildGameObject (gameMenu, "stuff" + i).SetActive (true);
				}
			}
		}
	}

	// Закрытие окна отсутствия денег
	public void closeNoMoney()
	{
		SFun.getChildGameObject (stuffMenu, "nomoney").SetActive (false);
	}

	// Жмем газ
	public void gasDown()
	{
		// Gas is ignored while the train is held at a station.
		if (!stationStop) {
			startMotion = true;
		}
		if (PlayerPrefs.GetInt ("tutor5") == 0) {
			GetComponent<Tutorial> ().closeTutor ();
		}
	}

	// Не жмем газ
	public void gasUp()
	{
		startMotion = false;
	}

	// Жмем тормоз
	public void brakeDown()
	{
		if (!stationStop) {
			stopMotion = true;
		}

		if (PlayerPrefs.GetInt ("tutor6") == 0) {
			GetComponent<Tutorial> ().closeTutor ();
		}

		if (PlayerPrefs.GetInt ("tutor7") == 1 && PlayerPrefs.GetInt ("tutor8") == 0) {
			GetComponent<Tutorial> ().closeTutor ();
		}
	}

	// Отпускаем тормоз
	public void brakeUp()
	{
		stopMotion = false;
		if (stopS.isPlaying) {
			stopS.Stop ();
		}
		// Releasing the brake restores the running sound that braking had halved.
		runS.volume = 1;
	}

	// Нажатие на кнопку открытия стекол
	public void glassWindClick()
	{
		// Turning off freezes both animations by setting their speed to 0 instead of stopping
		// them. Turning on sets the speed back to 1 and starts any animation that is not playing.
		if (glassWind) {
			
			glassWind = false;
			SFun.getChildGameObject (gameMenu, "glasswind").GetComponent<Image> ().sprite = glasswindUp;

			if (glassS.isPlaying) {
				glassS.Stop ();
			}
				
			foreach (AnimationState state in SFun.getChildGameObject (gameMenu, "sh1").GetComponent<Animation> ()) {
				state.speed = 0;	
			}
			foreach (AnimationState state in SFun.getChildGameObject (gameMenu, "sh2").GetComponent<Animation> ()) {
				state.speed = 0;	
			}
		} else {
			
			glassWind = true;
			SFun.getChildGameObject (gameMenu, "glasswind").GetComponent<Image> ().sprite = glasswindPress;

			if (!glassS.isPlaying) {
				glassS.Play ();
			}
				
			foreach (AnimationState state in SFun.getChildGameObject (gameMenu, "sh1").GetComponent<Animation> ()) {
				state.speed = 1;	
			}
			foreach (AnimationState state in SFun.getChildGameObject (gameMenu, "sh2").GetComponent<Animation> ()) {
				state.speed = 1;	
			}
				
			if (!SFun.getChildGameObject (gameMenu, "sh1").GetComponent<Animation>().isPlaying) {
				SFun.getChildGameObject (gameMenu, "sh1").GetComponent<Animation> ().Play ();
			}
			if (!SFun.getChildGameObject (gameMenu, "sh2").GetComponent<Animation>().isPlaying) {
				SFun.getChildGameObject (gameMenu, "sh2").GetComponent<Animation> ().Play ();
			}
		}
	}

	// Нажатие на рычаг переключения скоростей
	public void gearLeverClick()
	{
		// Acceleration in Update needs this gear flag. The lever graphic turns 20° when it is
		// engaged.
		if (gearClick) {
			gearClick = false;
			lever.transform.rotation = Quaternion.Euler(0, 0, 0);
		} else {
			gearClick = true;
			lever.transform.rotation = Quaternion.Euler(0, 0, 20);
			if (PlayerPrefs.GetInt ("tutor4") == 0) {
				GetComponent<Tutorial> ().closeTutor ();
			}
		}
		if (!gearS.isPlaying) {
			gearS.Play ();
		}
	}

	// Старт игры
	public void StartGame()
	{
		// Reset runs first, so the world is built from counters at zero.
		Reset ();
		mainMenu.SetActive (false);

		if (PlayerPrefs.GetInt ("tutor1") == 0) {
			GetComponent<Tutorial> ().showTutor (1, Tutorial.tutorText[0], string.Empty, "doors");
			tutorialMenu.GetComponent<Button> ().enabled = false;
		}

		if (!clickS.isPlaying) {
			clickS.Play ();
		}

		SFun.getChildGameObject (gameMenu, "countpasstrain").GetComponent<SmoothCounter> ().currentNumber = countpasstrain;

		// Builds the track before the first frame: 50 road pieces with terrain at counts 0, 20 and
		// 40 (three tiles), plus 50 addBlock calls that include the station at count 40.
		for (int i = 0; i < 50; i++) {
			repeatRoad ();
			addBlock ();
		}

		if (!waitS.isPlaying) {
			waitS.Play ();
		}


		countMoney.GetComponent<SmoothCounter> ().setTo = PlayerPrefs.GetInt ("countmoney");

		showAd ();
	}

	// Назад
	public void Back()
	{
		showAd ();
		Reset ();
		mainMenu.SetActive (true);
		if (!clickS.isPlaying) {
			clickS.Play ();
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame. The lists are cleared afterwards, so nothing
	/// keeps references to destroyed objects.
	/// </summary>
	private void Reset()
	{
		// Удаляем лишние объекты
		if (allBlocks.Count > 0) {
			for (int i = 0; i < allBlocks.Count; i++) {
					Destroy (allBlocks [i]);
			}
		}
		// Удаляем лишние объекты
		if (allRoad.Count > 0) {
			for (int i = 0; i < allRoad.Count; i++) {
					Destroy (allRoad [i]);
			}
		}
		// Удаляем лишние объекты
		if (allGrass.Count > 0) {
			for (int i = 0; i < allGrass.Count; i++) {
					Destroy (allGrass [i]);
			}
		}
		// Удаляем лишние объекты
		if (stationArray.Count > 0) {
			for (int i = 0; i < stationArray.Count; i++) {
					Destroy (stationArray [i]);
			}
		}
		// Удаляем лишние объекты
		if (trafficLightArray.Count > 0) {
			for (int i = 0; i < trafficLightArray.Count; i++) {
					Destroy (trafficLightArray [i]);
			}
		}

		// Возвращаем объекты
		gameObject.transform.position = camStartPosition;
		if (waitPassWaitCour != null){
			StopCoroutine (waitPassWaitCour);
		}
		if (appPassWaitCor != null){
			StopCoroutine (appPassWaitCor);
		}
		// Stopping the stored handles ends both spawn chains, because each step replaces its
		// handle with the next one.
		if (startRoadCor != null){
			StopCoroutine (startRoadCor);
		}
		if (startBlockCor != null){
			StopCoroutine (startBlockCor);
		}
		if (runSoundCor != null){
			StopCoroutine (runSoundCor);
		}
			
		allRoad.Clear ();
		allBlocks.Clear ();
		allGrass.Clear ();
		stationArray.Clear ();
		trafficLightArray.Clear ();

		// Возвращаем звуки
		if (beepS.isPlaying) {
			beepS.Stop ();
		}
		if (buyS.isPlaying) {
			buyS.Stop ();
		}
		if (closeS.isPlaying) {
			closeS.Stop ();
		}
		if (gearS.isPlaying) {
			gearS.Stop ();
		}
		if (glassS.isPlaying) {
			glassS.Stop ();
		}
		if (openS.isPlaying) {
			openS.Stop ();
		}
		if (startS.isPlaying) {
			startS.Stop ();
		}
		if (waitS.isPlaying) {
			waitS.Stop ();
		}
		if (cheerS.isPlaying) {
			cheerS.Stop ();
		}
		if (runS.isPlaying) {
			runS.Stop ();
		}
		if (stopS.isPlaying) {
			stopS.Stop ();
		}
		runS.volume = 1;

		// Возвращаем светофор
		SFun.getChildGameObject (traffic_lightStart, "red_light").SetActive (true);
		SFun.getChildGameObject (traffic_lightStart, "green_light").SetActive (false);

		// Возвращаем двери
		doors.GetComponent<Image> ().sprite = doorClosed;

		// Возвращаем рычаг
		lever.transform.rotation = Quaternion.Euler(0, 0, 0);

		// Возвращаем стекла
		SFun.getChildGameObject (gameMenu, "glasswind").GetComponent<Image> ().sprite = glasswindUp;
		// Возвращаем стекла
		foreach (AnimationState state in SFun.getChildGameObject (gameMenu, "sh1").GetComponent<Animation> ()) {
			state.speed = 0;	
		}
		foreach (AnimationState state in SFun.getChildGameObject (gameMenu, "sh2").GetComponent<Animation> ()) {
			state.speed = 0;	
		}

		// Возвращаем магазин
		stuffMenu.SetActive (false);

		// Возвращаем стекла
		if (SFun.getChildGameObject (gameMenu, "sh1").GetComponent<Animation>().isPlaying) {
			SFun.getChildGameObject (gameMenu, "sh1").GetComponent<Animation> ().Stop ();
		}
		if (SFun.getChildGameObject (gameMenu, "sh2").GetComponent<Animation>().isPlaying) {
			SFun.getChildGameObject (gameMenu, "sh2").GetComponent<Animation> ().Stop ();
		}

		// Both animated objects return to their 5° resting rotation after their animations stop.
		SFun.getChildGameObject (gameMenu, "sh1").transform.rotation = Quaternion.Euler(0, 0, 5);
		SFun.getChildGameObject (gameMenu, "sh2").transform.rotation = Quaternion.Euler(0, 0, 5);

		// Тутор
		GetComponent<Tutorial> ().endTutor = false;
		GetComponent<Tutorial> ().closeTutor ();


		waitS.volume = 0;
		// Начальные жесты
		startGame = true;
		startStation = true;
		startBeep = true;
		runTrain = true;
		firstTrafficLight = true;
		stationStop = true;
		openDoors = false;
		startDoors = true;
		startMotion = false;
		stopMotion = false;
		speedCamera = 0;
		// Speed is already 0 here, so this returns both needles to zero.
		rotateArrows ();
		countObjects = 0;
		speedConst = 0.9f;
		// Старт объекта
		startRepeatRoad = true;
		startAddBlock = true;
		countpasstrain = 0;
		glassWind = false;
		gearClick = false;
		fullStop = false;

		countRoad = 0;
	}
}
