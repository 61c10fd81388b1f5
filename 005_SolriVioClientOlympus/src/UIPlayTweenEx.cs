namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// The project's UIPlayTween, placed on its panels; it plays the tweens as UIPlayTween does.
    /// With an OnActivate trigger it plays forward whenever its object is activated: the callers
    /// (the grid's boss meeting, event models) only activate the object and wait for onFinished.
    /// </summary>
    public class UIPlayTweenEx : UIPlayTween
    {
        void OnEnable()
        {
            if (trigger == AnimationOrTween.Trigger.OnActivate || trigger == AnimationOrTween.Trigger.OnActivateTrue)
                Play(true);
        }
    }
}
