// Stand-in for the engine's Matrix4x4: a 4x4 float matrix (row, column indexing) for the few uses the game has.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        private float[] m;

        private float[] Cells
        {
            get { return m ?? (m = new float[16]); }
        }

        public float this[int row, int column]
        {
            get { return m == null ? 0f : m[row * 4 + column]; }
            set { m = (float[])Cells.Clone(); m[row * 4 + column] = value; }
        }

        public static Matrix4x4 identity
        {
            get { return Scale(Vector3.one); }
        }

        /// <summary>Scaling matrix.</summary>
        public static Matrix4x4 Scale(Vector3 v)
        {
            Matrix4x4 r = new Matrix4x4();
            r.m = new float[16];
            r.m[0] = v.x;
            r.m[5] = v.y;
            r.m[10] = v.z;
            r.m[15] = 1f;
            return r;
        }

        /// <summary>Transforms a direction: the upper 3x3 part only, no translation.</summary>
        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                this[0, 0] * v.x + this[0, 1] * v.y + this[0, 2] * v.z,
                this[1, 0] * v.x + this[1, 1] * v.y + this[1, 2] * v.z,
                this[2, 0] * v.x + this[2, 1] * v.y + this[2, 2] * v.z);
        }
    }
}
