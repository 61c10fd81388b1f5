/*
 * Attribute holding one flag, ShowCharacterName, which stays false unless the constructor is given
 * true.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ShowCharacterNameAttribute : System.Attribute
    {
        public bool ShowCharacterName = false;

        public ShowCharacterNameAttribute()
        {
            ShowCharacterName = false;
        }

        public ShowCharacterNameAttribute(bool showCharacterName)
        {
            ShowCharacterName = showCharacterName;
        }
    }
}
