using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress circle: the image's fill moves toward a target at a given speed per second.
/// </summary>
public class PreloaderCircle : MonoBehaviour
{
    public Image image;
    [System.NonSerialized] public bool preloading;
    float target;
    float speed;

    /// <summary>
    /// For example SetPreload(1, 0.5f) fills an empty circle in two seconds, and SetPreload(0, 1)
    /// empties a full one in one.
    /// </summary>
    public void SetPreload(float fill, float speed)
    {
        target = fill;
        this.speed = speed;
    }

    /// <summary>
    /// Fills the circle from empty over time seconds.
    /// </summary>
    public void StartPreload(float time)
    {
        preloading = true;
        image.fillAmount = 0;
        SetPreload(1, 1 / time);
    }

    public void StopPreload()
    {
        preloading = false;
        image.fillAmount = 0;
        target = 0;
    }

    void Update()
    {
        image.fillAmount = Mathf.MoveTowards(image.fillAmount, target, speed * Time.deltaTime);
    }
}
