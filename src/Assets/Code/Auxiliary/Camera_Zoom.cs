using UnityEngine;
using RTLTMPro;

namespace Assets.Code.Auxiliary
{
    public class Camera_Zoom : MonoBehaviour
    {
        private bool zoom = false;

        /// <summary>
        /// When zoom is on, the scroll wheel changes the camera's field of view each frame. For
        /// example, one 0.1 scroll step adds 1 degree. The result is kept between 15 and 90.
        /// </summary>
        void Update()
        {

            if (zoom == true)
            {
                // Example speed for mouse zoom. Adjust scrolling speed to fit your Application.
                float zoomSpeed = 10.0f;
                // Zoom out field of view to "see more of the scene"
                float maxFieldOfView = 90.0f;
                // Zoom in field of view to "see less of the scene"
                float minFieldOfView = 15.0f;
                // Current Camera from current GameObject the script is attached to 
                Camera camera = GetComponent<Camera>();
                // Field of View, based off default "Mouse ScrollWheel" input axes. (scroll wheel)
                float fieldOfView = camera.fieldOfView;
                // Apply mouse mouvement (in this case scrollwheel, which is what "Mouse Scrollwheel" input represents).
                fieldOfView += Input.GetAxis("Mouse ScrollWheel") * zoomSpeed;
                // Prevent zooming off the edges of desired fieldOfView
                fieldOfView = Mathf.Clamp(fieldOfView, minFieldOfView, maxFieldOfView);
                // Appy modifications, mimics zoom effect by adjusting the camera's perspective.
                GetComponent<Camera>().fieldOfView = fieldOfView;
           
        }
    }
        /// <summary>
        /// Zoom starts from the inspector context menu and, once started, is never switched off
        /// here.
        /// </summary>
        [ContextMenu("Start Zoom")]
        public void StartZoom()
        {
            zoom = true;
        }
}
}
