/*
 * Attribute holding one flag, ShowCharacter, which stays false unless the constructor is given
 * true.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ShowCharacterAttribute : System.Attribute
    {
        public bool ShowCharacter = false;

        public ShowCharacterAttribute()
        {
            ShowCharacter = false;
        }

        public ShowCharacterAttribute(bool showCharacter)
        {
            ShowCharacter = showCharacter;
        }
    }
}
