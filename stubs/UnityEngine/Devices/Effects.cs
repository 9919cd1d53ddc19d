// Stand-in for the engine's visual effects with nothing drawn: particle systems (playing for their duration), line
// renderers and mesh filters holding their data, editor gizmos, and the handle of an asynchronous operation.
namespace UnityEngine
{
    /// <summary>A blank system plays once for the engine's default duration, 5 s; Play and Stop reach its child systems.</summary>
    public class ParticleSystem : Component
    {
        const float Duration = 5f;
        public Color startColor = Color.white;
        bool playing;
        float startTime;

        public bool isPlaying
        {
            get { return playing && gameObject.activeInHierarchy && Time.time < startTime + Duration; }
        }

        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.playing = true;
                ps.startTime = Time.time;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.playing = false;
            }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    /// <summary>Editor drawing; the player never calls OnDrawGizmos, so these draw nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    /// <summary>What Resources.UnloadUnusedAssets answers; done at once, so a coroutine yielding it resumes next frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            get { return true; }
        }
    }
}
