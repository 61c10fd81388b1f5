namespace SolriVio.Message
{
    /// <summary>
    /// Message codes of the common messages, below the combat (0x1000) and game (8192) ranges.
    /// </summary>
    public static class Category
    {
        public enum Common : short
        {
            Ping = 1,
            Reply = 2,
            PromptOK = 3
        }
    }
}
