using UnityEngine;

// base of everything that Util.DoReplacements can fill in by key
public class Replaceable : MonoBehaviour
{
    public string replacementKey = string.Empty;

    // data the filled-in element carries for its callbacks (a list row's entry, a list's entry refs)
    [HideInInspector]
    public object customData;

    public virtual void Start()
    {
    }

    public virtual void Replace(string keyIn, object replacement)
    {
    }
}
