using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the signed change of a life value on its text, such as -15 or +14, then hides it.
/// </summary>
public class Damage : MonoBehaviour {

	public void setValue(int value) {
		Text text = GetComponent<Text>();
		text.text = (value > 0 ? "+" : string.Empty) + value;
		text.enabled = true;
		Invoke("hide", 1);
	}

	private void hide() {
		GetComponent<Text>().enabled = false;
	}
}
