// Stand-in for Unity's Transform and RectTransform, Camera, Screen, Input and the small render components
// (SpriteRenderer, TextMesh, ParticleSystem, Animator, Sprite): the members that the game's scripts and the host call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Positions, rotations and scales are kept local and turned into world values by walking up
    /// parentT; SetParent can keep the world pose and then calls Engine.Reparented.
    /// </summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 lp;
        [SerializeField] Quaternion lr = Quaternion.identity;
        [SerializeField] Vector3 ls = Vector3.one;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(lr) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - lp);
            return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            Engine.Reparented(this);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void Rotate(float x, float y, float z) => lr = lr * Quaternion.Euler(x, y, z);
        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
    }

    public class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D;
        public Vector2 sizeDelta;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        // an overlay canvas: the screen point on the rectangle's plane
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // The camera argument and the rectangle's rotation are ignored and the result is
            // always true, while Unity uses the camera when given and returns false when the ray
            // misses the plane.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here; Unity reports the device's.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        // set by the host's drags
        public static List<Touch> touches = new List<Touch>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> enabledCameras = new List<Camera>();
        public float fieldOfView = 60;

        public static Camera main => enabledCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));

        internal override void Switched(bool on)
        {
            if (on)
            {
                enabledCameras.Add(this);
            }
            else
            {
                enabledCameras.Remove(this);
            }
        }

        float Focal => Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(Screen.width / 2f + v.x / v.z * Focal, Screen.height / 2f + v.y / v.z * Focal, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var v = new Vector3((s.x - Screen.width / 2f) * s.z / Focal, (s.y - Screen.height / 2f) * s.z / Focal, s.z);
            return transform.position + transform.rotation * v;
        }
    }

    public class Sprite : Object
    {
        // a blank placeholder: the art is not here
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class ParticleSystem : Component
    {
        public int plays;
        /// <summary>
        /// Play only counts calls here; Unity starts emitting particles.
        /// </summary>
        public void Play() => plays++;
    }

    public class Animator : Behaviour
    {
        public int plays;
        /// <summary>
        /// Play only counts calls and ignores the hash, whereas Unity switches the animator state.
        /// </summary>
        public void Play(int stateNameHash) => plays++;
    }
}
