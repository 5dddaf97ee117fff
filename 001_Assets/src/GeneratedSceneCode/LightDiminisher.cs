/*
 * Fades this light by its distance from the main camera.
 */
using UnityEngine;

public class LightDiminisher : MonoBehaviour
{
    float intensity = 0;

    public float startFadeDistance = 10.0f;
    public float endFadeDistance = 40.0f;

    void Start()
    {
        // Captures the authored intensity once, so the fade scales from it.
        intensity = light.intensity;    
    }

    void Update()
    {
        if (Camera.main == null)
        {
            return;
        }

        float dist = (Camera.main.transform.position - transform.position).magnitude;

        if (dist >= endFadeDistance)
        {
            light.enabled = false;
            return;
        }

        if (dist <= startFadeDistance)
        {
            light.enabled = true;
            light.intensity = intensity;
            return;
        }

        light.enabled = true;
        // Uses a linear fade: with distances 10 and 40, a camera 25 away gives half intensity. The
        // returns above mean equal distances never divide by zero.
        light.intensity = intensity * (endFadeDistance - dist) / (endFadeDistance - startFadeDistance);
    }
}
