// Stand-in for UnityEngine.Camera (Unity 4): only the orthographic projection is modelled (orthographicSize is half
// the view's height in world units, the width follows Screen's aspect); screen points are in pixels from the bottom left.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float aspect { get { return Screen.width / (float)Screen.height; } }

        // The camera on the active object tagged MainCamera.
        public static Camera main
        {
            get { GameObject g = GameObject.FindGameObjectWithTag("MainCamera"); return g ? g.GetComponent<Camera>() : null; }
        }

        // The point on the camera's plane under the screen point.
        Vector3 PlanePoint(Vector3 p)
        {
            float dx = (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect;
            float dy = (p.y / Screen.height - 0.5f) * 2f * orthographicSize;
            return transform.position + transform.right * dx + transform.up * dy;
        }

        public Ray ScreenPointToRay(Vector3 position) { return new Ray(PlanePoint(position), transform.forward); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return PlanePoint(position) + transform.forward * position.z; }
    }
}
