// Stand-in for UnityEngine.Camera and UnityEngine.CameraClearFlags (Unity engine): the camera's settings as
// plain state, Camera.main, and the perspective projections the game's scripts use. Render draws nothing.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_Depth;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] RenderTexture m_TargetTexture;

        // The first enabled camera tagged "MainCamera" among the active objects.
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                    if (camera.enabled && camera.gameObject.CompareTag("MainCamera")) return camera;
                return null;
            }
        }

        public float depth { get { return m_Depth; } set { m_Depth = value; } }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }

        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }

        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }

        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }

        // The viewport rectangle, in fractions of the screen (or of the target texture).
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }

        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        public void Render() { }

        // x and y in viewport fractions, z the distance in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float height = 2f * position.z * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            float width = height * Aspect();
            var local = new Vector3((position.x - 0.5f) * width, (position.y - 0.5f) * height, position.z);
            return transform.position + transform.rotation * local;
        }

        // A pixel of the screen, at distance position.z from the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float screenWidth = TargetWidth(), screenHeight = TargetHeight();
            float vx = (position.x - m_Rect.x * screenWidth) / (m_Rect.width * screenWidth);
            float vy = (position.y - m_Rect.y * screenHeight) / (m_Rect.height * screenHeight);
            return ViewportToWorldPoint(new Vector3(vx, vy, position.z));
        }

        // A ray from the near plane through the given pixel of the screen.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float screenWidth = TargetWidth(), screenHeight = TargetHeight();
            float vx = (position.x - m_Rect.x * screenWidth) / (m_Rect.width * screenWidth);
            float vy = (position.y - m_Rect.y * screenHeight) / (m_Rect.height * screenHeight);
            var origin = ViewportToWorldPoint(new Vector3(vx, vy, m_NearClipPlane));
            return new Ray(origin, (origin - transform.position).normalized);
        }

        float TargetWidth() { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }

        float TargetHeight() { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }

        float Aspect()
        {
            float h = m_Rect.height * TargetHeight();
            return h > 0f ? m_Rect.width * TargetWidth() / h : 1f;
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
}
