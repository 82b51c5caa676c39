// Stand-in for Unity's AI, SceneManagement and UIElements modules: only what the scripts and the example call.
using System;

namespace UnityEngine.UIElements { }

namespace UnityEngine.AI
{
    // Walks on the ground (y = 0) straight toward its destination.
    public class NavMeshAgent : Component
    {
        public float speed = 3.5f;
        Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        void Update()
        {
            Vector3 from = transform.position, way = new(destination.x - from.x, 0, destination.z - from.z);
            transform.position = new Vector3(from.x, 0, from.z) + way.normalized * Math.Min(speed * Time.deltaTime, way.magnitude);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The build's scenes: each lays its objects out, as the host gives them.
        public static Action[] scenes;

        public static void LoadScene(int sceneBuildIndex)
        {
            // This loads at once, where Unity finishes loading in the next frame.
            Object.scene.Clear();
            scenes[sceneBuildIndex]();
        }
    }
}
