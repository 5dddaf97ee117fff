using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {
	public Transform loadingScreenParent;
	
	// === Private stuff

	private string[] tips = new string[] {
		"Knocking Blue Blox into other Blox gives me a Combo Bonus!",
		"I can use the bumpers to bounce around.",
		"I'll be a baller if I get 3 stars in all the lands.",
		"X2 PowerUp gives me double points!",
		"Wings give me big air!",
		"Rocket gives me super speed!",
		"Time left on the clock after a run gives me bonus points",
		"Smash the Blue Blox! Avoid the Red Jumpers and the Tumbler Blox.",
		"I should free all my little buddies to achieve greatness.",
		"You know... I really like Vanilla.",
		"Nobody's going to put me in a box!",
		"Avoid the Red Blox. Smash the Blue Blox",
		"Like us on Facebook to learn about our other games: www.facebook.com/brightfieldstudios",
		"Thank you for supporting Brightfield Studios.  We hope you enjoy the game!"
	};

	// === Methods ===
	
	void Start () {
		// Random.Range with ints excludes the upper bound, so the index always falls within the
		// tips array.
		Util.DoReplacements(loadingScreenParent, "hint_text", tips[Random.Range(0, tips.Length)]);

		// A null or empty levelToLoad falls back to loading the Shell scene.
		if (!string.IsNullOrEmpty(GameData.instance.levelToLoad)) {
			StartCoroutine(LoadLevel(GameData.instance.levelToLoad));
		}
		else {
			StartCoroutine(LoadLevel("Shell"));
		}
	}

	/// <summary>
	/// The asynchronous load is started but its operation is not yielded on. For Shell, the main
	/// screen is activated immediately after the load begins, and the coroutine then simply waits
	/// three seconds and ends.
	/// </summary>
	IEnumerator LoadLevel(string level_name) {
		Application.LoadLevelAsync(level_name);

		if (level_name == "Shell") {
			GeneratedPlugin.DebugLog("LoadLevel(): enabling main screen");
			Util.SetActive(GUIMainScreen.instance.gameObject, true, false);
		}

		yield return new WaitForSeconds(3.0f);
	}
}
