using UnityEngine;

// The asset bundle loader that BundleManagerDebug points at; this build loads no bundles.
public class BundleManager : MonoBehaviour
{
}
