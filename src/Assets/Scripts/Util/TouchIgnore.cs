/*
 * Makes the UI graphic on this object fail every raycast, so touches reach whatever lies beneath.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchIgnore : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return false;
    }
}
