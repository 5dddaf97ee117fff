/*
 * Sets the light's shadow strength by rendering path: the authored strength under deferred
 * lighting, and forwardShadowStrength otherwise.
 */
using UnityEngine;

public class SunController : MonoBehaviour {

    float originalShadowStrength = 0;
    public float forwardShadowStrength = 0;

	void Start () {
        originalShadowStrength = light.shadowStrength;     	
	}

    /// <summary>
    /// Relies on Start having run; called before that, deferred lighting gets 0.
    /// </summary>
    internal void UpdateShadowStrength()
    {
        if (Camera.main.renderingPath == RenderingPath.DeferredLighting)
        {
            light.shadowStrength = originalShadowStrength;
        }
        else
        {
            light.shadowStrength = forwardShadowStrength;
        }
    }
}
