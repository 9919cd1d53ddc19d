using UnityEngine;

namespace Zappar
{
	/// <summary>
	/// One sighting of a code, filled by ZapparTexture: the code's value, its centre and corners in
	/// tracking-camera pixels, its size as fractions of the camera's width and height, and its
	/// rotation in degrees.
	/// </summary>
	public class ZapparInfo
	{
		public long codeValue;
		public Vector3 center;
		public Vector3 topLeft;
		public Vector3 topRight;
		public Vector3 bottomLeft;
		public Vector3 bottomRight;
		public Vector2 scale;
		public float rotation;
	}
}
