/*
 * Real-currency store screen. While enabled it keeps its coin label current through
 * SimpleInventoryManager.CurrencyUpdated and fills its list from the real-currency store asset.
 * Back always returns to the in-game store.
 */
using UnityEngine;

public class GUIRealCurrencyStoreScreen : MonoBehaviour
{
    public static GUIRealCurrencyStoreScreen instance
    {
        get { return DisabledSingleton<GUIRealCurrencyStoreScreen>.instance; }
    }

    public BitmapTextRenderer coinsText;
    
    public MUIButton ButtonBack;

    // Use this for initialization
    protected void Start()
    {
        ButtonBack.SetClickCallback(this.OnBtnBackClicked);
    }

    public void OnEnable()
    {
        SimpleInventoryManager.CurrencyUpdated += CurrencyUpdated;
        // Filling the label right away shows the current balance before any event arrives.
        CurrencyUpdated();
        Analytics.Screen("Real Currency Store");
        MUIListFiller.Fill(gameObject, "assets/json/remotesync/real_currency_store_list.json.txt.asset");
    }

    public void OnDisable()
    {
        // Removed on disable so the handler is never attached twice after the screen is enabled
        // again.
        SimpleInventoryManager.CurrencyUpdated -= CurrencyUpdated;
    }

    private void CurrencyUpdated()
    {
        Util.DoReplacements(coinsText.transform, "details", InventoryManager.instance.GetBaseCurrency().ToString("N0"));
    }

    private void OnBtnBackClicked(MUIElement elem)
    {
        Util.SetActive(gameObject, false);
        // Back always opens the in-game store, however this screen was reached; that screen keeps
        // its own lastScreen for its Back button.
        Util.SetActive(GUIInGameCurrencyStoreScreen.instance.gameObject, true);
    }

}
