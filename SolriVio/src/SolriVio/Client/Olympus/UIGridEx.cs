namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// The project's grid widget; it lays its children out as UIGrid does.
    /// </summary>
    public class UIGridEx : UIGrid
    {
    }
}
