/*
 * Turns pointer presses on a UI element into a short-tap virtual button and a long-press virtual
 * button, and also calls the shared `buttonPressing` handlers on `VoxelPlayEnvironment`.
 * `OnPointerDown` starts the `PressTime` coroutine, which runs each frame while the press lasts.
 * After 0.3 s it starts a progress circle, and after `timeForLongPress` it fires the long press.
 * `OnPointerUp` fires the tap only for a release under 0.3 s with no long press, then releases the
 * long press. Names and timing can be copied from an `IOTouchPad`. While this component is
 * enabled, its paired `switchButton` is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using VoxelPlay;
using UnityStandardAssets.CrossPlatformInput;
using System;
using UnityEngine.UI;

public class CrossPlatformButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    /// <summary>
    /// Seconds a press must be held before the long press fires. If a `touchPad` is set, `Awake`
    /// overwrites this value.
    /// </summary>
    [SerializeField]
    float timeForLongPress = 0.5f;
    /// <summary>
    /// Hit rectangle in pixels of a 1920-wide reference screen, rescaled in `Start`. `Rect.zero`
    /// means any press on the element counts.
    /// </summary>
    [SerializeField]
    Rect buttonArea = Rect.zero;
    [SerializeField]
    private string tapButtonName, longTapButtonName;

    bool isPressed;
    CrossPlatformInputManager.VirtualButton pressButton, longPressButton;
    Vector3 lastPosition = Vector3.zero;
    /// <summary>
    /// Squared pixel distance the pointer may drift while waiting for a long press. It is computed
    /// in `Awake`.
    /// </summary>
    int movePermit = 400;
    [SerializeField]
    IOTouchPad touchPad;

    float pressTime;
    bool longPressed;
    public PreloaderCircle circle;
    [SerializeField]
    bool noMouseMovement = false;
    [SerializeField]
    CrossPlatformButton switchButton = null;

    /// <summary>
    /// Filled in `Start` with the environment's `buttonPressing` handlers, and checked for null
    /// before each call.
    /// </summary>
    Action buttonPressed, buttonLongPressed, buttonLongReleased;
    
    void Awake()
    {   
        if (touchPad)
        {
            tapButtonName = touchPad.tapButtonName;
            longTapButtonName = touchPad.longTapButtonName;
            timeForLongPress = touchPad.timeForLongPress;
        }
        pressButton = new CrossPlatformInputManager.VirtualButton(tapButtonName);
        longPressButton = new CrossPlatformInputManager.VirtualButton(longTapButtonName);

        // Takes 5% of the screen width, capped at `maxScreenWidth`. For example, a 1080 width
        // gives 54, which the next line squares to 2916 so it can be compared directly with
        // `SqrMagnitude`.
        movePermit = (int)((Screen.width> VoxelPlayEnvironment.instance.maxScreenWidth ? VoxelPlayEnvironment.instance.maxScreenWidth : Screen.width) * 0.05f);
        movePermit *= movePermit;
    }

    void Start()
    {
        if (buttonArea != Rect.zero)
        {
            // Scales the reference rect to the capped width. For example, at width 960 the aspect
            // is 0.5, so a rect of (100,200,300,400) becomes (50,100,150,200).
            float aspect = (Screen.width > VoxelPlayEnvironment.instance.maxScreenWidth ? VoxelPlayEnvironment.instance.maxScreenWidth : Screen.width) / 1920.0f;
            buttonArea = new Rect(buttonArea.x * aspect, buttonArea.y * aspect, buttonArea.width * aspect, buttonArea.height * aspect);
        }
        
        buttonPressed += VoxelPlayEnvironment.instance.buttonPressing.ButtonPress;
        buttonLongPressed += VoxelPlayEnvironment.instance.buttonPressing.ButtonLongPressed;
        buttonLongReleased += VoxelPlayEnvironment.instance.buttonPressing.ButtonLongReleased;
    }

    IEnumerator PressTime()
    {
        pressTime = Time.time;
        while (isPressed)
        {
            // Once held 0.3 s, the circle runs for the remaining time so it ends when the long
            // press fires. With 0.5 s that is 0.2 s.
            if(circle && !circle.preloading && Time.time - pressTime >= 0.3f)
            {
                circle.StartPreload(timeForLongPress - 0.3f);
            }
            if (!longPressed)
            {
                if ((Time.time - pressTime) >= timeForLongPress)
                {
                    longPressButton.Pressed();
                    if(buttonLongPressed != null) buttonLongPressed();
                    longPressed = true;
                }
                else if (noMouseMovement && MouseMovement())
                {
                    // The pointer drifted too far, so timing stops and no long press fires for
                    // this hold. `isPressed` stays true, so the release still runs `OnPointerUp`.
                    lastPosition = Vector3.zero;
                    yield break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Unregistering first replaces any virtual button already registered under the same name.
    /// </summary>
    private void RegisterButtons()
    {
        CrossPlatformInputManager.UnRegisterVirtualButton(tapButtonName);
        CrossPlatformInputManager.RegisterVirtualButton(pressButton);
       
        CrossPlatformInputManager.UnRegisterVirtualButton(longTapButtonName);
        CrossPlatformInputManager.RegisterVirtualButton(longPressButton);

        
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press outside the area leaves `isPressed` false, so the matching `OnPointerUp` does
        // nothing.
        if(buttonArea != Rect.zero)
        {
            Vector2 pos = eventData.position;
            if (buttonArea.xMin > pos.x || buttonArea.xMax < pos.x || buttonArea.yMin > pos.y || buttonArea.yMax < pos.y)
                return;
        }
        longPressed = false;
        isPressed = true;
        if (image) image.texture = pressedButton;
        StartCoroutine("PressTime");
        

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(isPressed)
        {
           

            isPressed = false;
            if (image) image.texture = normalButton;
            if (circle) circle.StopPreload();
            // A hold between 0.3 s and `timeForLongPress` produces neither a tap nor a long press.
            if (!longPressed && (Time.time - pressTime) < 0.3f)
            {
                if (buttonPressed != null) buttonPressed();

                pressButton.Released();
            }
            lastPosition = Vector3.zero;

            // Runs on every accepted release, including plain taps.
            if (buttonLongReleased != null) buttonLongReleased();
            longPressButton.Released();
        }
    }

    private void OnEnable()
    {
        RegisterButtons();
        // Keeps the pair exclusive: enabling this button disables the other, and `OnDisable`
        // re-enables it.
        if (switchButton) switchButton.enabled = false;
        
    }

    private void OnDisable()
    {   
        if(switchButton) switchButton.enabled = true;
    }

    public void ReverseEnabled(bool value)
    {
        // Inverted on purpose: passing true disables the button.
        enabled = !value;
    }

    public RawImage image;
    public Texture2D normalButton, pressedButton;

    /// <summary>
    /// The first call only records a reference position, with `Vector3.zero` meaning "unset". Later
    /// calls return true once the pointer is farther than the square root of `movePermit` from that
    /// position.
    /// </summary>
    bool MouseMovement()
    {
        if (lastPosition == Vector3.zero)
        {
            lastPosition = CrossPlatformInputManager.mousePosition;
        }
        else if(Vector3.SqrMagnitude(CrossPlatformInputManager.mousePosition - lastPosition) > movePermit)
        { 
            return true;
        }
        return false;
    }
}
