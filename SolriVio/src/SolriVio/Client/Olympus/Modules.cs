/*
 * Component that only stores the string list moduleList for other code to read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Modules : MonoBehaviour
    {
        public List<string> moduleList;
    }
}
