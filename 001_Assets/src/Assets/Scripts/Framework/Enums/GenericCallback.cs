/// <summary>
/// Callback taking any number of untyped arguments, packed into one object array.
/// </summary>
public delegate void GenericCallback(params object[] list);
