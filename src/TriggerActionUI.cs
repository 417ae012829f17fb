/*
 * Lets UI callers raise a serialized UnityEvent through a single public method.
 */
using UnityEngine;
using UnityEngine.Events;
using VoxelPlay;

public class TriggerActionUI : MonoBehaviour
{
    [SerializeField]
    public UnityEvent triggerEvent;

    public void Trigger()
    {
        triggerEvent?.Invoke();
    }
}
