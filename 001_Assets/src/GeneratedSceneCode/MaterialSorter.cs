/*
 * Gives this renderer its own material instance and sets that instance's render queue.
 */
using UnityEngine;

public class MaterialSorter : MonoBehaviour
{
    public int renderQueue = 3001;

    void Awake()
    {
        Renderer r = (Renderer)GetComponent(typeof(Renderer));
        r.material.renderQueue = renderQueue;
    }
}
