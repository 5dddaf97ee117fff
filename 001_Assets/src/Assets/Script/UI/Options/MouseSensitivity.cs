/*
 * Maps the slider's 0..1 range linearly onto a sensitivity of 0.1..1, stored in PlayerPrefs under
 * "Mouse Sensitivity".
 */
using UnityEngine;

public class MouseSensitivity : SliderBase
{
    private float maxSensitivity = 1f;
    private float minSensitivity = 0.1f;

    public override float GetSliderValue()
    {
        float sens = PlayerPrefs.GetFloat("Mouse Sensitivity", InputEx.defaultSensitivity);
        // Example: a stored value of 0.55 gives (0.55 - 0.1) / 0.9 = 0.5.
        return (sens - minSensitivity) / (maxSensitivity - minSensitivity);
    }

    public override void OnSliderUpdated(float val)
    {
        // Clamping keeps the saved value within 0.1..1 even if the slider passes a value outside
        // 0..1.
        float sens = Mathf.Clamp01(val);

        sens = Mathf.Lerp(minSensitivity, maxSensitivity, sens);

        PlayerPrefs.SetFloat("Mouse Sensitivity", sens);

        InputEx.SetSensitivity();
    }
}
