using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one pre-instantiated copy of each dialog prefab. Every dialog of a given type reuses that
/// copy and differs only by its replacement data, which is reapplied each time it opens.
/// </summary>
public class DialogManager : DialogManagerBase
{
    public static DialogManager instance => Singleton<DialogManager>.instance;

    /** prefab for a dialog that is a message on the top */
    public Transform StatusDialogPrefab = null;
    internal Transform StatusDialogPrefabInstance = null;

    /** prefab for a dialog with one button */
    public Transform OneButtonDialogPrefab = null;
    internal Transform OneButtonDialogPrefabInstance = null;

    /** prefab for a dialog with two buttons */
    public Transform TwoButtonDialogPrefab = null;
    internal Transform TwoButtonDialogPrefabInstance = null;

    /** prefab for a loading dialog*/
    public Transform LoadingDialogPrefab = null;
    internal Transform LoadingDialogPrefabInstance = null;

    /**check that this is only inited once*/
    private bool isInitialized = false;

    /// <summary>
    /// The copy is parented under the manager and hidden until a dialog shows it.
    /// </summary>
    private Transform HookUpPrefab(Transform prefab)
    {
        Transform tr = GameObject.Instantiate(prefab) as Transform;
        tr.parent = transform;
        Util.SetActive(tr.gameObject, false);
        return tr;
    }

    /// <summary>
    /// Prefabs left unset keep a null instance.
    /// </summary>
    public void Init()
    {
        if (isInitialized)
        {
            return;
        }

        if (StatusDialogPrefab != null)
        {
            StatusDialogPrefabInstance = HookUpPrefab(StatusDialogPrefab);
        }

        if (OneButtonDialogPrefab != null)
        {
            OneButtonDialogPrefabInstance = HookUpPrefab(OneButtonDialogPrefab);
        }

        if (TwoButtonDialogPrefab != null)
        {
            TwoButtonDialogPrefabInstance = HookUpPrefab(TwoButtonDialogPrefab);
        }

        if (LoadingDialogPrefab != null)
        {
            LoadingDialogPrefabInstance = HookUpPrefab(LoadingDialogPrefab);
        }

        // Set only after every instance exists, so a repeat call cannot create duplicates.
        isInitialized = true;
    }


    public int DoLoadingDialog(string message)
    {
        Dictionary<string, object> replacementData = new Dictionary<string, object>();
        replacementData["message"] = message;
        return DoDialog(LoadingDialogPrefabInstance, replacementData);
    }

    /** log a dialog that is a message on top
    * 
    * @param message the message to display
    */
    public int DoStatusDialog(string message)
    {
        Dictionary<string, object> replacementData = new Dictionary<string, object>();
        replacementData["message"] = message;
        return DoDialog(StatusDialogPrefabInstance, replacementData);
    }

    /// <summary>
    /// No callback, and "OK" as the button text.
    /// </summary>
    public int DoOneButtonDialog(string message, string title) => DoOneButtonDialog(message, title, null, "OK");

    /** log a dialog that is a message on top with a close button
    * 
    * @param message the message to display
    * @param okayButtonText the text to display on the okay button
    * @param dialogOKCallback the call functiont o func(MUIElement element) here to call when the okay button gets called
    */
    public int DoOneButtonDialog(string message, string title, MUICallback dialogOKCallback)
    {
        return DoOneButtonDialog(message, title, dialogOKCallback, "OK");
    }

    /** log a dialog that is a message on top with a close button
    * 
    * @param message the message to display
    * @param okayButtonText the text to display on the okay button
    * @param dialogOKCallback the call functiont o func(MUIElement element) here to call when the okay button gets called
    */
    public int DoOneButtonDialog(string message, string title, MUICallback dialogOKCallback, string okayButtonText)
    {
        Dictionary<string, object> replacementData = new Dictionary<string, object>();
        replacementData["message"] = message;
        replacementData["title"] = title;
        replacementData["ok_button"] = new MUIButton.ButtonReplacementData(dialogOKCallback);
        replacementData["okbuttontext"] = okayButtonText;
        return DoDialog(OneButtonDialogPrefabInstance, replacementData);
    }

    /** log a dialog that is a message on top with two close button
     * 
     * @param message the message to display
     * @param okayButtonText the text to display on the okay button
     * @param dialogOKCallback the call functiont o func(MUIElement element) here to call when the okay button gets called
     */
    public int DoTwoButtonDialog(string message, string title, MUICallback dialogOKCallback)
    {
        // Cancel gets no callback of its own. Its button still closes the dialog through the
        // wrapping done in DoReplacementsDialog.
        return DoTwoButtonDialog(message, title, dialogOKCallback, "OK", null, "Cancel");
    }

    /** log a dialog that is a message on top with two close button
     * 
     * @param message the message to display
     * @param okayButtonText the text to display on the okay button
     * @param dialogOKCallback the call functiont o func(MUIElement element) here to call when the okay button gets called
     * @param cancelButtonText the text to display on the cancel button
     * @param dialogCanceledCallback the call functiont o func(MUIElement element) here to call when the canceled button gets called
     */
    public int DoTwoButtonDialog(string message, string title, MUICallback dialogOKCallback, string okayButtonText, MUICallback dialogCanceledCallback, string cancelButtonText)
    {
        Dictionary<string, object> replacementData = new Dictionary<string, object>();
        replacementData["message"] = message;
        replacementData["title"] = title;
        replacementData["ok_button"] = new MUIButton.ButtonReplacementData(dialogOKCallback);
        replacementData["okbuttontext"] = okayButtonText;
        replacementData["cancel_button"] = new MUIButton.ButtonReplacementData(dialogCanceledCallback);
        replacementData["cancelbuttontext"] = cancelButtonText;
        return DoDialog(TwoButtonDialogPrefabInstance, replacementData);
    }

    /// <summary>
    /// Yields once per frame until no dialog is active. WaitForDialog lets a caller yield on it.
    /// </summary>
    IEnumerator DialogWaiter()
    {
        while (activeDialog != null)
        {
            yield return 0;
        }
    }

    public Coroutine WaitForDialog()
    {
        return StartCoroutine(DialogWaiter());
    }

    /// <summary>
    /// Each frame, when nothing is showing, the most recently queued dialog is opened.
    /// </summary>
    void Update()
    {
        Refresh();
    }
}

public class DialogData
{
    public Transform transform;

    /// <summary>
    /// -1 until DoDialog assigns a positive id.
    /// </summary>
    public int id = -1;

    public Dictionary<string, object> replacementData;
    public AnimationState animState;
    public Animation animation;
}

/// <summary>
/// At most one dialog is active at a time. Others wait in dialogList, where the end of the list is
/// the most recent, so dialogs reopen last-in, first-out.
/// </summary>
public class DialogManagerBase : MonoBehaviour
{
    /// <summary>
    /// When the queue grows past this, the oldest entry at index 0 is dropped.
    /// </summary>
    const int MAX_NUMBER_OF_DIALOGS = 20;

    #region data
    protected DialogData activeDialog = null;
    List<DialogData> dialogList = new List<DialogData>();
    #endregion

    #region delgatecalls
    /// <summary>
    /// Static, so ids are unique across every manager instance and start at 1.
    /// </summary>
    static int lastId = 0;

    /// <summary>
    /// An active dialog closes for good and the next queued one opens on the next Refresh. A queued
    /// one is only removed from the queue. An unknown id does nothing.
    /// </summary>
    public void CloseDialog(int id)
    {
        if (activeDialog != null && activeDialog.id == id)
        {
            CloseDialog(true);
        }
        else
        {
            for (int i = 0; i < dialogList.Count; ++i)
            {
                if (dialogList[i].id == id)
                {
                    dialogList.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The active dialog is pushed to the end and then moved to the front. Example: queue [A,B]
    /// with C active becomes [C,A,B], and Refresh opens B.
    /// </summary>
    public void SendDialogToBack()
    {
        CloseDialog(false);
        if (dialogList.Count > 0)
        {
            dialogList.Insert(0, dialogList[dialogList.Count - 1]);
            dialogList.RemoveAt(dialogList.Count - 1);
        }
        Refresh();
    }

    public int DoDialog(Transform prefabInstance, Dictionary<string, object> data)
    {
        // The dialog being shown is queued rather than discarded, so it returns once the new one
        // closes.
        CloseDialog(false);
        // Keeps ids positive. Example: a lastId of 0 gives 1, and int.MaxValue wraps to
        // int.MinValue, which Max turns back into 1.
        int id = Mathf.Max(1, lastId + 1);

        DialogData dialogD = new DialogData();
        dialogD.transform = prefabInstance;
        dialogD.replacementData = data;
        dialogD.id = id;

        OpenDialog(dialogD);
        lastId = id;
        return id;
    }

    public void UpdateLoadingBar(int id, float pct)
    {
        if (activeDialog == null)
        {
            return;
        }

        // Only the active dialog's bar moves. Updates sent to a queued dialog are dropped.
        pct = Mathf.Clamp01(pct);
        if (activeDialog.id == id && activeDialog.animState != null)
        {
            activeDialog.animState.normalizedTime = pct;
        }
    }

    public float GetLoadingBarProgress(int id)
    {
        if (activeDialog != null && activeDialog.id == id && activeDialog.animState != null)
        {
            return Mathf.Clamp01(activeDialog.animState.normalizedTime);
        }

        // 0 is returned for an unknown or queued id, or for a dialog with no loading bar.
        return 0f;
    }

    public void UpdateDialogData(int id, string key, object val)
    {
        if (activeDialog == null)
        {
            return;
        }

        if (activeDialog.id == id)
        {
            activeDialog.replacementData[key] = val;
            // The active dialog is redrawn at once. For a queued dialog only its data changes, and
            // that data is applied when OpenDialog shows it again.
            DoReplacementsDialog(activeDialog.transform, activeDialog.replacementData);
        }
        else
        {
            for (int i = 0; i < dialogList.Count; ++i)
            {
                if (dialogList[i].id == id)
                {
                    dialogList[i].replacementData[key] = val;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// With false the dialog goes back on the queue. With true it is dropped.
    /// </summary>
    public void CloseDialog(bool closeForever)
    {
        CloseDialog(activeDialog, closeForever);
        activeDialog = null;
    }
    #endregion

    #region logic
    public void Refresh()
    {
        if (activeDialog == null)
        {
            OpenNextDialog();
        }
    }

    void CloseDialog(DialogData dialog, bool closeForever)
    {
        if (dialog == null)
        {
            return;
        }

        if (!closeForever)
        {
            dialogList.Add(dialog);
            if (dialogList.Count > MAX_NUMBER_OF_DIALOGS)
            {
                dialogList.RemoveAt(0);
            }
        }

        Util.SetActive(dialog.transform.gameObject, false);
    }

    protected void OpenDialog(DialogData data)
    {
        Util.SetActive(data.transform.gameObject, true);
        DoReplacementsDialog(data.transform, data.replacementData);

        Animation[] anims = data.transform.GetComponentsInChildren<Animation>();
        for (int i = 0; i < anims.Length; ++i)
        {
            Replaceable replace = anims[i].GetComponent<Replaceable>();
            // Only the first Animation whose Replaceable key is "loading_bar" is used. Its
            // "LoadingBar" clip plays at speed 0, so progress comes only from normalizedTime set
            // by UpdateLoadingBar.
            if (replace != null && replace.replacementKey == "loading_bar")
            {
                data.animation = anims[i];
                data.animState = anims[i]["LoadingBar"];
                if (data.animState != null)
                {
                    data.animation.Play("LoadingBar");
                    data.animState.speed = 0;
                    data.animState.time = 0;
                }
                break;
            }
        }

        activeDialog = data;
    }

    protected void OpenNextDialog()
    {
        if (dialogList.Count > 0)
        {
            // The last entry is the most recently queued dialog.
            DialogData d = dialogList[dialogList.Count - 1];
            dialogList.Remove(d);
            OpenDialog(d);
        }
    }

    /// <summary>
    /// Wraps each button callback so a click closes the dialog for good, then runs the caller's
    /// callback if any, then opens the next queued dialog.
    /// </summary>
    public static void DoReplacementsDialog(Transform t, Dictionary<string, object> replacements)
    {
        foreach (var rep in replacements.Values)
        {
            // Exact type match, so subclasses of ButtonReplacementData are not wrapped.
            if (rep.GetType() == typeof(MUIButton.ButtonReplacementData))
            {
                MUIButton.ButtonReplacementData buttonReplacement = (MUIButton.ButtonReplacementData)rep;
                MUICallback mcc = buttonReplacement.callback;
                buttonReplacement.callback = delegate (MUIElement elem)
                {
                    DialogManager.instance.CloseDialog(true);
                    if (mcc != null)
                    {
                        mcc(elem);
                    }
                    DialogManager.instance.Refresh();
                };
            }
        }

        Util.DoReplacements(t, replacements);
    }
    #endregion

    public bool DialogActive()
    {
        return activeDialog != null;
    }
}
