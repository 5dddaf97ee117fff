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
    public bool isToggledOn;

    MUICallback clickCallback;
    bool isHovered;
    bool isPressed;
    string shownMode;

    public override void Start()
    {
        base.Start();
        ShowButtonMode();
    }

    // a state set from outside (isInDisabledState, isToggledOn) shows from the next frame on
    public void Update()
    {
        ShowButtonMode();
    }

    void ShowButtonMode()
    {
        string mode = GetButtonModeName();
        if (mode != shownMode)
        {
            shownMode = mode;
            UpdateButtonMode();
        }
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
        ShowButtonMode();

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
        string toggled = isToggledOn ? "ToggledOn" : string.Empty;
        if (isInDisabledState)
        {
            return toggled + "Disabled";
        }
        if (isPressed)
        {
            return toggled + "Active";
        }
        if (isHovered)
        {
            return toggled + "Hover";
        }
        return toggled + "Normal";
    }
}
