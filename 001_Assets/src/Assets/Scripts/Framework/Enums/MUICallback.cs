/// <summary>
/// Handler receiving one MUIElement; the callbacks shown here read its customData.
/// </summary>
public delegate void MUICallback(MUIElement element);
