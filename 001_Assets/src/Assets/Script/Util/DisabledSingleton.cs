using UnityEngine;

/*
Enable a singleton for a object that is not enabled

*/
public class DisabledSingleton<T> where T : Component
{
    static T sInstance;

    /// <summary>
    /// Gets the instance of this singleton, but only if there is one instance of it in the scene. Otherwise it reports an error.
    /// </summary>
    public static T instance 
    {
        get 
        {
            if (sInstance == null)
            {
                // Ok, so there's no instance ready. Lets look for one
                if (ParentOfDisabled.instance != null)
                {
                    // includeInactive is true, so disabled components are found.
                    Component[] comps = ParentOfDisabled.instance.GetComponentsInChildren(typeof(T), true);
                    // With zero or several matches sInstance stays null, so the next access
                    // searches again.
                    if (comps.Length != 1)
                    {
                        GeneratedPlugin.DebugLogError("expecting there to be 1 " + typeof(T) + " singleton, found " + comps.Length + " instead");
                    }
                    else
                    {
                        sInstance = comps[0] as T;
                    }
                }
                else
                {
                    GeneratedPlugin.DebugLogWarning("ParentOfDisabled.instance was null?");
                }
            }
            return sInstance;
        }
        set
        {
            // Assigning null clears the cache and forces a new search.
            sInstance = value;
        }
    }
}
