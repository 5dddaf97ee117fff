/*
 * Marks the object whose children DisabledSingleton searches, inactive children included.
 */
using UnityEngine;

public class ParentOfDisabled : MonoBehaviour
{
    public static ParentOfDisabled instance
    {
        get
        {
            return Singleton<ParentOfDisabled>.instance;
        }
    }
}
