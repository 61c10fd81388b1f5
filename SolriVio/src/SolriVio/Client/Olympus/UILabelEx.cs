namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// The project's label widget (dialog text, with TypewriterEx beside it); it holds and shows
    /// its text as UILabel does.
    /// </summary>
    public class UILabelEx : UILabel
    {
    }
}
