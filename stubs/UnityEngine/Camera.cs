// Stand-in for the Unity engine: Camera, a perspective or orthographic view from its Transform; it projects points between world and screen but draws nothing.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private bool m_bOrthographic;
		private float m_fOrthographicSize = 5f;
		private float m_fFieldOfView = 60f;
		private float m_fNearClipPlane = 0.3f;
		private float m_fFarClipPlane = 1000f;
		private int m_nCullingMask = -1;
		private RenderTexture m_targetTexture;

		// The enabled camera of an active object tagged "MainCamera", or else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject gameObject in Engine.AllGameObjects())
				{
					if (!gameObject.activeInHierarchy)
					{
						continue;
					}
					Camera camera = gameObject.GetComponent<Camera>();
					if (camera == null || !camera.enabled)
					{
						continue;
					}
					if (gameObject.tag == "MainCamera")
					{
						return camera;
					}
					if (first == null)
					{
						first = camera;
					}
				}
				return first;
			}
		}

		public bool orthographic
		{
			get { return m_bOrthographic; }
			set { m_bOrthographic = value; }
		}

		// Half the height of the view in world units, when orthographic.
		public float orthographicSize
		{
			get { return m_fOrthographicSize; }
			set { m_fOrthographicSize = value; }
		}

		// The vertical angle of the view in degrees, when perspective.
		public float fieldOfView
		{
			get { return m_fFieldOfView; }
			set { m_fFieldOfView = value; }
		}

		public float nearClipPlane
		{
			get { return m_fNearClipPlane; }
			set { m_fNearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_fFarClipPlane; }
			set { m_fFarClipPlane = value; }
		}

		// Bit n set: objects on layer n are drawn.
		public int cullingMask
		{
			get { return m_nCullingMask; }
			set { m_nCullingMask = value; }
		}

		// Where the camera renders to instead of the screen, or null.
		public RenderTexture targetTexture
		{
			get { return m_targetTexture; }
			set { m_targetTexture = value; }
		}

		// The pixels that the camera covers: the whole target texture, or the whole screen.
		public Rect pixelRect
		{
			get
			{
				if (m_targetTexture != null)
				{
					return new Rect(0f, 0f, m_targetTexture.width, m_targetTexture.height);
				}
				return new Rect(0f, 0f, Screen.width, Screen.height);
			}
		}

		// Width over height of pixelRect.
		public float aspect
		{
			get
			{
				Rect rect = pixelRect;
				return rect.height > 0f ? rect.width / rect.height : 1f;
			}
		}

		// The OpenGL-style projection from camera space (looking down -z) to clip space.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_bOrthographic)
				{
					float fHalfWidth = m_fOrthographicSize * aspect;
					return Matrix4x4.Ortho(-fHalfWidth, fHalfWidth, -m_fOrthographicSize, m_fOrthographicSize, m_fNearClipPlane, m_fFarClipPlane);
				}
				return Matrix4x4.Perspective(m_fFieldOfView, aspect, m_fNearClipPlane, m_fFarClipPlane);
			}
		}

		// Half the height of the view at the given distance in front of the camera.
		private float HalfHeightAt(float fDistance)
		{
			if (m_bOrthographic)
			{
				return m_fOrthographicSize;
			}
			return fDistance * (float)Math.Tan(m_fFieldOfView * Mathf.Deg2Rad * 0.5f);
		}

		// A world point in pixels (x, y from the bottom left of pixelRect) and z, its distance in front
		// of the camera in world units.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Quaternion qRotation = transform.rotation;
			Vector3 vLocal = qRotation.Conjugate() * (position - transform.position);
			float fHalfHeight = HalfHeightAt(vLocal.z);
			float fHalfWidth = fHalfHeight * aspect;
			Rect rect = pixelRect;
			float fX = rect.xMin + (vLocal.x / fHalfWidth + 1f) * 0.5f * rect.width;
			float fY = rect.yMin + (vLocal.y / fHalfHeight + 1f) * 0.5f * rect.height;
			return new Vector3(fX, fY, vLocal.z);
		}

		// The world point at pixel (x, y) and z world units in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect rect = pixelRect;
			float fNdcX = (position.x - rect.xMin) / rect.width * 2f - 1f;
			float fNdcY = (position.y - rect.yMin) / rect.height * 2f - 1f;
			float fHalfHeight = HalfHeightAt(position.z);
			float fHalfWidth = fHalfHeight * aspect;
			Vector3 vLocal = new Vector3(fNdcX * fHalfWidth, fNdcY * fHalfHeight, position.z);
			return transform.position + transform.rotation * vLocal;
		}

		// Renders the camera now: its scripts get OnPreRender and OnPostRender; nothing is drawn.
		public void Render()
		{
			Engine.RenderCamera(this);
		}
	}
}
