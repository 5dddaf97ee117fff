/// <summary>
/// Same shape as MUICallback, kept as a distinct type for drag ends.
/// </summary>
public delegate void MUIDragEndCallback(MUIElement element);
