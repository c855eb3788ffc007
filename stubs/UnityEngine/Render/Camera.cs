// Stands in for Unity's engine (UnityEngine.Camera): plain: keeps the state it is given and renders nothing.
// The projections between world, viewport and screen still compute from the camera's transform, its field of
// view or orthographic size, and the screen size.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's enum, this one has no Nothing value (4) and no Color alias for SolidColor.
	/// </summary>
	public enum CameraClearFlags
	{
		Skybox = 1, SolidColor = 2, Depth = 3
	}

	public enum DepthTextureMode
	{
		/// <summary>
		/// Only None exists in this stub; Unity's enum also has the Depth, DepthNormals and
		/// MotionVectors flags.
		/// </summary>
		None = 0
	}

	public enum TransparencySortMode
	{
		Default, Perspective, Orthographic
	}

	public partial class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		public DepthTextureMode depthTextureMode;
		public TransparencySortMode transparencySortMode;
		float fixedAspect = -1f;

		public Camera()
		{
			cameras.Add(this);
		}

		// The enabled camera, in an active object, tagged MainCamera: of several, the one enabled last.
		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				for (int i = all.Length - 1; i >= 0; i--)
					if (all[i].CompareTag("MainCamera"))
						return all[i];
				return null;
			}
		}

		void OnEnable()
		{
			cameras.Remove(this);
			cameras.Add(this);
		}

		public static Camera[] allCameras
		{
			get
			{
				cameras.RemoveAll(c => c == null);
				return cameras.FindAll(c => c.isActiveAndEnabled).ToArray();
			}
		}

		public float aspect
		{
			get { return fixedAspect > 0f ? fixedAspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { fixedAspect = value; }
		}

		int targetWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		int targetHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * targetWidth, rect.y * targetHeight, rect.width * targetWidth, rect.height * targetHeight); }
			set { rect = new Rect(value.x / targetWidth, value.y / targetHeight, value.width / targetWidth, value.height / targetHeight); }
		}

		public int pixelWidth
		{
			get { return (int)pixelRect.width; }
		}

		public int pixelHeight
		{
			get { return (int)pixelRect.height; }
		}

		/// <summary>
		/// Does nothing in this stub; Unity's RenderWithShader renders the camera once with the
		/// replacement shader.
		/// </summary>
		public void RenderWithShader(Shader shader, string replacementTag)
		{
		}

		// Half the view's height at one unit in front of the camera (perspective), or half its height (orthographic).
		float halfHeightAt(float distance)
		{
			return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = halfHeightAt(local.z);
			if (h == 0f)
				return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(0.5f + 0.5f * local.x / (h * aspect), 0.5f + 0.5f * local.y / h, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = halfHeightAt(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic)
				return new Ray(origin, transform.rotation * Vector3.forward);
			return new Ray(origin, (origin - transform.position).normalized);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
