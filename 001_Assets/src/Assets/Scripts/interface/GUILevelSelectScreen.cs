/*
 * Level-select screen. Each time it is enabled it shows the total star count and fills its list
 * from the progression list asset. At Start it creates one hidden player-select dialog under
 * DialogManager, and Back returns to the main menu.
 */
using UnityEngine;

public class GUILevelSelectScreen : MonoBehaviour
{
    internal static GUILevelSelectScreen instance
    {
        get { return DisabledSingleton<GUILevelSelectScreen>.instance; }
    }

    public Transform playerSelectDialogPrefab;
    internal Transform playerSelectDialogInstance;

    public BitmapTextRenderer starCountText;
    
    public MUIButton ButtonBack;

    // Use this for initialization
    protected void Start()
    {
        // Created once and parented to DialogManager's transform, so the dialog sits outside this
        // screen and is not hidden when this screen is disabled.
        playerSelectDialogInstance = (Transform)Object.Instantiate(playerSelectDialogPrefab);
        playerSelectDialogInstance.parent = DialogManager.instance.transform;
        Util.SetActive(playerSelectDialogInstance.gameObject, false);
        
        ButtonBack.SetClickCallback(this.OnBtnBackClicked);
    }

    public void OnEnable()
    {
        starCountText.text = ProgressionManager.instance.GetTotalStars().ToString();
        MUIListFiller.Fill(gameObject, "assets/json/remotesync/progression_list.json.txt.asset");
    }

    private void OnBtnBackClicked(MUIElement elem)
    {
        Util.SetActive(gameObject, false);
        Util.SetActive(GUIMainScreen.instance.gameObject, true, false);
    }

}
