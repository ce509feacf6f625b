/*
 * Shows a random sprite from the first four on start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
    public class Social : MonoBehaviour
    {
        public Image img;
        public Sprite[] sprity;

        void Start()
        {
            // The int upper bound is exclusive, giving indices 0 to 3.
            img.sprite = sprity[Random.Range(0, 4)];
        }
    }
}
