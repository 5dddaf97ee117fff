using System;

// Editor marker: the type of asset or entry a field refers to. No effect at runtime.
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = true)]
public class RequireTypeAttribute : Attribute
{
    public Type type;

    public RequireTypeAttribute(Type typeIn)
    {
        type = typeIn;
    }
}
