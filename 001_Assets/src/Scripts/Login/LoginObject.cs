/*
 * Base for one login step: LoginMasterObject calls ResetLogin, then LoginInit, which clears both
 * flags and starts the subclass's LoginCoroutine, and then polls loginInitialized and failed. Kill
 * stops that coroutine by name, and pausing the app calls it.
 */
using System.Collections;

public abstract class LoginObject : Saveable {
	
	internal bool loginInitialized = false;
	internal bool failed = false;
	
	public abstract int GetPriority();
	
	public virtual bool worksInEditor() {
		return false;
	}
	
	public virtual void ResetLogin() {}
	
	public void LoginInit() {
		loginInitialized = false;
		failed = false;
		StartCoroutine("LoginCoroutine");
	}
	
	protected abstract IEnumerator LoginCoroutine();
	
	public virtual void Kill() {
		StopCoroutine("LoginCoroutine");
	}
	
	public virtual void OnApplicationPause(bool paused) {
		if(paused) {
			Kill();
		}
	}
	
	public static int SortByPriority(LoginObject a, LoginObject b) {
		if(a.GetPriority() > b.GetPriority()) {
			return 1;
		} else if(a.GetPriority() < b.GetPriority()) {
			return -1;
		}
		
		return 0;
	}
}
