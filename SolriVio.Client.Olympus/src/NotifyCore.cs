/*
 * Static entry points that pass text notices and force-change values to GUIResource, which does
 * the displaying.
 */
namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 通知核心.
    /// </summary>
    public class NotifyCore
    {
        /// <summary>
        /// 显示文本类型通知.
        /// </summary>
        public static void DisplayTextNotify(string message)
        {
            GUIResource.DisplayNotify(message);
        }

        /// <summary>
        /// 显示战力变化通知.
        /// </summary>
        public static void DisplayForceChanged(int value)
        {
            GUIResource.DisplayForceChanged(value);
        }
    }
}
