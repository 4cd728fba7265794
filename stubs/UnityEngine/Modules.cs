// Stand-ins for UnityEngine's UI, SceneManagement, InputSystem and AI modules (not the real engine):
// UI data, scene loading, PlayerInput messages and a NavMeshAgent that walks straight, with no navmesh.
using System;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Slider : Behaviour
    {
        [SerializeField] float m_Value;
        public Action<float> onValueChanged;

        public float value
        {
            get => m_Value;
            set
            {
                // The value is stored as given, with no clamping. Unity's Slider clamps it to
                // minValue..maxValue, and rounds it when wholeNumbers is set, before notifying
                // listeners.
                if (m_Value == value)
                    return;
                m_Value = value;
                onValueChanged?.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);

        internal static void RaiseLoaded(int index) => sceneLoaded?.Invoke(new Scene { buildIndex = index }, LoadSceneMode.Single);
    }
}

namespace UnityEngine.InputSystem
{
    public class PlayerInput : Behaviour { }

    public class InputValue
    {
        readonly object value;
        public InputValue(object value) => this.value = value;

        public bool isPressed => value switch
        {
            float f => f >= 0.5f,
            Vector2 v => v.magnitude >= 0.5f,
            _ => true,
        };

        public T Get<T>() => value is T t ? t : default;
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance;
        public bool isStopped;
        Vector3 target;
        bool path;

        public bool hasPath => enabled && path;
        public Vector3 velocity { get; private set; }
        public Vector3 desiredVelocity { get; private set; }

        public Vector3 destination
        {
            get => target;
            set
            {
                target = value;
                path = enabled;
            }
        }

        public float remainingDistance
        {
            get
            {
                Vector3 d = target - transform.position;
                d.y = 0;
                return hasPath ? d.magnitude : 0f;
            }
        }

        internal void Tick(float dt)
        {
            velocity = desiredVelocity = Vector3.zero;
            float distance = remainingDistance;
            if (!hasPath || distance <= stoppingDistance)
                return;
            Vector3 dir = target - transform.position;
            dir.y = 0;
            dir = dir.normalized;
            desiredVelocity = dir * speed;
            if (isStopped)
                return;
            velocity = desiredVelocity;
            transform.position += dir * Mathf.Min(speed * dt, distance);
            transform.rotation = Quaternion.LookRotation(dir);
        }
    }
}
