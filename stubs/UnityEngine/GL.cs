// Stand-in for the Unity engine: GL, immediate-mode drawing; there is no graphics device, so every call draws nothing.
namespace UnityEngine
{
	public class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}

		public static void LoadOrtho()
		{
		}

		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Color(Color c)
		{
		}

		public static void TexCoord(Vector3 v)
		{
		}

		public static void TexCoord2(float x, float y)
		{
		}

		public static void Vertex(Vector3 v)
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
		}
	}
}
