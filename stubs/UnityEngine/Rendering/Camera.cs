// Stand-in for UnityEngine.Camera (headless engine stub: Camera.main and the aspect, renders nothing).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        bool aspectSet;
        float aspectValue;

        /// <summary>The first enabled camera tagged "MainCamera" in the scene, or null.</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        /// <summary>Width over height: the screen's, unless set.</summary>
        public float aspect
        {
            get { return aspectSet ? aspectValue : (float)Screen.width / Screen.height; }
            set { aspectValue = value; aspectSet = true; }
        }
    }
}
