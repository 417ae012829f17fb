using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using VoxelPlay;

/// <summary>
/// Uses a NonDrawingGraphic so the stick area receives pointer events without rendering anything.
/// </summary>
[RequireComponent(typeof(NonDrawingGraphic))]
public class IOStick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public bool init = false;

    [Header("Sticks size in mm")]
    public float stickBaseRealSize = 35;

    public string horizontalAxisName = "Horizontal";                // The name given to the horizontal axis for the cross platform input
    public string verticalAxisName = "Vertical";                    // The name given to the vertical axis for the cross platform input
    public string pressTimeAxisName = "PressTime";                  // The name given to the press time axis for the cross platform input
    public string tapButtonName = "PressStick";                     // The name given to the tap button for the cross platform input
    public string swipeButtonName = "SwipeStick";                     // The name given to the swipe button for the cross platform input
    public float minSens = 0.1f;
    public bool hideOnUp = false;
    public Transform stickTransform, stickBaseTransform;

    private bool pressedInCenter = true;
    float timeBetweenDoublePress = -1;
    RectTransform stickBaseRect, stickRect;
    Vector2 stickBaseSize, stickSize;

    float realSize = 1;
    void Start()
    {
        StickSizeInit();
    }

    public void StickSizeInit()
    {
        // The stored value is a ratio applied to stickBaseRealSize in ChangeSize.
        float stickBaseSize = PlayerPrefs.GetFloat("StickSize", stickBaseRealSize);
        if (stickBaseSize > 3) //для обратной совместимости со значениями до 20.04.2023
            stickBaseSize /= 20f;

        //save sizes
        stickBaseRect = stickBaseTransform.GetComponent<RectTransform>();
        this.stickBaseSize = stickBaseRect.sizeDelta;
        stickRect = stickTransform.GetComponent<RectTransform>();
        this.stickSize = stickRect.sizeDelta;
        // Current physical width of the base in millimetres: pixel width times world scale,
        // converted with 25.4 mm per inch over the screen dpi.
        realSize = (this.stickBaseSize.x * stickBaseTransform.lossyScale.x * 25.4f / Screen.dpi);

        ChangeSize(stickBaseSize);
        
    }

    public void ChangeSize(float ratio)
    {
        if (!stickBaseRect || !stickRect) return;

        // Scale that makes the base stickBaseRealSize * ratio millimetres wide, e.g. 35 * 1 / 70
        // halves it.
        float scale = stickBaseRealSize * ratio / realSize;
        stickBaseRect.sizeDelta = stickBaseSize * scale;
        stickRect.sizeDelta = stickSize * scale;


        //max magnitude of axis calculate from stick sizes (in pixels)
        maxMagnitude = stickBaseRect.sizeDelta.x * stickBaseTransform.lossyScale.x / 3;

    }

    void ChangeVisibility(bool value)
    {
        stickTransform.GetComponent<Image>().enabled = value;
        stickBaseTransform.GetComponent<Image>().enabled = value;
    }
    void OnEnable()
    {
        //create new virtual axes
        UpdateVirtualAxes(Vector2.zero);
    }

    void Update()
    {
        if (sendPressTime)
            pressTimeVirtualAxis.Update(pressed ? Time.time - pressTime : 0);
    }

    private void CreateVirtualAxes()
    {
        // set axes to use
        // remove existing axes if they exist
        CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        CrossPlatformInputManager.UnRegisterVirtualAxis(pressTimeAxisName);

        // The second argument marks the axis as matched to a real input axis.
        horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName, true);
        CrossPlatformInputManager.RegisterVirtualAxis(horizontalVirtualAxis);

        verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName,  true);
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
        if (horizontalVirtualAxis == null || verticalVirtualAxis == null || (sendPressTime && pressTimeVirtualAxis == null))
            CreateVirtualAxes();

        ApplySens(ref value);

        horizontalVirtualAxis.Update(value.x);

        verticalVirtualAxis.Update(value.y);

        if (sendPressTime)
            pressTimeVirtualAxis.Update(pressed ? Time.time - pressTime : 0);
    }

    void ApplySens(ref Vector2 value)
    {
        // Values below minSens are zeroed as a dead zone, so a light drag near the centre reports
        // no direction.
        if (value.magnitude < minSens) value = Vector2.zero;

    }

    // VirtualAxis object for this input
    CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis, verticalVirtualAxis, pressTimeVirtualAxis;

    public bool sendPressTime;


    // Time of axis pressing start
    float pressTime;
    // True when input is pressed
    bool pressed;

    Vector3 stickPos;
    bool dragged;

    float maxMagnitude;


    public void ClearAxis()
    {
        pressed = false;
        stickTransform.gameObject.SetActive(false);
        stickBaseTransform.gameObject.SetActive(false);
    }

    public void OnPointerDown(PointerEventData data)
    {

        pressed = true;
        if(hideOnUp)
        {
            stickBaseTransform.gameObject.SetActive(true);
            stickTransform.gameObject.SetActive(true);
            stickTransform.position = data.position;
            stickBaseTransform.position = data.position;
        }
        pressTime = Time.time;
 
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragged = true;
    }

    public void OnDrag(PointerEventData data)
    {

        // find difference between stick being pressed and new position
        Vector2 dif = data.position - (hideOnUp ? data.pressPosition : new Vector2(stickBaseTransform.position.x, stickBaseTransform.position.y));
        //difference (axis vector) can't be more then maxMagnitude. This is also caused by using of fixed Sticks transform parents
        if (dif.magnitude > maxMagnitude)
            dif = Vector2.ClampMagnitude(dif, maxMagnitude);

        // Normalised deflection in 0..1, since dif was clamped to maxMagnitude above.
        float magniuteKoef = dif.magnitude / maxMagnitude;
        stickTransform.position = dif + (hideOnUp ? data.pressPosition : (Vector2)stickBaseTransform.position);

        if (dif.magnitude > 0)
            UpdateVirtualAxes(dif.normalized * magniuteKoef);
        else
            UpdateVirtualAxes(Vector2.zero);

    }

    public void OnEndDrag(PointerEventData data)
    {
        
        //swipe logic
        if ((Time.time - pressTime) <= 0.3f)
        {
            Vector2 dif = data.position - data.pressPosition;
            // Dividing by width keeps the threshold independent of resolution; 0.02 is about 22 px
            // on a 1080-wide screen.
            dif = dif / Screen.width;//Use /Screen.height if you need to check height DPI;
            if (dif.magnitude > 0.02f)
            {
                CrossPlatformInputManager.SetButtonUp(swipeButtonName);
            }
        }

        UpdateVirtualAxes(Vector2.zero);
    }

    public void OnPointerUp(PointerEventData data)
    {
        pressed = false;
        //stick out of pressed zone
        if (hideOnUp)
        {
            stickTransform.gameObject.SetActive(false);
            stickBaseTransform.gameObject.SetActive(false);
        }
        //return stick to base position
        else
        {
            stickTransform.position = stickBaseTransform.position; 
        }

        //tap logic
        if ((Time.time - pressTime) <= 0.3f && !dragged)
        {
            CrossPlatformInputManager.SetButtonUp(tapButtonName);
        }
        

        dragged = false;
    }
}
