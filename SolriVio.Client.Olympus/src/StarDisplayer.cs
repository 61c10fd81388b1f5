using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// A row of star sprites, one child each: SetStarNumber shows the first n in child order and
    /// hides the rest.
    /// </summary>
    public class StarDisplayer : MonoBehaviour
    {
        public void SetStarNumber(int number)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i < number);
            }
        }
    }
}
