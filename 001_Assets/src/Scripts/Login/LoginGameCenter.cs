/*
 * Login step of priority 5 that finishes at once: the coroutine and both authentication callbacks
 * just set loginInitialized, so an authentication failure is only logged.
 */
using System.Collections;

public class LoginGameCenter : LoginObject {
	
	public static LoginGameCenter instance {
		get {
			return Singleton<LoginGameCenter>.instance;
		}
	}
	
	public override int GetPriority() {
		return 5;
	}
	
	protected override IEnumerator LoginCoroutine() {
		loginInitialized = true;
		
		yield return null;
	}
	
	void PlayerAuthenticated() {
		loginInitialized = true;
	}
	void PlayerFailedToAuthenticate(string error) {
		GeneratedPlugin.DebugLog("LoginGameCenter: Authentication Failed with error: " + error);
		loginInitialized = true;
	}
}
