/*
 * Abstract base for ban-word checks: a subclass loads its words through an initPatterns overload,
 * each word becomes a regex that allows spaces and asterisks between its letters, and
 * ContainBandWord reports whether any regex matches anywhere in a string.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
namespace SolriVio.Base
{
    public abstract class BaseBanWordCore
    {
        protected List<Regex> banWordRegexList;
        public BaseBanWordCore()
        {
        }

        public bool ContainBandWord(string word)
        {
            // Before any initPatterns call, or for a null word, the answer is false rather than an
            // exception.
            if (banWordRegexList == null || word == null)
            {
                return false;
            }
            foreach (Regex reg in banWordRegexList)
            {
                if (reg.IsMatch(word))
                {
                    return true;
                }
            }
            return false;
        }
        protected void initPatterns(List<string> banWords)
        {
            if (banWords == null)
            {
                return;
            }
            // Each call replaces the whole list; a null argument returns early and keeps the
            // earlier list.
            banWordRegexList = new List<Regex>(banWords.Count);
            foreach (string words in banWords)
            {
                banWordRegexList.Add(new Regex(createPattern(words)));
            }
        }

        protected void initPatterns(string[] banWords)
        {
            if (banWords == null)
            {
                return;
            }
            banWordRegexList = new List<Regex>(banWords.Length);
            foreach (string words in banWords)
            {
                banWordRegexList.Add(new Regex(createPattern(words)));
            }
        }

        protected string createPattern(string banWord)
        {
            StringBuilder sb = new StringBuilder();
            // Each character is followed by "[ \*]*", so "ab" becomes "a[ \*]*b[ \*]*" and matches
            // "a b" or "a*b"; characters go in unescaped, so they keep their regex meaning.
            char[] chars = banWord.ToCharArray();

            foreach (char word in chars)
            {
                sb.Append(word);
                sb.Append("[ \\*]*");
            }
            return sb.ToString();
        }
    }
}
