namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// The project's UIPlayTween, placed on its panels; it plays the tweens as UIPlayTween does.
    /// With an OnActivate trigger it plays forward whenever its object is activated: the callers
    /// (the grid's boss meeting, event models) only activate the object and wait for onFinished.
    /// A panel that was only hidden under another and is shown again when that one closes (the
    /// current panel is still the closing one) does not open again, so its opening does not replay.
    /// </summary>
    public class UIPlayTweenEx : UIPlayTween
    {
        private bool hiddenWithPanel;

        void OnEnable()
        {
            GUIBehaviour panel = NGUITools.FindInParents<GUIBehaviour>(gameObject);
            if (hiddenWithPanel && panel != null && panel != GUIResource.GetGUIBehaviour(GUIManager.Instance.CurrentPanel))
                return;
            if (trigger == AnimationOrTween.Trigger.OnActivate || trigger == AnimationOrTween.Trigger.OnActivateTrue)
                Play(true);
        }

        void OnDisable()
        {
            hiddenWithPanel = gameObject.activeSelf;
        }
    }
}
