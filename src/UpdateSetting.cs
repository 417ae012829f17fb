/*
 * Persists one slider or toggle setting in PlayerPrefs under settingName, loading it into the
 * control on each enable and saving every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateSetting : MonoBehaviour
{
    [SerializeField]
    private string settingName;
    [SerializeField]
    private float defaultValue;
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private Toggle toggle;

    public bool correctValue;

    public void OnValueChange(float value)
    {
        PlayerPrefs.SetFloat(settingName, value);
    }

    public void OnValueChange(bool value)
    {
        PlayerPrefs.SetInt(settingName, value ? 1 : 0);
    }

    private void OnEnable()
    {
        if (slider)
        {
            slider.value = PlayerPrefs.GetFloat(settingName, defaultValue);
            // With correctValue set, stored values above 3 are divided by 20 and saved back, e.g.
            // 60 becomes 3.
            if (correctValue && slider.value > 3)
            {
                slider.value /= 20; 
                PlayerPrefs.SetFloat(settingName, slider.value);
            }
            // Removing before adding keeps repeated enables from registering the listener twice.
            slider.onValueChanged.RemoveListener(OnValueChange);
            slider.onValueChanged.AddListener(OnValueChange);
        }
        if (toggle)
        {
            // A missing toggle setting defaults to 1, so the toggle starts on.
            toggle.isOn = PlayerPrefs.GetInt(settingName,1)>0;
            toggle.onValueChanged.RemoveListener(OnValueChange);
            toggle.onValueChanged.AddListener(OnValueChange);
        }
    }
}
