/*
 * Tests the dialog manager once the master object is initialized. It shows a status dialog for
 * three seconds, closes it by id, then opens eight one-button and two-button dialogs whose buttons
 * only log.
 */
using System.Collections;
using UnityEngine;

public class DialogTester : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(TestDialogs());
    }

    private IEnumerator TestDialogs()
    {
        // Yields once per frame until MasterObject reports that it is initialized.
        while (!MasterObject.initialized)
        {
            yield return 0;
        }

        int id = DialogManager.instance.DoStatusDialog("Status test");

        yield return new WaitForSeconds(3);

        DialogManager.instance.CloseDialog(id);

        // Each new dialog pushes the open one back into the queue, so the dialogs stack up instead
        // of being discarded.
        for (int i = 0; i < 2; ++i)
        {
            DialogManager.instance.DoOneButtonDialog("Solo one button", "One", OneButtonOk);
            DialogManager.instance.DoOneButtonDialog("Custom one button", "One", OneButtonOk, "OKAAY");
            DialogManager.instance.DoTwoButtonDialog("two button", "two", TwoButtonOk);
            DialogManager.instance.DoTwoButtonDialog("two button", "two", TwoButtonOk, "OKK", TwoButtonCancel, "NOOO");
        }
    }

    private void OneButtonOk(MUIElement element)
    {
        GeneratedPlugin.DebugLog("OneButtonOk");
    }
    private void TwoButtonOk(MUIElement element)
    {
        GeneratedPlugin.DebugLog("TwoButtonOk");
    }
    private void TwoButtonCancel(MUIElement element)
    {
        GeneratedPlugin.DebugLog("TwoButtonCancel");
    }
}
