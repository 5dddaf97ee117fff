/*
 * Soft-currency store screen. While it is enabled it listens to
 * SimpleInventoryManager.CurrencyUpdated to keep the coin label current, and it fills its list
 * from a store JSON asset. lastScreen holds the screen it replaced so Back can bring that screen
 * back; the coins button moves on to the real-currency store.
 */
using UnityEngine;

public class GUIInGameCurrencyStoreScreen : MonoBehaviour
{
    internal static GUIInGameCurrencyStoreScreen instance
    {
        get { return DisabledSingleton<GUIInGameCurrencyStoreScreen>.instance; }
    }

    public BitmapTextRenderer coinsText;

    public MUIButton ButtonBack;
    public MUIButton ButtonCoins;

    internal GameObject lastScreen=null;

    // Use this for initialization
    protected void Start()
    {
        ButtonBack.SetClickCallback(this.OnBtnBackClicked);
        ButtonCoins.SetClickCallback(this.OnBtnCoinsClicked);
    }

    public void OnEnable()
    {
        SimpleInventoryManager.CurrencyUpdated += CurrencyUpdated;
        // Called once right away so the label is correct before any currency event arrives.
        CurrencyUpdated();
        Analytics.Screen("In-Game Store");
        MUIListFiller.Fill(gameObject, "assets/json/remotesync/store_list.json.txt.asset");
    }

    public void OnDisable()
    {
        // Removing the handler on disable stops updates while the store is hidden and stops a
        // second copy being added on the next enable.
        SimpleInventoryManager.CurrencyUpdated -= CurrencyUpdated;
    }

    private void CurrencyUpdated()
    {
        Util.DoReplacements(coinsText.transform, "details", InventoryManager.instance.GetBaseCurrency().ToString("N0"));
    }


    /// <summary>
    /// With on true this shows the store and hides curScreen; with false it does the reverse.
    /// lastScreen is overwritten either way, including with null.
    /// </summary>
    public void SetEnabled( bool on, GameObject curScreen)
    {
        Util.SetActive( gameObject, on);

        lastScreen = curScreen;
        if( lastScreen!=null)
        {
            Util.SetActive( lastScreen.gameObject, !on, false);
        }
    }

    private void OnBtnBackClicked(MUIElement elem)
    {
        Util.SetActive(gameObject, false);
        if (lastScreen != null)
        {
            GeneratedPlugin.DebugLog("should be going back to last screen");
            Util.SetActive(lastScreen.gameObject, true, false);
        }

        lastScreen = null;
    }

    /// <summary>
    /// lastScreen is kept, so when the real store's Back button re-enables this screen, its own
    /// Back still returns to the first screen.
    /// </summary>
    public void OnBtnCoinsClicked(MUIElement elem)
    {
        Util.SetActive(gameObject, false);
        Util.SetActive(GUIRealCurrencyStoreScreen.instance.gameObject, true);
    }

}
