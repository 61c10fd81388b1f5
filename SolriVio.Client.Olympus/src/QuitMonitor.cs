using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 退出监视器.
    /// </summary>
    public class QuitMonitor : MonoBehaviour
    {
        /// <summary>
        /// Unity事件.
        /// </summary>
        void Update()
        {
            /// 等待用户按下Escape键触发退出事件.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                /// 触发退出界面弹出事件.
                QuitDialog.Instance.FireQuit();
            }
        }
    }
}
