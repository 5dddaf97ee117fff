using UnityEngine;

// an option slider: shows the setting on the MUISlider of its object and stores what the player drags
[RequireComponent(typeof(MUISlider))]
public abstract class SliderBase : MonoBehaviour
{
    private MUISlider slider;

    public abstract float GetSliderValue();

    public abstract void OnSliderUpdated(float val);

    protected void OnEnable()
    {
        if (slider == null)
        {
            slider = GetComponent<MUISlider>();
        }
        slider.SetSlidingCallback(null);
        slider.SetScrollValue(GetSliderValue());
        slider.SetSlidingCallback(SliderMoved);
    }

    private void SliderMoved(MUIElement element)
    {
        OnSliderUpdated(slider.GetScrollValue());
    }
}
