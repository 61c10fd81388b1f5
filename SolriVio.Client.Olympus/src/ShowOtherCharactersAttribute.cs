/*
 * Attribute holding one flag, ShowOtherCharacters, which stays false unless the constructor is
 * given true.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ShowOtherCharactersAttribute : System.Attribute
    {
        public bool ShowOtherCharacters = false;

        public ShowOtherCharactersAttribute()
        {
            ShowOtherCharacters = false;
        }

        public ShowOtherCharactersAttribute(bool showOtherCharacters)
        {
            ShowOtherCharacters = showOtherCharacters;
        }
    }
}
