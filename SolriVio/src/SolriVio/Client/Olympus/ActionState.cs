namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// The states of a BaseAction, in the fixed order it goes through them.
    /// </summary>
    public enum ActionState
    {
        Init,
        ResourcePreloadStart,
        ResourcePreloaded,
        Startup,
        Finished,
    }
}
