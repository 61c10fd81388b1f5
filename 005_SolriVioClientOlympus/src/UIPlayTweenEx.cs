namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// The project's UIPlayTween, placed on its panels; it plays the tweens as UIPlayTween does.
    /// </summary>
    public class UIPlayTweenEx : UIPlayTween
    {
    }
}
