/*
 * Scrolls two bump maps on this object's material at independent rates.
 */
using UnityEngine;

public class WaterScroller : MonoBehaviour
{
    public float scrollU1 = 0.1f;
    public float scrollV1 = 0.1f;

    public float scrollU2 = 0.1f;
    public float scrollV2 = 0.1f;

    void Update()
    {
        // Offsets wrap below 1: at Time.time 12 with rate 0.1, 1.2 becomes 0.2. A negative rate
        // gives negative remainders.
        float newXoffset1 = (Time.time * scrollU1) % 1.0f;
        float newYoffset1 = (Time.time * scrollV1) % 1.0f;
        gameObject.renderer.material.SetTextureOffset("_BumpMap", new Vector2(newXoffset1, newYoffset1));

        float newXoffset2 = (Time.time * scrollU2) % 1.0f;
        float newYoffset2 = (Time.time * scrollV2) % 1.0f;
        gameObject.renderer.material.SetTextureOffset("_BumpMap2", new Vector2(newXoffset2, newYoffset2));
    }
}
