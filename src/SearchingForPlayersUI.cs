/*
 * After hiding a linked object, runs a timed counter from 1/8 to 8/8 spread evenly over the given
 * duration.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
    public class SearchingForPlayersUI : MonoBehaviour
    {
        public Text Text;
        public GameObject DisableOnCountDown;

        public void StartCounting(float waitDuration)
        {
            DisableOnCountDown.SetActive(false);
            StartCoroutine(CountingCoroutine(waitDuration));
        }
        
        private IEnumerator CountingCoroutine(float waitDuration)
        {
            int count = 1;
            while (count <= 8)
            {
                Text.text = string.Format("SEARCHING FOR PLAYERS ({0}/8)", count);
                // Each step lasts an eighth of the duration: 4 seconds gives 0.5 seconds per step,
                // and the text is left at 8/8.
                yield return new WaitForSeconds(waitDuration / 8);
                ++count;
            }
        }
    }
}
