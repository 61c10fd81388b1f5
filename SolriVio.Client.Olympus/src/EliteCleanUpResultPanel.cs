/*
 * Shows the elite mission's caption and name on the cleanup result panel; all other behaviour is
 * inherited.
 */
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    public class EliteCleanUpResultPanel : BaseCleanUpResultPanel
    {
        protected override void redrawLabelCaption()
        {
            labelCaption.text = Utils.GetEliteMissionCaptionAndName(selectedStage);
        }
    }
}
