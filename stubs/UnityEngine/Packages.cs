// Stand-in for Unity packages: UnityEngine.UI.Text (uGUI), URP's PixelPerfectCamera, Cinemachine's CinemachineConfiner.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
    public class PixelPerfectCamera : MonoBehaviour
    {
        [SerializeField] int m_AssetsPPU = 100;

        // Fewer pixels a unit show more of the world: the camera's size follows the screen height.
        public int assetsPPU
        {
            get => m_AssetsPPU;
            set
            {
                m_AssetsPPU = value;
                Camera cam = GetComponent<Camera>();
                if (cam != null) cam.orthographicSize = Screen.height / (2f * value);
            }
        }
    }
}

namespace Cinemachine
{
    public class CinemachineConfiner : MonoBehaviour
    {
        public float m_Damping;
    }
}
