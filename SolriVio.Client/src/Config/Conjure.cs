/*
 * Holds the conjure settings: the number of daily free common draws, the single and ten-draw costs
 * for common and gem conjures, the hero IDs tied to the first draw of each kind, and the entry
 * tables for common and gem ten-draws.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
    
namespace SolriVio.Client.Config
{
    [ConfigClass]
    public class Conjure
    {
        public int CommonConjureFreeTimesPerDay { get; set; }

        public int CommonConjureCost { get; set; }

        public int GemConjureCost { get; set; }

        public int FirstCommonConjureOutputHero { get; set; }

        public int FirstGemConjureOutputHero { get; set; }

        public int TenGemConjureCost { get; set; }

        public int TenCommonConjureCost { get; set; }

        public List<TenConjureOutput> TenCommonConjureOutputs { get; set; }

        public List<TenConjureOutput> TenGemConjureOutputs { get; set; }
    }

    /// <summary>
    /// One row of a ten-draw table, with type and classification codes, an amount, a minimum and
    /// maximum star level, and a Weight, all kept as public fields.
    /// </summary>
    public class TenConjureOutput
    {
        public int ConjureType;
        public int ValueType;
        public int Classify;
        public int Amount;
        public int MinStarLevel;
        public int MaxStarLevel;
        public int Weight;
    }
}
