using UnityEngine;

/// <summary>
/// This script computes the FPS (frames/second).
/// </summary>

public class QualityMonitor :  MonoBehaviour
{

    public static QualityMonitor instance
    {
        get
        {
            return Singleton<QualityMonitor>.instance;
        }
    }

    // variables
    float updateInterval = 0.5f;
    double lastInterval;
    int frames = 0;
    internal float fps;

    /// <summary>
    /// On Start reset the frame counter
    /// </summary>
    public virtual void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    /// <summary>
    /// On Update compute calculations
    /// </summary>
    public virtual void Update()
    {
        // Only the object returned by instance counts frames; any other copy leaves its fps
        // unchanged.
        if (instance != this)
            return;
        frames++;
        double timeNow = Time.realtimeSinceStartup;
        // Averages over just over 0.5 s of unscaled real time. Example: 31 frames over 0.52 s give
        // about 59.6 fps.
        if (timeNow > lastInterval + updateInterval)
        {
            fps = (float)(frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;
        }
    }
}
