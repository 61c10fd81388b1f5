/*
 * Attribute that pairs a GUIPanel with a PanelAnimType; its constructor sets both public fields.
 */
using System;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 镜头动画执行器
    /// </summary>
    public class CameraAnimDelegateAttribute : Attribute
    {
        public GUIPanel GuiPanel;
        public PanelAnimType PanelAnimType;
        public CameraAnimDelegateAttribute(GUIPanel guiPanel, PanelAnimType type)
        {
            GuiPanel = guiPanel;
            PanelAnimType = type;
        }
    }
}
