/*
 * Base UI element that answers input events from the UI system with sounds and ranks itself
 * against other elements by depth. DoEvent plays a click or mouse-over sound picked by soundType:
 * a built-in clip held by MUISounds, one of this element's own clips, or a named sound event. The
 * inputFlags bits, read through isClickable and isDraggable, say which kinds of input the element
 * takes part in. Compare orders two elements by world z.
 */
using System;
using UnityEngine;

public class MUIElement : Replaceable
{
    // flags that determine what this ui element will interact with
    [Flags]
    public enum MUIInputFlags
    {
        Clickable = 1,
        Draggable = 2
    }

    // for UI sounds
    [HideInInspector]
    public MUISoundType soundType;
    [HideInInspector]
    public AudioClip onClickSound;
    [HideInInspector]
    public AudioClip onMouseOverSound;
    // for specifying sound events from the sound banks.
    [HideInInspector]
    public string onClickSoundEvent;
    [HideInInspector]
    public string onMouseOverSoundEvent;

    // The input flags determine whether this ui element will be considered with mouse events, drags, etc
    public MUIInputFlags inputFlags = MUIInputFlags.Clickable;    // MUIInputFlags enum
                                                                  // Helper methods for querying the flags
    public bool isClickable()
    {
        return ((inputFlags & MUIInputFlags.Clickable) != 0);
    }

    public bool isDraggable()
    {
        return ((inputFlags & MUIInputFlags.Draggable) != 0);
    }

    // MUISystem's callback interface
    public virtual bool DoEvent(MUIEvent ev)
    {
        // Only Click and NewMouseOver make a sound, and only for the three soundType values
        // tested; any other event or soundType plays nothing.
        switch (ev)
        {
            case MUIEvent.Click:
                if (soundType == MUISoundType.Default)
                {
                    MUISounds.instance.PlayUISound(MUISounds.instance.uiSelect);
                }
                else if (soundType == MUISoundType.Custom)
                {
                    MUISounds.instance.PlayUISound(onClickSound);
                }
                else if (soundType == MUISoundType.SoundEvent)
                {
                    MUISounds.instance.PlayUISoundEvent(onClickSoundEvent);
                }
                break;

            case MUIEvent.NewMouseOver:
                if (soundType == MUISoundType.Default)
                {
                    MUISounds.instance.PlayUISound(MUISounds.instance.uiMouseOver);
                }
                else if (soundType == MUISoundType.Custom)
                {
                    MUISounds.instance.PlayUISound(onMouseOverSound);
                }
                else if (soundType == MUISoundType.SoundEvent)
                {
                    MUISounds.instance.PlayUISoundEvent(onMouseOverSoundEvent);
                }
                break;
        }
        // Every path ends here with false; overriding classes can return something else.
        return false;
    }

    /// <summary>
    /// Orders by world-space z: 0 when equal, 1 when this element's z is larger, -1 otherwise; e.g.
    /// z 2 against z 1 gives 1.
    /// </summary>
    public int Compare(MUIElement otherElem)
    {
        float zMine = transform.position.z;
        float zOther = otherElem.transform.position.z;
        if (zMine == zOther)
            return 0;
        else if (zMine > zOther)
            return 1;
		return -1;
    }
}
