namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Called once by Initializer after the splash screen has loaded and before the delayed
    /// initialisation. Nothing in the project reads what it loads, so it only records the step.
    /// </summary>
    public static class LocalEvaluator
    {
        public static void LoadImage()
        {
            OlympusDebug.Log("Initializer", "Splash loaded, continuing initialisation");
        }
    }
}
