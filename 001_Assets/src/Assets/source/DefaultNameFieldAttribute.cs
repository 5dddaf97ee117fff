using System;

// Editor marker: the field the editor shows as an entry's name. No effect at runtime.
[AttributeUsage(AttributeTargets.Field)]
public class DefaultNameFieldAttribute : Attribute
{
    public DefaultNameFieldAttribute() { }
}
