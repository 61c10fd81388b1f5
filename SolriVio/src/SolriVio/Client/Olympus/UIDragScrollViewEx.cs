namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Drags the scroll view it is pointed at (scrollView), as UIDragScrollView does; lists that
    /// build their items at run time set scrollView themselves.
    /// </summary>
    public class UIDragScrollViewEx : UIDragScrollView
    {
    }
}
