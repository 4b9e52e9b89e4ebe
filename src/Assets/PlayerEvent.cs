/*
 * Turns UI drags on this object into player car rotation. The world point where a drag starts is
 * recorded, each drag event sends the vector from it to the current point to
 * GameManager.RotatePlayerCar, and drag end calls RotateEndPlayerCar.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    private Vector3 startPoint;

    public void OnBeginDrag(PointerEventData eventData)
    {
        startPoint = PositionWithEventData(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 position = PositionWithEventData(eventData) - startPoint;

        GameManager.Instance.RotatePlayerCar(position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GameManager.Instance.RotateEndPlayerCar();
    }

    /// <summary>
    /// Projects the screen point onto the plane of the RectTransform under the pointer. It returns
    /// zero when the pointer is not over a RectTransform.
    /// </summary>
    public Vector3 PositionWithEventData(PointerEventData eventData)
    {
        RectTransform selfRect = null;

        if (eventData.pointerEnter != null && eventData.pointerEnter.transform as RectTransform != null)
        {
            selfRect = eventData.pointerEnter.transform as RectTransform;
        }
        else
        {
            return Vector3.zero;
        }
        Vector3 position;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(selfRect, eventData.position, eventData.pressEventCamera, out position);
        return position;
    }
}
