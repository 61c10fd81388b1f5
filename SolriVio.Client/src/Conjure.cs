/*
 * Enums for conjure kinds and conjure outputs. Each one's first member is its default.
 */
namespace SolriVio.Client
{
    public enum ConjureType
    {
        Common,
        Gem
    }

    public enum ConjureOutputType
    {
        SoulOfHero,
        Hero,
        Faith,
        Item,
        Money
    }
}
