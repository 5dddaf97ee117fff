using UnityEngine;

/// <summary>
/// Shows the frame rate that QualityMonitor measures.
/// </summary>
public class SimpleFPSCounter : MonoBehaviour
{
    public BitmapTextRenderer fpsText;

    public void Update()
    {
        if (fpsText != null && QualityMonitor.instance != null)
        {
            fpsText.text = QualityMonitor.instance.fps.ToString("0") + " FPS";
        }
    }

    /// <summary>
    /// Keeps the counter in view when the UI camera is switched off: it moves in front of the main camera, onto its layer.
    /// </summary>
    public void AttachToCamera()
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }
        transform.parent = cam.transform;
        transform.localPosition = new Vector3(0f, 0f, cam.nearClipPlane + 1f);
        transform.localRotation = Quaternion.identity;
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = cam.gameObject.layer;
        }
    }
}
