// A stand-in for the engine: the camera, physics components, sound, animation and UI pieces that
// src/ uses. It is not the engine; sounds and animation triggers write a line to the console.
using System;
using System.Linq;

namespace UnityEngine
{
    // Orthographic, unrotated; the screen is Screen.width by Screen.height pixels.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float halfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            Vector3 at = transform.position;
            return new Vector3(at.x + (point.x / Screen.width * 2 - 1) * halfWidth,
                               at.y + (point.y / Screen.height * 2 - 1) * orthographicSize, at.z + point.z);
        }

        // z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 point)
        {
            Vector3 at = transform.position;
            return new Vector3((point.x - at.x) / halfWidth / 2 + 0.5f, (point.y - at.y) / orthographicSize / 2 + 0.5f, point.z - at.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 viewport = WorldToViewportPoint(point);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        /// <summary>
        /// This stub's physics never reads gravityScale or linearDamping, so a body keeps its
        /// velocity unchanged; Unity applies both.
        /// </summary>
        public float gravityScale = 1;
        public float linearDamping;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        // The body on this object or the nearest parent.
        internal Rigidbody2D body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D found) return found;
                return null;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float worldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
    }

    public class Collision2D
    {
        internal Collision2D(GameObject gameObject) { this.gameObject = gameObject; }

        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => Array.IndexOf(Engine.layers, layerName);
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) => Console.WriteLine($"{gameObject.name}: animation trigger \"{name}\"");
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Once Play is called, this stays true in the stub; in Unity it turns false when the clip
        /// ends or is stopped.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"{gameObject.name}: sound plays");
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    // The curve of EaseInOut: flat at both keys.
    public class AnimationCurve
    {
        readonly float timeStart, valueStart, timeEnd, valueEnd;

        AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            this.timeStart = timeStart;
            this.valueStart = valueStart;
            this.timeEnd = timeEnd;
            this.valueEnd = valueEnd;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);

        public float Evaluate(float time)
        {
            float s = Mathf.Clamp((time - timeStart) / (timeEnd - timeStart), 0, 1);
            return valueStart + (valueEnd - valueStart) * s * s * (3 - 2 * s);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
