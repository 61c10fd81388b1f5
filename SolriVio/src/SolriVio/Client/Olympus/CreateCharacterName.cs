/*
 * Builds family and given name lists from two static text assets when the component wakes. The
 * assets must be assigned before Awake runs. Each line becomes one entry once spaces and carriage
 * returns are removed and blank lines are reduced.
 */
using System;

using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class CreateCharacterName : MonoBehaviour
    {
        private void Awake()
        {
            if (CreateCharacterName.FamilyNameAsset != null)
            {
                string lines = FamilyNameAsset.text;
                lines = lines.Replace(" ", string.Empty);
                lines = lines.Replace("\r", string.Empty);
                // One pass does not collapse every run: "a\n\n\nb" becomes "a\n\nb", which still
                // splits into an empty entry. A trailing newline also leaves an empty last entry.
                lines = lines.Replace("\n\n", "\n");

                this.FamilyNames = lines.Split('\n');
            }

            if (CreateCharacterName.GivenNameAsset != null)
            {
                string lines = GivenNameAsset.text;
                lines = lines.Replace(" ", string.Empty);
                lines = lines.Replace("\r", string.Empty);
                lines = lines.Replace("\n\n", "\n");

                this.GivenNames = lines.Split('\n');
            }
        }


        /// <summary>
        /// The getter is private, so only this class reads the asset; others can only assign it.
        /// </summary>
        public static TextAsset FamilyNameAsset { private get; set; }

        public static TextAsset GivenNameAsset { private get; set; }

        public string[] FamilyNames { get; private set; }

        public string[] GivenNames { get; private set; }
    }
}
