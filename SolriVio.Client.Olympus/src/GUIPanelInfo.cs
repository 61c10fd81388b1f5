using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Data holder for a camera panel with its old and target camera settings and highlighted
    /// model.
    /// </summary>
    public class GUIPanelInfo
    {
        /// <summary> 摄像机面板 </summary>
        public GUIPanel Panel;
        /// <summary> 旧摄像机参数 </summary>
        public CameraTransformInfo OldCameraTransform;
        /// <summary> 目标摄像机参数 </summary>
        public CameraTransformInfo DestCameraTransform;
        /// <summary> 摄像机高亮模型 </summary>
        public GameObject HighlightGo;
    }
}
