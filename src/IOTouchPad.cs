/*
 * Turns drags on a touch area into horizontal and vertical virtual axes carrying the per-frame
 * pointer delta. It also raises a swipe button for quick flicks and a `UsingMouse` button for very
 * fast early drags, and moves the virtual mouse to the pointer unless the crosshair is on.
 * `OnPointerDown` starts the `OnPointer` coroutine, which runs every frame while the pointer is
 * pressed. `OnDrag` stores the newest delta and marks it as not yet sent. The coroutine pushes
 * that delta into the axes once and sends zero on frames without a new drag event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using UnityStandardAssets.CrossPlatformInput;
using VoxelPlay;

public class IOTouchPad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Header("Axes and But")]

    public string horizontalAxisName = "Horizontal";                // The name given to the horizontal axis for the cross platform input
    public string verticalAxisName = "Vertical";                    // The name given to the vertical axis for the cross platform input
    public string pressTimeAxisName = "PressTime";                  // The name given to the press time axis for the cross platform input
    /// <summary>
    /// This class never reads `tapButtonName` or `longTapButtonName` itself. `CrossPlatformButton`
    /// copies them, together with `timeForLongPress`, in its `Awake`.
    /// </summary>
    public string tapButtonName = "Press";                     // The name given to the tap button for the cross platform input
    public string longTapButtonName = "LongPress";                  // The name given to the long tap button for the cross platform input
    public string swipeButtonName = "Swipe";                        // The name given to the swipe button for the cross platform input
    public string usingButtonName = "UsingMouse";                        // The name given to the mouse using button for the cross platform input
    public float minSens = 0.1f;

    public float sensitivityX = 1f;                                 // Sensitivity scalar for X axis
    public float sensitivityY = 1f;                                 // Sensitivity scalar for Y axis
    public bool sendPressTime = false;
    /// <summary>
    /// When set, `ClampValue` divides the axis values by screen dimensions after sensitivity is
    /// applied.
    /// </summary>
    public bool clamp01 = false;
    public float timeForLongPress = 0.5f;
    /// <summary>
    /// When true, the virtual mouse is left where it is instead of following the pointer. It is
    /// reloaded from `PlayerPrefs` on every enable.
    /// </summary>
    [SerializeField]
    private bool useCrosshair;

    CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis, verticalVirtualAxis, pressTimeVirtualAxis;      // VirtualAxis objects for this input
    
    
    float pressTime;                                            // Time of axis pressing start
    bool isPressed;                                             // True when input is pressed
    bool isDragged;
    Vector2 delta;                                              // Delta of input movement
    /// <summary>
    /// `OnDrag` sets this to false and the coroutine sets it back to true after sending the delta,
    /// so each delta reaches the axes only once.
    /// </summary>
    bool axesUpToDate;                                          // True if axis objects are up to date
    /// <summary>
    /// Holds the latest pointer position, updated on down, drag and up.
    /// </summary>
    Vector3 pressPosition;
    bool longPressed = false;
    bool usingMouse = false;

    void OnEnable()
    {
        // A missing key defaults to 1, so the crosshair is on unless a value of 0 or less was
        // saved.
        useCrosshair = PlayerPrefs.GetInt("UseCrosshair", 1) > 0;       
    }

    void Awake()
    {
        CreateVirtualAxes();
    }



    void Start()
    {
        // Centres the virtual mouse in capped-width space. For example, at 2560x1440 with a 1920
        // cap, x is 960 and y is 1440/2560·1920/2 = 540.
        CrossPlatformInputManager.SetVirtualMousePositionX((Screen.width > VoxelPlayEnvironment.instance.maxScreenWidth ? VoxelPlayEnvironment.instance.maxScreenWidth : Screen.width) / 2f);
        CrossPlatformInputManager.SetVirtualMousePositionY((Screen.width > VoxelPlayEnvironment.instance.maxScreenWidth ? (float)Screen.height / Screen.width * VoxelPlayEnvironment.instance.maxScreenWidth : Screen.height) / 2f);
        CrossPlatformInputManager.SetVirtualMousePositionZ(0);
    }
    private void CreateVirtualAxes()
    {
        // set axes to use
        // remove existing axes if they exist
        CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        CrossPlatformInputManager.UnRegisterVirtualAxis(pressTimeAxisName);

        horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(horizontalVirtualAxis);

        verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(verticalVirtualAxis);

        if (sendPressTime)
        {
            pressTimeVirtualAxis = new CrossPlatformInputManager.VirtualAxis(pressTimeAxisName);
            CrossPlatformInputManager.RegisterVirtualAxis(pressTimeVirtualAxis);
        }

        UpdateVirtualAxes(Vector2.zero);
    }

    private void UpdateVirtualAxes(Vector2 value)
    {
        // Lazily recreates the axes if any are missing, for example a press-time axis needed after
        // `sendPressTime` was switched on.
        if (horizontalVirtualAxis == null || verticalVirtualAxis == null || (sendPressTime && pressTimeVirtualAxis == null))
            CreateVirtualAxes();

        if(value.magnitude == 0)
        {
            horizontalVirtualAxis.Update(0);
            verticalVirtualAxis.Update(0);
        }
        // The dead zone is checked on the raw delta before sensitivity. With `minSens` 0.1, a
        // delta of (0.05,0) becomes zero, while (3,4) with sensitivity 2 becomes (6,8).
        ApplySens(ref value);

        if (clamp01)
            ClampValue(ref value);

        horizontalVirtualAxis.Update(value.x);

        verticalVirtualAxis.Update(value.y);

        if (sendPressTime)
            pressTimeVirtualAxis.Update(isPressed ? Time.time - pressTime : 0);
    }

    void ApplySens(ref Vector2 value)
    {
        if (value.magnitude < minSens) { value = Vector2.zero; }
        value.x *= sensitivityX;
        value.y *= sensitivityY;

    }
    void ClampValue(ref Vector2 value)
    {
        value = new Vector2(value.x / Screen.height, value.y / Screen.width);
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragged = true;
        pressPosition = eventData.position;
        SetMousePosition(pressPosition);
    }

    IEnumerator OnPointer()
    {
        // Runs once per frame until release; `isPressed` turning false ends the loop.
        while (isPressed)
        {
            // Sends zero on frames without a new drag event, so the axes do not keep reporting old
            // movement after the finger stops.
            UpdateVirtualAxes(axesUpToDate ? Vector2.zero : delta);
            axesUpToDate = true;
            // Outside the `UsingMouse` mode, the virtual mouse is re-pinned to the pointer every
            // frame.
            if (!usingMouse)
            {
                SetMousePosition(pressPosition);
            }
            yield return null;
        }
    }

    void SetMousePosition(Vector3 pos)
    {
        if (!useCrosshair)
        {
            CrossPlatformInputManager.SetVirtualMousePositionX(pos.x);
            CrossPlatformInputManager.SetVirtualMousePositionY(pos.y);
            CrossPlatformInputManager.SetVirtualMousePositionZ(0);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        delta = eventData.delta;

        // A single drag event of at least 1000 px before `timeForLongPress` switches to the
        // `UsingMouse` mode. The `usingMouse` flag makes this happen at most once per press.
        if (!longPressed && !usingMouse && Time.time - pressTime < timeForLongPress && delta.magnitude >= 1000f)
        {
            CrossPlatformInputManager.SetButtonDown(usingButtonName);
            usingMouse = true;
        }
        pressPosition = eventData.position;
        SetMousePosition(pressPosition);
        axesUpToDate = false;
    }


    public void OnUseDrag(BaseEventData bed)
    {
        // Adapter for event triggers that pass `BaseEventData`. The cast throws if the data is not
        // pointer data.
        PointerEventData eventData = (PointerEventData)bed;
        OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // A swipe is a drag ending within 0.3 s of the press that has moved more than 2% of the
        // screen width. On 1920 px that means more than 38.4 px.
        if ((Time.time - pressTime) <= 0.3f)
        {
            Vector2 dif;
            dif = eventData.position;
            dif = dif - eventData.pressPosition;
            dif = dif / Screen.width;//Use /Screen.height if you need to check height DPI;
            if (dif.magnitude > 0.02f)
            {
                CrossPlatformInputManager.SetButtonUp(swipeButtonName);
            }
        }
        pressPosition = eventData.position;
        SetMousePosition(pressPosition);
        // Zeroes the axes when the drag ends, so no leftover delta stays applied.
        UpdateVirtualAxes(Vector2.zero);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        pressTime = Time.time;
        pressPosition = eventData.position;
        SetMousePosition(pressPosition);

        longPressed = false;
        // Starts one coroutine per press; it stops itself once `isPressed` is cleared.
        StartCoroutine("OnPointer");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
        // `usingMouse` is only set during a drag, so it is released only when this press was
        // dragged.
        if (isDragged)
        {
            CrossPlatformInputManager.SetButtonUp(usingButtonName);
            usingMouse = false;
        }
        pressPosition = eventData.position;
        SetMousePosition(pressPosition);

        isDragged = false;
    }

    public void OnUseCrosshair(bool value)
    {
        
        useCrosshair = value;
        // Unlike `Start`, this centres the virtual mouse using the uncapped screen size.
        if (value)
        {
            CrossPlatformInputManager.SetVirtualMousePositionX(Screen.width / 2f);
            CrossPlatformInputManager.SetVirtualMousePositionY(Screen.height / 2f);
            CrossPlatformInputManager.SetVirtualMousePositionZ(0);
        }
    }


    public void ChangeSens(float x)
    {
        // Applies the same sensitivity to both axes.
        ChangeSens(x, x);
        
    }

    public void ChangeSens(float x, float y)
    {
        sensitivityX = x;
        sensitivityY = y;
    }
}
