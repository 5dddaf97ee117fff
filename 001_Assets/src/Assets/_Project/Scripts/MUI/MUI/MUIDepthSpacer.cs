using UnityEngine;

// required by MUIList; the list itself sets its rows' depth (behind the list, so the list is hit first)
public class MUIDepthSpacer : MonoBehaviour
{
}
