// Plain stand-in of Unity's UI, events, navigation, scene and video modules (not Unity), with only what the game and the example call.
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.AI
{
    // No mesh: the agent goes in a straight line to its destination at its speed.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        public Vector3 velocity;
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        void Update()
        {
            velocity = Vector3.zero;
            if (isStopped || destination == null)
            {
                return;
            }
            Vector3 way = destination.Value - transform.position;
            if (way.magnitude <= speed * Time.deltaTime)
            {
                transform.position = destination.Value;
                destination = null;
                return;
            }
            velocity = way * (speed / way.magnitude);
            transform.position += velocity * Time.deltaTime;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    // A load destroys the scene's objects but those kept by DontDestroyOnLoad, then the host's builder makes the new scene.
    public static class SceneManager
    {
        static int current;

        public static Scene GetActiveScene() => new Scene { buildIndex = current };

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.roots.Where(go => !go.keep).ToList().ForEach(Object.Destroy);
            current = sceneBuildIndex;
            Engine.building = true;
            Engine.scenes[sceneBuildIndex]();
            Engine.building = false;
            Engine.roots.ToList().ForEach(Engine.Activate);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => new AsyncOperation { sceneBuildIndex = sceneBuildIndex };
    }
}

namespace UnityEngine.Video
{
    // Playing for its length, which the host sets, raises loopPointReached.
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;
        public double length;
        public double time;
        bool playing;

        public void Play() => playing = true;

        void Update()
        {
            time += playing ? Time.deltaTime : 0;
            if (playing && time >= length)
            {
                playing = false;
                loopPointReached?.Invoke(this);
            }
        }
    }
}
