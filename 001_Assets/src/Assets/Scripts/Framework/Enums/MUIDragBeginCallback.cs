/// <summary>
/// Same shape as MUICallback, kept as a distinct type for drag starts.
/// </summary>
public delegate void MUIDragBeginCallback(MUIElement element);
