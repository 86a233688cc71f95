/*
 * Converts a screen position to a world point on the main camera's near clip plane, or returns the
 * zero vector when there is no main camera.
 */
using UnityEngine;

namespace _Project.Scripts.Utils
{
    public static class Helper
    {
        /// <summary>
        /// Looked up through Camera.main on each access rather than cached.
        /// </summary>
        public static Camera MainCamera => Camera.main;

        public static Vector3 ScreenToWorld(Vector3 screenPoint)
        {
            if (MainCamera)
            {
                screenPoint.z = MainCamera.nearClipPlane;
                return MainCamera.ScreenToWorldPoint(screenPoint);
            }
            
            return Vector3.zero;
        }
    }
}
