/*
 * Sets the result caption to the selected stage's caption and name from
 * Utils.GetMissionCaptionAndName.
 */
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    public class CleanUpResultPanel : BaseCleanUpResultPanel
    {
        protected override void redrawLabelCaption()
        {
            labelCaption.text = Utils.GetMissionCaptionAndName(selectedStage);
        }
    }
}
