using UnityEngine;

public class MUIButton : MUIElement
{
    // the value Util.DoReplacements hands a button: its click callback and the data it carries
    public class ButtonReplacementData
    {
        public MUICallback callback;
        public object customData;

        public ButtonReplacementData(MUICallback callbackIn) : this(callbackIn, null)
        {
        }

        public ButtonReplacementData(MUICallback callbackIn, object customDataIn)
        {
            callback = callbackIn;
            customData = customDataIn;
        }
    }

    public bool isInDisabledState;

    MUICallback clickCallback;
    bool isHovered;
    bool isPressed;

    public override void Start()
    {
        base.Start();
        UpdateButtonMode();
    }

    public void SetClickCallback(MUICallback callback)
    {
        clickCallback = callback;
    }

    public override bool DoEvent(MUIEvent ev)
    {
        if (isInDisabledState)
        {
            return false;
        }

        string oldMode = GetButtonModeName();
        switch (ev)
        {
            case MUIEvent.MouseOver:
                isHovered = true;
                break;
            case MUIEvent.MouseLeave:
                isHovered = false;
                isPressed = false;
                break;
            case MUIEvent.MouseDown:
                isPressed = true;
                break;
            case MUIEvent.MouseUp:
                isPressed = false;
                break;
        }
        if (GetButtonModeName() != oldMode)
        {
            UpdateButtonMode();
        }

        bool consumed = base.DoEvent(ev);
        if (ev == MUIEvent.Click && clickCallback != null)
        {
            clickCallback(this);
        }
        return consumed;
    }

    public override void Replace(string keyIn, object replacement)
    {
        base.Replace(keyIn, replacement);
        ButtonReplacementData data = replacement as ButtonReplacementData;
        if (data != null && string.Equals(replacementKey, keyIn))
        {
            SetClickCallback(data.callback);
            customData = data.customData;
        }
    }

    // the look of the current state; subclasses show it
    protected virtual void UpdateButtonMode()
    {
    }

    // the MUISimpleButtonStyle field for the current state
    public string GetButtonModeName()
    {
        if (isInDisabledState)
        {
            return "Disabled";
        }
        if (isPressed)
        {
            return "Active";
        }
        if (isHovered)
        {
            return "Hover";
        }
        return "Normal";
    }
}
