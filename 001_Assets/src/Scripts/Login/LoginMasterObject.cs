/*
 * Runs startup login: InitCoroutine takes every LoginObject component under this object, sorts
 * them by ascending priority and runs each in turn, polling once per frame until it sets
 * loginInitialized or a failure is flagged. Steps report back through DoStatusDialog, Error and
 * KillError, which swap the dialogs tracked by dialogHandle and statusDialogHandle. Any failure,
 * or the cancel button of the guest dialog, ends login in guest mode. Resuming the app reruns
 * login when it never finished or when a logged-in session is over an hour old.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LoginMasterObject : MonoBehaviour {
	
	public static LoginMasterObject instance {
		get {
			return Singleton<LoginMasterObject>.instance;
		}
	}
	
	private LoginObject currentLoginObject;
	
	internal bool guest = true;
	
	public Transform guestDialogPrefab;
	Transform guestDialogInstance;
	public string guestDialogName;
	
	public Transform statusDialogPrefab;
	Transform statusDialogInstance;
	public string statusDialogName;
	
	public Transform loadingDialogPrefab;
	Transform loadingDialogInstance;
	public string loadingDialogName;
	
	internal bool loginInitialized = false;
	internal bool startedInit = false;
	internal bool failed = false;
	
	DateTime loginTime;
	
	float statusDialogTimer;
	/// <summary>
	/// Seconds a status dialog may stay up before UpdateCurrentLogin replaces it with a Cancel
	/// prompt.
	/// </summary>
	[System.NonSerializedAttribute] public float timeOut = 5.0f;
	
	int dialogHandle;
	int statusDialogHandle;
	
	bool doingStatusDialog = false;
	string lastStatusMessage = null;
	
	/// <summary>
	/// Creates each dialog once, hidden under this object, so later calls pass these instances to
	/// DialogManager.
	/// </summary>
	public void Awake() {
		guestDialogInstance = (Transform) Instantiate(guestDialogPrefab);
		guestDialogInstance.parent = gameObject.transform;
		Util.SetActive(guestDialogInstance.gameObject, false);
		
		statusDialogInstance = (Transform) Instantiate(statusDialogPrefab);
		statusDialogInstance.parent = gameObject.transform;
		Util.SetActive(statusDialogInstance.gameObject, false);
		
		loadingDialogInstance = (Transform) Instantiate(loadingDialogPrefab);
		loadingDialogInstance.parent = gameObject.transform;
		Util.SetActive(loadingDialogInstance.gameObject, false);
	}
	
	public void Init() {
		startedInit = true;
		StartCoroutine("InitCoroutine");
	}
	
	IEnumerator InitCoroutine() {
		loginInitialized = false;
		failed = false;
		Component [] loginComponents = GetComponentsInChildren(typeof(LoginObject));
		
		if(loginComponents != null) {
			List<LoginObject> loginObjects = new List<LoginObject>();
			
			for(int i = 0; i < loginComponents.Length; i++) {
				loginObjects.Add(((LoginObject) loginComponents[i]));
			}
			
			// Ascending, so the priority-5 steps run before the priority-70 save-data step;
			// List.Sort is unstable, so equal priorities have no fixed order.
			loginObjects.Sort(LoginObject.SortByPriority);
			
			for(int i = 0; i < loginObjects.Count; i++) {
				currentLoginObject = loginObjects[i];
				errorCount = 0;
				currentLoginObject.ResetLogin();
				currentLoginObject.LoginInit();
				
				// Leaves only when the step sets loginInitialized or a failure is flagged on the
				// step or on this object, for example by CancelLoginCallback.
				while(!currentLoginObject.loginInitialized) {
					UpdateCurrentLogin();
					
					if(currentLoginObject.failed) {
						failed = true;
					}
					
					if(failed) {
						break;
					}
					yield return null;
				}
				
				// Turn off the last dialog before starting the next one.  Not sure if this really
				// belongs here or not, but it seems reasonable to assume that each login thing
				// starts one and ends it to avoid getting them out of whack.
				//
				// Note that we also have to be sure to stop the timer so that it doesn't turn
				// all of the problems that we're trying to circumvent with this into errors
				// once it expires.
				doingStatusDialog = false;
				statusDialogTimer = 0.0f;
				CloseDialogs();
				
				if(failed) {
					break;
				}
			}
		}
		
		// The break above skips any remaining steps, and a failure of any step leaves the game in
		// guest mode.
		guest = failed;
		
		if(guest) {
			GeneratedPlugin.DebugLog("starting game in guest mode");
		} else {
			GeneratedPlugin.DebugLog("starting game logged in");
		}
		
		// need to mark startup time
		
		loginTime = DateTime.Now;
		
		loginInitialized = true;
	}
	
	/// <summary>
	/// On resume, reruns login if it never completed or if a non-guest login is over 60 minutes
	/// old; guests keep their mode. Pausing stops a running login, leaving loginInitialized false
	/// so the next resume restarts it.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if(paused == false) {
			DateTime currentTime = DateTime.Now;
			TimeSpan span = currentTime.Subtract(loginTime);
			
			if(loginInitialized == false || (guest == false && span.TotalMinutes > 60)) {
				if(startedInit) {
					StartCoroutine("InitCoroutine");
				}
				
			} else {
				if(guest) {
					GeneratedPlugin.DebugLog("resuming from guest mode");
				}
			}
			
		} else {
			StopCoroutine("InitCoroutine");
		}
	}
	
	public void DoStatusDialog(string message) {
		DoStatusDialog(message, false);
	}
						
						
	/// <summary>
	/// Closes any open dialog, opens the plain or loading status dialog and restarts the timeout.
	/// The message is kept for the Cancel prompt, and an empty one adds no message entry.
	/// </summary>
	public void DoStatusDialog(string message, bool showProgressBar) {
		lastStatusMessage = message;
		statusDialogTimer = 0.0f;

		Dictionary<string, object> data = new Dictionary<string, object>();

		if (!string.IsNullOrEmpty(message)) {
			data.Add("message", message);
		}
				
		CloseDialogs();

		if (showProgressBar) {
			statusDialogHandle = DialogManager.instance.DoDialog(instance.loadingDialogInstance, data);
		} else {
			statusDialogHandle = DialogManager.instance.DoDialog(instance.statusDialogInstance, data);
		}
		
		doingStatusDialog = true;
	}

	public void UpdateLoadingBar(float pct) {
		DialogManager.instance.UpdateLoadingBar(statusDialogHandle, pct);
	}
	
	bool errored = false;
	int errorCount = 0;
	
	/// <summary>
	/// Per-frame work for InitCoroutine: a pending errored flag kills the step again. The timer
	/// counts only while dialogHandle is zero, so a status dialog shown longer than timeOut becomes
	/// a Cancel prompt that leads to KillError.
	/// </summary>
	void UpdateCurrentLogin() {
		if(errored) {
			currentLoginObject.Kill();
			errored = false;
		}
		
		if(dialogHandle == 0) {
			statusDialogTimer += Time.deltaTime;
		}
		
		if(doingStatusDialog && statusDialogTimer > timeOut) {
			CloseDialogs();
			statusDialogHandle = DialogManager.instance.DoOneButtonDialog(
									string.Empty, 
									lastStatusMessage, 
									KillCallback, "Cancel"
			);
			doingStatusDialog = false;
			statusDialogTimer = 0.0f;
	    }
	}
	
	void KillCallback(MUIElement unused) {
		KillError();
	}
	
    /// <summary>
    /// Stops the current step, marks it errored and offers to retry it via ContinueCallback or to
    /// open the guest dialog.
    /// </summary>
    public void KillError() {
        statusDialogTimer = 0.0f;
		CloseDialogs();

		currentLoginObject.Kill();
		
		errored = true;
		
		dialogHandle = DialogManager.instance.DoTwoButtonDialog(
			Util.GetLocalizedString(SmallAssets.login_notconnected_question), 
			Util.GetLocalizedString(SmallAssets.login_notconnected_message), 
			ContinueCallback, Util.GetLocalizedString(SmallAssets.login_notconnected_continue),
			GuestConfirmDialog, Util.GetLocalizedString(SmallAssets.login_notconnected_cancel)
		);
    }
	
	/// <summary>
	/// Within one step, the first two calls restart it at once; the third shows the retry-or-guest
	/// prompt and marks the step to be killed.
	/// </summary>
	public void Error() {
		doingStatusDialog = false;
		CloseDialogs();
		
		errorCount++;
		if(errorCount >= 3) {
			errored = true;
			
			dialogHandle = DialogManager.instance.DoTwoButtonDialog(
				Util.GetLocalizedString(SmallAssets.login_notconnected_question), 
				Util.GetLocalizedString(SmallAssets.login_notconnected_message), 
				ContinueCallback, 
				Util.GetLocalizedString(SmallAssets.login_notconnected_continue),
				GuestConfirmDialog, 
				Util.GetLocalizedString(SmallAssets.login_notconnected_cancel)
			);
		} else {
			currentLoginObject.LoginInit();
		}
	}
	
	void ContinueCallback(MUIElement unused) {
		CloseDialogs();
		
		currentLoginObject.LoginInit();
		errorCount = 0;
	}
	
	public void GuestConfirmDialog(MUIElement unused) {
		GeneratedPlugin.DebugLog("GuestConfirmDialog");
		
		// must kill stuff first so that other state vars (doingStatusDialog) are correct
		currentLoginObject.Kill();
		CloseDialogs();
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("ok_button", new MUIButton.ButtonReplacementData(ContinueCallback, null));
		data.Add("cancel_button", new MUIButton.ButtonReplacementData(CancelLoginCallback, null));
		
		dialogHandle = DialogManager.instance.DoDialog(instance.guestDialogInstance, data);
	}
	
	/// <summary>
	/// Setting failed stops InitCoroutine on its next poll and puts the game in guest mode.
	/// </summary>
	void CancelLoginCallback(MUIElement unused) {
		InboxManager.instance.RegisterPush();
		
		failed = true;
	}
	
	public void DoDialog(Transform dialogPrefabInstance, Dictionary<string, object> data) {
		DialogManager.instance.CloseDialog(dialogHandle);
		dialogHandle = DialogManager.instance.DoDialog(dialogPrefabInstance, data);
	}
	
	public void CloseDialogs() { 
		DialogManager.instance.CloseDialog(dialogHandle);
		DialogManager.instance.CloseDialog(statusDialogHandle);
		dialogHandle = 0;
		statusDialogHandle = 0;
	}
}
