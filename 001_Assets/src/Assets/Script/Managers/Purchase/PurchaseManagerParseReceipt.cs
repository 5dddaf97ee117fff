/*
 * A component whose Start is empty, so it adds no behavior.
 */
using UnityEngine;

public class PurchaseManagerParseReceipt : MonoBehaviour
{
	void Start()
    {
	}
}
