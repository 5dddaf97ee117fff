/*
 * Runs the UI as one persistent component that owns an orthographic HUD camera, fits it to the
 * configured GUI resolution, and turns mouse input into MUIElement events. Each frame CheckInput
 * raycasts from the mouse into the Hud layer, sorts the hit elements, picks a current clickable
 * and draggable, then advances a three-state machine: idle, button held after a press, or an
 * active drag. Events such as MouseDown, Click, DoubleClick, PressAndHold, DragBegin and DragEnd
 * go to the elements fixed at press time, and wheel or button consumption is passed back to
 * InputEx. Update watches the screen size to refit the camera, and OnEnable pulls settings from
 * MUISystemOptions and sizes the text buffers.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MUISounds))]
[ExecuteInEditMode]
public class MUISystem : MonoBehaviour
{
    public const float UI_WORLD_SCALE = 0.01f;
    /// <summary>
    /// Length of the mouse raycast into the HUD.
    /// </summary>
    public const float UI_FULL_DEPTH = 1000f;
    public LayerMask HudMask
    {
        get
        {
            // A mask of 0 means "not resolved yet"; without a "Hud" layer it stays 0, so the
            // lookup and the error log repeat on every access.
            if (_HudMask == 0)
            {
                int hudLayer = LayerMask.NameToLayer("Hud");
                // For example, Hud on layer 8 gives a mask of 1 << 8 = 256.
                _HudMask = hudLayer < 0 ? 0 : 1 << hudLayer;
                if (_HudMask == 0)
                {
                    GeneratedPlugin.DebugLogError("You need to have a Hud layer in tags");
                }
            }
            return _HudMask;
        }
    }
    public static bool simulateBuild = false;
    private LayerMask _HudMask = 0;
    public int guiWidth = 960;
    public int guiHeight = 640;
    /// <summary>
    /// These limits size the shared BitmapText buffers in OnEnable.
    /// </summary>
    public const int MAX_NUM_CHARS = 1024;
    public const int MAX_NUM_LINES = 64;
    /// <summary>
    /// Maximum seconds between two clicks for the second to count as a double click.
    /// </summary>
    private const float DOUBLE_CLICK_TIME = 0.3f;
    private static MUISystem _instance;
    private Camera _camera;

    private int oldScreenWidth;
    private int oldScreenHeight;
    private int lastUpdateFrame;

    public float pressAndHoldTime = 0.5f;
    public bool grayButtonsOnDisable = true;

    /// <summary>
    /// Elements under the cursor this frame, rebuilt by UpdateMouseElements; after sorting, index 0
    /// has first claim on click and drag.
    /// </summary>
    private List<MUIElement> mouseElements = new List<MUIElement>();
    /// <summary>
    /// clickElementCurrent and dragElementCurrent are recomputed every frame, unlike
    /// activeClickable and activeDraggable, which are fixed when the button goes down.
    /// </summary>
    MUIElement clickElementCurrent;
    MUIElement dragElementCurrent;

    private InputState inputState;
    Vector3 mouseDownLoc;

    /// <summary>
    /// The clickable that last received hover events, kept so it can be sent MouseLeave when the
    /// cursor moves off it.
    /// </summary>
    MUIElement mouseOverClick;

    /// <summary>
    /// The clickable under the cursor on the previous frame of a held press, used to detect leaving
    /// and re-entering the pressed element.
    /// </summary>
    MUIElement lastClickElementCurrent;
    float lastClickTime;

    MUIElement activeClickable; // All clickable activity is referenced to this one
    MUIElement activeDraggable; // All drag activity is referenced to this one
    /// <summary>
    /// Counts down from pressAndHoldTime while the cursor stays on the pressed element. Once it
    /// reaches zero or below it stops, so PressAndHold fires once until the timer is reset.
    /// </summary>
    float pressAndHoldTimer;

    public static MUISystem instance
    {
        get
        {
            if (_instance == null)
            {
                // An existing component in the scene is reused first. Only when none is found is a
                // new GameObject made, and RequireComponent also gives it MUISounds.
                _instance = (MUISystem)Util.FindExpensivelyObjectOfType(typeof(MUISystem));

                if (_instance == null)
                {
                    GameObject go = new GameObject("MUISystem", typeof(MUISystem));
                    _instance = go.GetComponent<MUISystem>();
                }
            }

            return _instance;
        }
    }

    public Camera camera
    {
        get
        {
            if (_camera == null)
            {
                // Uses a Camera on the same GameObject, adding one if there is none.
                _camera = (Camera)transform.GetComponent(typeof(Camera));
                if (_camera == null)
                {
                    _camera = (Camera)gameObject.AddComponent(typeof(Camera));
                }
            }
            return _camera;
        }
    }

    /// <summary>
    /// Copies shared settings into this component. If the options asset cannot be found, it logs an
    /// error and keeps the current values.
    /// </summary>
    public void UpdateData()
    {
        if (MUISystemOptions.instance != null)
        {
            guiWidth = MUISystemOptions.instance.guiWidth;
            guiHeight = MUISystemOptions.instance.guiHeight;

            MUISounds muiSfx = GetComponent<MUISounds>();
            if (muiSfx != null)
            {
                muiSfx.uiMouseOver = MUISystemOptions.instance.uiMouseOver;
                muiSfx.uiSelect = MUISystemOptions.instance.uiSelect;
            }

            pressAndHoldTime = MUISystemOptions.instance.pressAndHoldTime;
            grayButtonsOnDisable = MUISystemOptions.instance.grayButtonsOnDisable;
        }
        else
        {
            GeneratedPlugin.DebugLogError("Internal UI error. Cannot find UI system options.");
        }
    }

    /// <summary>
    /// Reflects the elements found by the most recent UpdateMouseElements, so it is only as current
    /// as the last CheckInput.
    /// </summary>
    public bool MouseOverUI()
    {
        if (clickElementCurrent != null || dragElementCurrent != null)
        {
            return true;
        }

        return false;
    }

    #region - Input functions -

    private enum InputState
    {
        Nothing,
        HandleClickable,
        HandleDraggable
    };

    private void UpdateMouseElements()
    {
        // RaycastAll returns hits in no guaranteed order, which is why the list is sorted below.
        Ray ray = camera.ScreenPointToRay(InputEx.mousePosition);
        RaycastHit[] raycastHits = Physics.RaycastAll(ray, UI_FULL_DEPTH, HudMask);

        mouseElements.Clear();
        foreach (RaycastHit hit in raycastHits)
        {
            // Colliders without an MUIElement on the same GameObject are skipped.
            MUIElement element = (MUIElement)hit.collider.gameObject.GetComponent(typeof(MUIElement));
            if (element != null)
            {
                mouseElements.Add(element);
            }
        }
        mouseElements.Sort(delegate (MUIElement c1, MUIElement c2) { return c1.Compare(c2); });

        GetCurrentClickAndDragElements();
    }

    /// <summary>
    /// Only the first two sorted elements are considered. A top clickable takes the click, and the
    /// drag too if it is also draggable. A top element that is only draggable takes the drag, and
    /// the second element takes the click if it is clickable.
    /// </summary>
    void GetCurrentClickAndDragElements()
    {
        clickElementCurrent = null;
        dragElementCurrent = null;

        if (mouseElements.Count > 0)
        {
            if (mouseElements[0].isClickable()) // First is a clickable
            {
                clickElementCurrent = mouseElements[0];
                if (mouseElements[0].isDraggable()) // It's both clickable and draggable
                {
                    dragElementCurrent = mouseElements[0];
                }
            }
            else if (mouseElements[0].isDraggable()) // First is a draggable
            {
                dragElementCurrent = mouseElements[0];
                if (mouseElements.Count > 1 && mouseElements[1].isClickable()) // There is another that is clickable
                {
                    clickElementCurrent = mouseElements[1];
                }
            }
            else // first one is not a click or drag element. Someone messed up
            {
                GeneratedPlugin.DebugLogError("Should be flagged click or drag");
            }
        }
    }

    MUIElement GetFirstElement()
    {
        if (mouseElements.Count == 0)
        {
            return null;
        }

        return mouseElements[0];
    }

    MUIElement GetSecondElement()
    {
        if (mouseElements.Count <= 1)
        {
            return null;
        }

        return mouseElements[1];
    }

    // Call after all Monobehavior Updates. Use Script Execution order to accomplish this.
    public void CheckInput()
    {
        // Repeated calls in the same frame do nothing, so the state machine advances at most once
        // per frame whoever calls it.
        if (lastUpdateFrame == Time.frameCount)
        {
            return;
        }

        lastUpdateFrame = Time.frameCount;

        bool consumeMouse = false;
        bool consumeWheel = false;

        // Refreshed before dispatch so each state handler works with this frame's elements.
        UpdateMouseElements();

        switch (inputState)
        {
            case InputState.Nothing:
                CheckNothing(ref consumeMouse, ref consumeWheel);
                break;

            case InputState.HandleClickable:
                CheckClickable(ref consumeMouse, ref consumeWheel);
                break;

            case InputState.HandleDraggable:
                CheckDraggable(ref consumeMouse, ref consumeWheel);
                break;
        }

        if (consumeMouse)
        {
            InputEx.ConsumeMouseButtons();
        }

        if (consumeWheel)
        {
            InputEx.ConsumeMouseWheel();
        }
    }

    /// <summary>
    /// Idle state: hover events run before the press so that a press frame sends no fresh
    /// MouseOver, and the wheel is handled last.
    /// </summary>
    public void CheckNothing(ref bool consumeMouse, ref bool consumeWheel)
    {
        // assert: activeClickable == null && activeDraggable == null

        bool mouseDown = InputEx.GetMouseButtonDown(0);

        HandleMouseOver(mouseDown);

        HandleMouseDown(mouseDown);

        HandleScrollWheel(ref consumeWheel);
    }

    void HandleMouseOver(bool mouseDown)
    {
        // Touch platforms get no hover events.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            return;
        }

        if (clickElementCurrent != mouseOverClick)
        {
            if (mouseOverClick != null)
            {
                mouseOverClick.DoEvent(MUIEvent.MouseLeave);
            }

            // On a press frame the newly reached element gets no MouseOver, yet it is still
            // recorded as hovered below, so it only gets one after the cursor leaves and comes
            // back.
            if (clickElementCurrent != null && !mouseDown)
            {
                clickElementCurrent.DoEvent(MUIEvent.MouseOver);

                if (mouseOverClick != clickElementCurrent) // a new one
                {
                    clickElementCurrent.DoEvent(MUIEvent.NewMouseOver);
                }
            }
            mouseOverClick = clickElementCurrent;
        }
    }

    /// <summary>
    /// The press fixes activeClickable and activeDraggable for the whole gesture. The state moves
    /// to HandleClickable even if nothing is under the cursor, so hover handling pauses until
    /// release.
    /// </summary>
    void HandleMouseDown(bool mouseDown)
    {
        if (mouseDown)
        {
            lastClickElementCurrent = clickElementCurrent;
            activeClickable = clickElementCurrent;
            mouseDownLoc = InputEx.mousePosition;

            if (activeClickable != null)
            {
                activeClickable.DoEvent(MUIEvent.MouseDown);
                // instance is this component once the singleton is settled, so this reads the
                // local press-and-hold setting.
                pressAndHoldTimer = instance.pressAndHoldTime;
            }

            activeDraggable = dragElementCurrent;
            // An element that is both clickable and draggable receives a single MouseDown, not
            // two.
            if (activeDraggable != null && activeClickable != activeDraggable)
            {
                activeDraggable.DoEvent(MUIEvent.MouseDown);
            }


            inputState = InputState.HandleClickable;
        }
    }

    void HandleScrollWheel(ref bool consumeWheel)
    {
        if (dragElementCurrent != null) //dragElementCurrent is the innermost draggable under the mouse - the one bubbled up to, so only it gets scroll message
        {
            // Negative values mean the wheel moved down; the wheel is consumed only if the
            // element's handler returns true.
            float scrollAmount = InputEx.GetAxis("Mouse ScrollWheel");
            if (scrollAmount < 0)
            {
                bool consumed = dragElementCurrent.DoEvent(MUIEvent.ScrollDown);
                if (consumed)
                {
                    consumeWheel = true;
                }
            }
            else if (scrollAmount > 0)
            {
                bool consumed = dragElementCurrent.DoEvent(MUIEvent.ScrollUp);
                if (consumed)
                {
                    consumeWheel = true;
                }
            }
        }
    }

    /// <summary>
    /// Button-held state after a press: decides whether to start a drag, tracks leaving and
    /// re-entering the pressed element, and on release sends MouseUp and the click.
    /// </summary>
    public void CheckClickable(ref bool consumeMouse, ref bool consumeWheel)
    {
        // assert: mouseDown not hit yet
        // assert: activeClickable != null
        // assert: activeDraggable != null
        if (InputEx.GetMouseButton(0))
        {
            if (activeDraggable != null) // If the activation is draggable
            {
                consumeMouse = true;

                Vector3 moveLocation = mouseDownLoc - InputEx.mousePosition;
                // Squared distance above 4 means more than 2 pixels from the press point: an
                // offset of (2,1) gives 5 and starts a drag, while (2,0) gives 4 and does not. The
                // rest of this block still runs in the same frame.
                if (moveLocation.sqrMagnitude > 4) // we've moved a bit
                {
                    // Go to drag routine. OnDragBegin
                    inputState = InputState.HandleDraggable;

                    if (activeClickable != null)
                    {
                        activeClickable.DoEvent(MUIEvent.MouseLeave);
                    }

                    activeDraggable.DoEvent(MUIEvent.DragBegin);
                }
            }

            // When the element under the cursor changes, leaving sends MouseLeave to the pressed
            // element. Coming back onto it sends MouseDown again and restarts the hold timer, and
            // moving onto a different element sends nothing.
            if (lastClickElementCurrent != clickElementCurrent)
            {
                if (clickElementCurrent == null)
                {
                    if (activeClickable != null)
                    {
                        activeClickable.DoEvent(MUIEvent.MouseLeave);
                    }
                }
                else
                {
                    if (clickElementCurrent == activeClickable && activeClickable != null)
                    {
                        activeClickable.DoEvent(MUIEvent.MouseDown);
                        pressAndHoldTimer = instance.pressAndHoldTime;
                    }
                }
            }
            else if (activeClickable != null && clickElementCurrent == activeClickable && pressAndHoldTimer > 0)
            {
                pressAndHoldTimer -= Time.deltaTime;
                if (pressAndHoldTimer <= 0)
                {
                    activeClickable.DoEvent(MUIEvent.PressAndHold);
                }
            }
            lastClickElementCurrent = clickElementCurrent;
        }
        else // mouse isn't down
        {
            if (activeDraggable != null) // Send a mouseup to draggable if it isn't the same as the clickable
            {
                if (activeClickable != activeDraggable)
                {
                    activeDraggable.DoEvent(MUIEvent.MouseUp);
                }
            }

            // A click is sent only if the button is released over the element that was pressed;
            // releasing elsewhere just returns to idle.
            if (clickElementCurrent != null && activeClickable == clickElementCurrent)
            {
                activeClickable.DoEvent(MUIEvent.MouseUp);

                // Check doubleclick
                if ((Time.time - lastClickTime) < DOUBLE_CLICK_TIME)
                {
                    bool consumed = clickElementCurrent.DoEvent(MUIEvent.DoubleClick);
                    if (!consumed)
                    {
                        // Send a normal click because double click wasn't consumed
                        clickElementCurrent.DoEvent(MUIEvent.Click);
                    }
                }
                else
                {
                    // Send a normal click
                    clickElementCurrent.DoEvent(MUIEvent.Click);
                }

                lastClickTime = Time.time;
            }

            inputState = InputState.Nothing;
        }
    }

    /// <summary>
    /// Drag state: the mouse button is consumed on every held frame, and release ends the drag.
    /// </summary>
    public void CheckDraggable(ref bool consumeMouse, ref bool consumeWheel)
    {
        if (!InputEx.GetMouseButton(0)) // ending drag
        {
            // If the drag is released over a different draggable, that element also gets DragEnd,
            // before the dragged one.
            if (activeDraggable != dragElementCurrent && dragElementCurrent != null)
            {
                dragElementCurrent.DoEvent(MUIEvent.DragEnd);
            }
            // activeDraggable is non-null here, because HandleDraggable is entered only from a
            // branch that requires it.
            activeDraggable.DoEvent(MUIEvent.DragEnd);

            inputState = InputState.Nothing;
        }
        else
        {
            consumeMouse = true;
        }
    }

    #endregion

    #region - Unity functions -

    /// <summary>
    /// Keeps a single system: the chosen instance survives scene loads, and any other copy destroys
    /// its whole GameObject.
    /// </summary>
    void Start()
    {
        if (instance == this)
        {
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnEnable()
    {
        // Duplicate copies skip setup, since they are destroyed in Start.
        if (instance != this)
        {
            return;
        }

        UpdateData();
        UpdateCamera(camera.pixelWidth, camera.pixelHeight);
        oldScreenWidth = Screen.width;
        oldScreenHeight = Screen.height;
        BitmapText.InitBuffers(MAX_NUM_CHARS, MAX_NUM_LINES);
    }

    public void Update()
    {
        // OnEnable records the starting size, so this refits the camera only after a real change
        // in screen size.
        if (oldScreenWidth != Screen.width || oldScreenHeight != Screen.height)
        {
            HandleResolutionChanged();

            oldScreenWidth = Screen.width;
            oldScreenHeight = Screen.height;
        }

        if (Application.isPlaying)
        {
            InputEx.UpdateInput();
        }
    }

    void HandleResolutionChanged()
    {
        UpdateCamera(camera.pixelWidth, camera.pixelHeight);
    }
    #endregion

    public static void SetUpUICamera(Camera cameraIn, float width, float height)
    {
        float xAdjust = 0;
        float yAdjust = 0;
        // On graphics devices whose version string starts with "Direct", the camera is shifted by
        // 0.005 world units, which is half a GUI unit at UI_WORLD_SCALE 0.01.
        if (SystemInfo.graphicsDeviceVersion.StartsWith("Direct"))
        {
            xAdjust += 0.005f;
            yAdjust -= 0.005f;
        }
        cameraIn.transform.position = new Vector3(xAdjust, yAdjust, cameraIn.transform.position.z);
        cameraIn.clearFlags = CameraClearFlags.Depth;
        cameraIn.nearClipPlane = 0.3f;
        cameraIn.farClipPlane = 10;
        cameraIn.depth = 150;
        cameraIn.orthographic = true;
        // Fits the GUI's aspect ratio into the screen. With a 960x640 GUI (ratio 1.5) on a
        // 1024x768 screen, 768*1.5 = 1152 > 1024, so the width limits: 960/1.333/2*0.01 = 3.6. On
        // 1920x1080, 1620 < 1920, so the height limits: 640/2*0.01 = 3.2.
        float ratioFixed = (float)instance.guiWidth / (float)instance.guiHeight;
        float maxWidthAtFixedHeight = height * ratioFixed;
        float ratioCurrent = width / height;
        if (maxWidthAtFixedHeight > width)
        {
            cameraIn.orthographicSize = instance.guiWidth / ratioCurrent / 2 * UI_WORLD_SCALE;
        }
        else
        {
            cameraIn.orthographicSize = instance.guiHeight / 2f * UI_WORLD_SCALE;
        }
    }

    /// <summary>
    /// Takes the Hud layer out of the main camera's culling mask and makes it the only layer this
    /// camera draws, so HUD objects are rendered by the UI camera alone.
    /// </summary>
    void UpdateCamera(float width, float height)
    {
        if (Camera.mainCamera != null)
        {
            Camera.mainCamera.cullingMask = Camera.mainCamera.cullingMask & ~HudMask.value;
        }

        SetUpUICamera(camera, width, height);
        camera.cullingMask = HudMask.value;
    }

}
