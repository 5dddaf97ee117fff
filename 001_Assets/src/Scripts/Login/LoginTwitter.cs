/*
 * Login step of priority 5 that shows a Twitter status dialog and then marks itself initialized at
 * once, never failing.
 */
using System.Collections;

public class LoginTwitter : LoginObject {
	
	public static LoginTwitter instance {
		get {
			return Singleton<LoginTwitter>.instance;
		}
	}
	
	public override int GetPriority() {
		return 5;
	}
	
	protected override IEnumerator LoginCoroutine() {
		LoginMasterObject.instance.DoStatusDialog(Util.GetLocalizedString(SmallAssets.login_twitter));
		
		loginInitialized = true;
		
		yield return null;
	}
}
