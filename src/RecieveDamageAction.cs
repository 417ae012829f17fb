/*
 * A MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class RecieveDamageAction : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}
