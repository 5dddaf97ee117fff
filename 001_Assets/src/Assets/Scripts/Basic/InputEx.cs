/*
 * Wraps Unity input so that touches, the mouse, virtual on-screen sticks and scripted button or
 * key presses are all read through one static API. UpdateInput runs at most once per frame,
 * started by the first query that needs it. It resets per-frame flags, fills a five-slot touch
 * array from multitouch or from the mouse, and lets touches that began inside a VirtualStick's
 * bounds drive that stick. It then picks the first remaining touch to stand in for mouse button 0,
 * and UI systems may consume that touch, which moves the choice to a later one. Callers inject
 * presses with the Send methods and hide keys, the wheel or the mouse with the Consume methods,
 * which last until the next frame's update.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Settings and per-frame state of an on-screen stick whose value replaces the Unity axes named by
/// xAxis and yAxis.
/// </summary>
public class VirtualStick
{
    /// <summary>
    /// Screen rectangle a touch must begin in to drive this stick; in stationary mode it also
    /// defines the -1 to 1 range.
    /// </summary>
    public Rect bounds;
    /// <summary>
    /// Pixel distance from the touch-down point that maps to 1 on each axis when the stick is not
    /// stationary.
    /// </summary>
    public Vector2 size;
    public string xAxis;
    public string yAxis;
    public bool stationary;
    /// <summary>
    /// When set, stick values longer than 1 are normalized, so the reachable area is a circle
    /// instead of a square.
    /// </summary>
    public bool roundCorners;

    /// <summary>
    /// Rewritten by UpdateInput every frame. active is true only while a touch drives the stick,
    /// center follows the touch-down point for non-stationary sticks, and curPosition is the value
    /// GetAxis returns.
    /// </summary>
    public bool active;
    public Vector2 center;
    public Vector2 curPosition;
}

public class InputEx : MonoBehaviour
{
    /// <summary>
    /// Number of touch slots; fingers whose id reaches this number are ignored.
    /// </summary>
    public const int MAX_TOUCHES = 5;
    
    /// <summary>
    /// Indexed by finger id on multitouch devices; otherwise slot 0 mirrors the mouse.
    /// </summary>
    static TouchInfo[] touches = new TouchInfo[MAX_TOUCHES];
    static List<VirtualStick> sticks = new List<VirtualStick>();

    /// <summary>
    /// Scripted input: the Down and Up lists last one update, while the Pressed lists persist until
    /// the matching Send...Up call or ClearButton.
    /// </summary>
    static List<string> overrideButtonsDown = new List<string>();
    static List<string> overrideButtonsUp = new List<string>();
    static List<string> overrideButtonsPressed = new List<string>();
    static List<KeyCode> overrideKeysDown = new List<KeyCode>();
    static List<KeyCode> overrideKeysUp = new List<KeyCode>();
    static List<KeyCode> overrideKeysPressed = new List<KeyCode>();
    /// <summary>
    /// KeyCode names that inputString strips from the typed text this frame.
    /// </summary>
    static List<string> keysConsumed = new List<string>();

    /// <summary>
    /// Slot of the touch acting as mouse button 0, or -1 when there is none.
    /// </summary>
    static int activeTouch = -1;

    /// <summary>
    /// Position of the touch acting as mouse button 0, or of slot 0 when there is none.
    /// </summary>
    public static Vector3 mousePosition
    {
        get
        {
            UpdateInput();

            if(activeTouch > -1)
            {
                return touches[activeTouch].position;
            }
            else
            {
                return touches[0].position;
            }
        }
    }

    public static string inputString
    {
        get 
        { 
            UpdateInput();
            string input = Input.inputString;
            // Each consumed key cuts the text from its last occurrence to the end, so anything
            // typed after it in the same frame is dropped too. For example, input "xay" with "a"
            // consumed becomes "x".
            foreach(string key in keysConsumed)
            {
                int idx = input.LastIndexOf(key);
                if(idx != -1)
                {
                    //don't worry about other characters, this is getting hackish
                    input = input.Remove(idx);
                }
            }
            return input;
        }
    }

    /// <summary>
    /// (-1,-1) marks that no position has been recorded yet.
    /// </summary>
    static Vector2 lastMousePos = -Vector2.one;
    static bool lastCursorLocked = false;
    public static bool shooterCam = false;
    static bool freezeMousePos = false;
    static bool camTargetLocked = false;
    /// <summary>
    /// Pixels per unit of raw mouse axis while the cursor is locked; Awake replaces this with the
    /// value from SetSensitivity.
    /// </summary>
    public static float mouseSensitivity = 30f;
    /// <summary>
    /// Unity mouse position at the last left-button press, recorded in UpdateInput.
    /// </summary>
    internal static Vector3 mouseDownPos;

    /// <summary>
    /// Drops any scripted presses left over from before this component started.
    /// </summary>
    void Start()
    {
        ClearInput();
        focused = true;
    }

    public static void ClearInput()
    {
        overrideButtonsDown.Clear();
        overrideButtonsUp.Clear();
        overrideButtonsPressed.Clear();
        overrideKeysDown.Clear();
        overrideKeysUp.Clear();
        overrideKeysPressed.Clear();
    }

    /// <summary>
    /// When false, UpdateInput still resets per-frame state but reads no new mouse, touch or stick
    /// input.
    /// </summary>
    internal static bool bBrowserFocused = true;

    /// <summary>
    /// Set by OnApplicationFocus; while it is false, UpdateInput does nothing, so the previous
    /// frame's state remains.
    /// </summary>
    internal static bool focused = true;

    void OnApplicationFocus(bool focus)
    {
        focused = focus;
    }

    /// <summary>
    /// Can be called many times per frame; only the first call in a frame does any work.
    /// </summary>
    public static void UpdateInput()
    {
        if(lastUpdateFrame == Time.frameCount || !focused)
        {
            return;
        }

        lastUpdateFrame = Time.frameCount;

        mouseConsumed = false;
        wheelConsumed = false;

        keysConsumed.Clear();

        overrideButtonsDown.Clear();
        overrideButtonsUp.Clear();

        overrideKeysDown.Clear();
        overrideKeysUp.Clear();

        for(int i = 0; i < touches.Length; i++)
        {
            touches[i].down = false;
            touches[i].up = false;
            // A touch released last frame stays active through that frame so its up flag can be
            // read, and it is deactivated here on the next update.
            if(!touches[i].pressed)
            {
                touches[i].active = false;
            }
            touches[i].handled = false;
            touches[i].pressed = false;
        }

        if(!bBrowserFocused)
        {
            return;
        }

        // With a locked cursor, a shooter camera without a locked target pins the pointer to the
        // screen center. A frozen pointer, or the first frame after locking, reuses the last
        // recorded position.
        if(!Screen.lockCursor)
        {
            _mousePosition = Input.mousePosition;
        }
        else
        {
            if(shooterCam && !camTargetLocked)
            {
                _mousePosition = new Vector3(Screen.width/2f, Screen.height/2f,0);
            }
            else if(freezeMousePos || !lastCursorLocked)
            {
                if(lastMousePos != -Vector2.one)
                {
                    _mousePosition = lastMousePos;
                }
            }
        }

        // With a locked cursor, the virtual pointer moves by raw mouse motion times
        // mouseSensitivity, clamped to the screen. For example, a sensitivity of 30 and a Mouse X
        // of 0.5 move it 15 pixels right.
        if(!freezeMousePos)
        {
            if(!shooterCam || camTargetLocked)
            {
                if(Screen.lockCursor)
                {
                    _mousePosition.x = Mathf.Clamp(_mousePosition.x + mouseSensitivity * Input.GetAxisRaw("Mouse X"), 0f, Screen.width);
                    _mousePosition.y = Mathf.Clamp(_mousePosition.y + mouseSensitivity * Input.GetAxisRaw("Mouse Y"), 0f, Screen.height);
                }
            }
        }

        lastMousePos = _mousePosition;
        lastCursorLocked = Screen.lockCursor;

        if(Input.GetMouseButtonDown(0))
        {
            mouseDownPos = Input.mousePosition;
        }

        bool multiSupported = Input.multiTouchEnabled;

        if(multiSupported)
        {
            for(int i = 0; i < Input.touchCount; i++)
            {
                Touch input = Input.GetTouch(i);

                int id = input.fingerId;

                // Finger ids are used directly as slot indices, so ids of five or more are
                // skipped.
                if(id >= touches.Length)
                {
                    //minitouches may be created when using skin for screenshots
                    GeneratedPlugin.DebugLog("touches > "+touches.Length+"?!");
                    continue;
                }

                touches[id].position = input.position;
                touches[id].deltaPosition = input.deltaPosition;
                switch(input.phase)
                {
                    case TouchPhase.Began:
                        // A Began phase for a slot that is already pressed does not start a new
                        // press or move its down position.
                        if(!touches[id].pressed)
                        {
                            touches[id].down = true;
                            touches[id].pressed = true;
                            touches[id].active = true;
                            touches[id].downPosition = touches[id].position;
                        }
                        break;
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        touches[id].pressed = true;
                        touches[id].active = true;
                        break;
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        touches[id].pressed = false;
                        touches[id].up = true;
                        break;
                }
            }
        }
        else
        {
            // Without multitouch, the mouse drives slot 0. Its button states are read only while
            // the pointer is on screen, so presses outside the screen keep the reset values of
            // false.
            touches[0].position = new Vector2(_mousePosition.x, _mousePosition.y);
            if(!TouchOutOfBounds(touches[0].position))
            {
                touches[0].down = Input.GetMouseButtonDown(0);
                touches[0].pressed = Input.GetMouseButton(0);
                touches[0].up = Input.GetMouseButtonUp(0);
                if(touches[0].down)
                {
                    touches[0].downPosition = touches[0].position;
                }
            }
            // In mouse mode slot 0 stays active every frame, so it can always become the active
            // touch.
            touches[0].active = true;
        }

        // Sticks start each frame from their real axes, such as a gamepad, clamped to length 1;
        // touches below may then override them.
        for(int i = 0; i < sticks.Count; i++)
        {
            VirtualStick stick = sticks[i];
            float x =     Input.GetAxisRaw(stick.xAxis);
            float y =     Input.GetAxisRaw(stick.yAxis);

            stick.active = false;
            stick.curPosition = Vector3.ClampMagnitude(new Vector2(x, y), 1);
        }

        for(int i = 0; i < touches.Length; i++)
        {
            if(!touches[i].active)
            {
                continue;
            }
            if(touches[i].handled)
            {
                continue;
            }

            // A touch that began inside a stick's bounds is claimed by that stick, and every
            // overlapping stick containing that point is driven by it. Claimed touches cannot
            // become the mouse-button touch.
            for(int j = 0; j < sticks.Count; j++)
            {
                if(sticks[j].bounds.Contains(touches[i].downPosition))
                {
                    touches[i].handled = true;

                    if(touches[i].pressed)
                    {
                        Vector2 val = ComputeStickAxes(sticks[j], touches[i]);
                        sticks[j].curPosition = val;
                        sticks[j].active = true;
                        if(!sticks[j].stationary)
                        {
                            sticks[j].center = touches[i].downPosition;
                        }
                    }
                }
            }
        }

        // The first active touch not claimed by a stick acts as mouse button 0.
        activeTouch = -1;

        for(int i = 0; i < touches.Length; i++)
        {
            if(touches[i].active)
            {
                if(!touches[i].handled)
                {
                    activeTouch = i;
                    break;
                }
            }
        }

        //make sure anyone using touches inside these classes finishes updating right away
        GreenThrottleScreenManager.instance.CheckInput();
        if(MUISystem.instance != null)
        {
            MUISystem.instance.CheckInput();
        }

        // When a UI system consumed the mouse, the current touch is marked handled and the next
        // unclaimed active touch after it, if any, takes its place.
        if(mouseConsumed)
        {
            if(activeTouch > -1)
            {
                touches[activeTouch].handled = true;

                int start = activeTouch+1;
                activeTouch = -1;

                for(int i = start; i < touches.Length; i++)
                {
                    if(touches[i].active)
                    {
                        if(!touches[i].handled)
                        {
                            activeTouch = i;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stationary sticks map the touch position within the bounds to -1 to 1 per axis; for example,
    /// bounds x 100 and width 200 with touch x 250 give 2*150/200-1 = 0.5. Other sticks divide the
    /// offset from the touch-down point by size without clamping; for example, 25 pixels with size
    /// 50 gives 0.5.
    /// </summary>
    static Vector2 ComputeStickAxes(VirtualStick stick, TouchInfo touch)
    {
        Vector2 val;
        if(stick.stationary)
        {
            float x = touch.position.x - stick.bounds.x;
            float y = touch.position.y - stick.bounds.y;

            x = 2*x / stick.bounds.width - 1;
            y = 2*y / stick.bounds.height - 1;

            x = Mathf.Clamp(x, -1f, 1f);
            y = Mathf.Clamp(y, -1f, 1f);

            val = new Vector2(x, y);
        }
        else
        {
            float x = touch.position.x - touch.downPosition.x;
            float y = touch.position.y - touch.downPosition.y;

            val = new Vector2(x / stick.size.x, y / stick.size.y);
        }

        //if a gamepad is attached sometimes favor that
        if(Mathf.Abs(stick.curPosition.x) > Mathf.Abs(val.x))
        {
            // Reached when the real axis value set earlier this frame has the larger magnitude on
            // x; the y check below works the same way.
            val.x = stick.curPosition.x;
        }
        if(Mathf.Abs(stick.curPosition.y) > Mathf.Abs(val.y))
        {
            val.y = stick.curPosition.y;
        }


        if(val.sqrMagnitude > 1 && stick.roundCorners)
        {
            val.Normalize();
        }

        return val;
    }

    /// <summary>
    /// Positions exactly on a screen edge count as inside.
    /// </summary>
    static bool TouchOutOfBounds(Vector2 pos)
    {
        if(pos.x < 0 || pos.y < 0 || pos.x > Screen.width || pos.y > Screen.height)
        {
            return true;
        }

        return false;
    }

    
    public static void SetShooterCam(bool set)
    {
        shooterCam = set;
    }

    /// <summary>
    /// Keeps the virtual pointer still while the cursor is locked.
    /// </summary>
    public static void FreezeMousePosition(bool set)
    {
        freezeMousePos = set;
    }

    public static void SetCamTargetLocked(bool set)
    {
        camTargetLocked = set;
    }

    static Vector3 _mousePosition;
    static int lastUpdateFrame;
    static bool mouseConsumed = false;
    static bool wheelConsumed = false;

    /// <summary>
    /// Lasts until the next frame's UpdateInput; if it is set during the UI CheckInput calls, it
    /// takes effect in the same update.
    /// </summary>
    public static void ConsumeMouseButtons()
    {
        mouseConsumed = true;
    }

    public static void ConsumeMouseWheel()
    {
        wheelConsumed = true;
    }

    /// <summary>
    /// Moves only the virtual pointer, and the next update may overwrite it, for example from
    /// Input.mousePosition when the cursor is not locked.
    /// </summary>
    public static void CenterMouse()
    {
        _mousePosition = new Vector3(Screen.width/2f, Screen.height/2f, 0f);
    }

    /// <summary>
    /// Stores the KeyCode name and, when the name starts with a letter, the same name with its case
    /// flipped, so KeyCode.A consumes both "A" and "a" in inputString.
    /// </summary>
    public static void ConsumeKey(KeyCode keyCode)
    {
        string key = System.Convert.ToString(keyCode);
        if(!keysConsumed.Contains(key))
            keysConsumed.Add(key);
        if(System.Char.IsLetter(key[0]))
        {
            if(System.Char.IsLower(key[0]))
                key = key.ToUpper();
            else
                key = key.ToLower();

            if(!keysConsumed.Contains(key))
                keysConsumed.Add(key);
        }
    }

    /// <summary>
    /// Sending the same button twice has no extra effect. It reads as down until the next update
    /// and as held until SendButtonUp or ClearButton.
    /// </summary>
    public static void SendButtonDown(string button)
    {
        if(!overrideButtonsDown.Contains(button))
        {
            overrideButtonsDown.Add(button);
        }
        if(!overrideButtonsPressed.Contains(button))
        {
            overrideButtonsPressed.Add(button);
        }
    }

    /// <summary>
    /// The button reads as released until the next update; its down entry is not removed here.
    /// </summary>
    public static void SendButtonUp(string button)
    {
        overrideButtonsUp.Add(button);
        overrideButtonsPressed.Remove(button);
    }

    public static void SendKeyDown(KeyCode key)
    {
        if(!overrideKeysDown.Contains(key))
        {
            overrideKeysDown.Add(key);
        }
        if(!overrideKeysPressed.Contains(key))
        {
            overrideKeysPressed.Add(key);
        }
    }

    /// <summary>
    /// Unlike SendButtonUp, this also removes the key from the down list right away.
    /// </summary>
    public static void SendKeyUp(KeyCode key)
    {
        overrideKeysUp.Add(key);
        overrideKeysPressed.Remove(key);
        overrideKeysDown.Remove(key);
    }

    public static void ClearVirtualSticks()
    {
        sticks.Clear();
    }

    /// <summary>
    /// A consumed wheel reads 0 for "Mouse ScrollWheel". An axis bound to a virtual stick returns
    /// the first matching stick's value, and any other axis falls through to Unity.
    /// </summary>
    public static float GetAxis(string axisName) 
    {
        UpdateInput();

        if(wheelConsumed)
        {
            if(axisName == "Mouse ScrollWheel")
            {
                return 0;
            }
        }

        for(int i = 0; i < sticks.Count; i++)
        {
            if(axisName == sticks[i].xAxis)
            {
                return sticks[i].curPosition.x;
            }
            if(axisName == sticks[i].yAxis)
            {
                return sticks[i].curPosition.y;
            }
        }

        return Input.GetAxis(axisName);
    }

    public static float GetAxisRaw(string axisName) 
    {
        UpdateInput();

        if(wheelConsumed)
        {
            if(axisName == "Mouse ScrollWheel")
            {
                return 0;
            }
        }

        for(int i = 0; i < sticks.Count; i++)
        {
            if(axisName == sticks[i].xAxis)
            {
                return sticks[i].curPosition.x;
            }
            if(axisName == sticks[i].yAxis)
            {
                return sticks[i].curPosition.y;
            }
        }
        return Input.GetAxisRaw(axisName);
    }

    /// <summary>
    /// Scripted presses win over Unity's state. Unlike the axis and mouse getters, the button and
    /// key getters do not call UpdateInput, so the one-update Down and Up lists are cleared only
    /// when another member triggers an update.
    /// </summary>
    public static bool GetButton(string buttonName)
    {
        if(overrideButtonsPressed.Contains(buttonName))
        {
            return true;
        }
        return Input.GetButton(buttonName);
    }

    public static bool GetButtonDown(string buttonName)
    {
        if(overrideButtonsDown.Contains(buttonName))
        {
            return true;
        }
        return Input.GetButtonDown(buttonName);
    }

    public static bool GetButtonUp(string buttonName)
    {
        if(overrideButtonsUp.Contains(buttonName))
        {
            return true;
        }
        return Input.GetButtonUp(buttonName);
    }

    public static void ClearButton(string buttonName)
    {
        if(overrideButtonsPressed.Contains(buttonName))
        {
            overrideButtonsPressed.Remove(buttonName);
        }
    }

    public static bool GetKey(KeyCode key)
    {
        if(overrideKeysPressed.Contains(key))
        {
            return true;
        }
        return Input.GetKey(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        if(overrideKeysDown.Contains(key))
        {
            return true;
        }
        return Input.GetKeyDown(key);
    }

    public static bool GetKeyUp(KeyCode key)
    {
        if(overrideKeysUp.Contains(key))
        {
            return true;
        }
        return Input.GetKeyUp(key);
    }

    /// <summary>
    /// Button 0 reads the chosen active touch, so it is false when every touch is claimed by a
    /// stick or consumed by UI; other buttons come straight from Unity.
    /// </summary>
    public static bool GetMouseButton(int button)
    {
        UpdateInput();

        if(button == 0)
        {
            if(activeTouch == -1)
            {
            	return false;
            }
            return touches[activeTouch].pressed;
        }
        return Input.GetMouseButton(button);
    }

    public static bool GetMouseButtonDown(int button)
    {
        UpdateInput();

        if(button == 0)
        {
            if(activeTouch == -1)
            {
                return false;
            }
            return touches[activeTouch].down;
        }
        return Input.GetMouseButtonDown(button);
    }

    public static bool GetMouseButtonUp(int button)
    {
        UpdateInput();

        if(button == 0)
        {
            if(activeTouch == -1)
            {
                return false;
            }
            return touches[activeTouch].up;
        }
        return Input.GetMouseButtonUp(button);
    }

    /// <summary>
    /// finger counts only active slots, not finger ids: with slots 0 and 3 active, finger 1 returns
    /// slot 3. Returns zero when fewer touches are active.
    /// </summary>
    public static Vector2 GetTouchPos(int finger)
    {
        int j = 0;
        for(int i = 0; i < touches.Length; i++)
        {
            if(touches[i].active)
            {
                if(j == finger)
                {
                    return touches[i].position;
                }
                j++;
            }
        }
        return Vector2.zero;
    }

    public static Vector2 GetTouchDownPos(int finger)
    {
        if(finger >= touches.Length)
        {
            return Vector2.zero;
        }

        // Position minus displacement, which equals the touch-down position of the same active
        // touch.
        return GetTouchPos(finger) - GetTouchDeltaPos(finger);
    }

    /// <summary>
    /// Displacement since the touch began, not the per-frame delta that Unity reports.
    /// </summary>
    public static Vector2 GetTouchDeltaPos(int finger)
    {
        int j = 0;
        for(int i = 0; i < touches.Length; i++)
        {
            if(touches[i].active)
            {
                if(j == finger)
                {
                    return touches[i].position - touches[i].downPosition;
                }
                j++;
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Like the other touch getters, this reads the state from the last update without triggering a
    /// new one.
    /// </summary>
    public static bool GetTouchPressed(int finger)
    {
        int j = 0;
        for(int i = 0; i < touches.Length; i++)
        {
            if(touches[i].active)
            {
                if(j == finger)
                {
                    return touches[i].pressed;
                }
                j++;
            }
        }
        return false;
    }

    public static bool GetTouchUp(int finger)
    {
        int j = 0;
        for(int i = 0; i < touches.Length; i++)
        {
            if(touches[i].active)
            {
                if(j == finger)
                {
                    return touches[i].up;
                }
                j++;
            }
        }
        return false;
    }

    public static float defaultSensitivity = 0.3f;

    /// <summary>
    /// Squares the stored preference before scaling it: the default 0.3 gives 0.09*30 = 2.7 pixels
    /// per unit, and a stored 1 gives 30.
    /// </summary>
    public static void SetSensitivity()
    {
        float sensitivity = PlayerPrefs.GetFloat("Mouse Sensitivity", defaultSensitivity);
        mouseSensitivity = sensitivity*sensitivity*30;
    }

    /// <summary>
    /// Loads the saved sensitivity as soon as the component wakes, before Start runs.
    /// </summary>
    void Awake()
    {
        SetSensitivity();
    }
}
