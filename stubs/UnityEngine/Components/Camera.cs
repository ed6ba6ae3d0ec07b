// Stand-in for Unity's Camera: finds the main camera and maps world points to the screen by a fixed linear map; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Screen pixels per world unit in WorldToScreenPoint.</summary>
        private const float PixelsPerUnit = 20f;
        private static readonly List<Camera> _all = new List<Camera>();

        static Camera()
        {
            EngineLoop.OnReset += _all.Clear;
        }

        public Camera()
        {
            _all.Add(this);
        }

        public DepthTextureMode depthTextureMode { get; set; }

        /// <summary>The first enabled camera, in creation order, on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                _all.RemoveAll(c => c == null);
                return _all.Find(c => c.enabled && c.gameObject.activeInHierarchy && !c.gameObject.IsTemplate && c.CompareTag("MainCamera"));
            }
        }

        /// <summary>
        /// A top-down view from this camera: x and z away from the camera's position give the screen x and y (20 pixels a unit,
        /// the camera over the middle of the screen); z of the result is the distance from the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(d.x * PixelsPerUnit + Screen.width * 0.5f, d.z * PixelsPerUnit + Screen.height * 0.5f, d.magnitude);
        }
    }

    public enum DepthTextureMode
    {
        None,
        Depth
    }
}
