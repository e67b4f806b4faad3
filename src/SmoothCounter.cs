using UnityEngine;
using UnityEngine.UI;

public class SmoothCounter : MonoBehaviour {

	// Показанное число
	private float shown;
	private int target;
	// Шаг в секунду, счет идет около секунды
	private float speed;

	// Плавный счет до числа
	public int setTo {
		get { return target; }
		set {
			target = value;
			speed = Mathf.Abs (target - shown);
		}
	}

	// Число сразу, счет прерывается
	public int currentNumber {
		get { return (int) shown; }
		set {
			shown = value;
			target = value;
		}
	}

	void Update () {
		shown = Mathf.MoveTowards (shown, target, speed * Time.deltaTime);
		GetComponent<Text> ().text = currentNumber.ToString ();
	}
}
