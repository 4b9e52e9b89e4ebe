// Stand-in for Unity's UI (UnityEngine.UI) and event system (UnityEngine.EventSystems): the components'
// state that the scripts read and write; the host delivers taps, typing, presses and drags to them.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
        /// <summary>
        /// Unity's Text has no such field; CrossFadeAlpha tweens it here and ignores
        /// ignoreTimeScale, unlike Unity.
        /// </summary>
        public float alpha = 1;

        // fades after the duration; the host shows the text with its alpha
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => DG.Tweening.DOTween.To(a => this.alpha = a, this.alpha, alpha, duration);
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Component
    {
        public string text = "";
    }

    public class Outline : Behaviour { }

    public class GridLayoutGroup : Component
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public int constraintCount;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public GameObject pointerEnter;
        public Camera pressEventCamera;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
