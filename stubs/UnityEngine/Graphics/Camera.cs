// Stand-in for Unity's UnityEngine.Camera: holds the values set on it and does the projection
// math of a pinhole camera (screen and viewport points, rays); renders nothing.
using System;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        private float[] cullDistances = new float[32];

        public RenderTexture targetTexture { get; set; }
        public float farClipPlane { get; set; } = 1000f;
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;

        /// <summary>Per-layer cull distances; a copy of the 32 values is kept, as Unity does.</summary>
        public float[] layerCullDistances
        {
            get => (float[])cullDistances.Clone();
            set
            {
                if (value == null || value.Length != 32)
                {
                    Debug.LogError("Array needs to contain exactly 32 floats for layerCullDistances.");
                    return;
                }
                cullDistances = (float[])value.Clone();
            }
        }

        // Unity's defaults; the game never changes them.
        internal float fieldOfView = 60f;
        internal float nearClipPlane = 0.3f;
        internal bool orthographic;

        /// <summary>The target texture's size, else the screen's.</summary>
        internal int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        internal int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        internal float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        /// <summary>Camera space looks down -z, as in Unity.</summary>
        public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f));

        /// <summary>x and y from 0 to 1 across the view, z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var halfHeight = HalfHeightAt(local.z);
            var halfWidth = halfHeight * aspect;
            var x = halfWidth == 0f ? 0.5f : 0.5f + local.x / (2f * halfWidth);
            var y = halfHeight == 0f ? 0.5f : 0.5f + local.y / (2f * halfHeight);
            return new Vector3(x, y, local.z);
        }

        /// <summary>A ray from the near plane through the screen point (pixels, from bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var vx = pixelWidth == 0 ? 0f : pos.x / pixelWidth - 0.5f;
            var vy = pixelHeight == 0 ? 0f : pos.y / pixelHeight - 0.5f;
            var rotation = transform.rotation;
            if (orthographic)
            {
                var offset = new Vector3(vx * 2f * orthographicSize * aspect, vy * 2f * orthographicSize, nearClipPlane);
                return new Ray(transform.position + rotation * offset, rotation * Vector3.forward);
            }
            var halfHeight = HalfHeightAt(nearClipPlane);
            var local = new Vector3(vx * 2f * halfHeight * aspect, vy * 2f * halfHeight, nearClipPlane);
            return new Ray(transform.position + rotation * local, (rotation * local).normalized);
        }

        private float HalfHeightAt(float depth)
        {
            if (orthographic) return orthographicSize;
            return depth * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
        }
    }
}
