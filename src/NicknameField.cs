/*
 * Shows the stored nickname when enabled and passes edited text to Options.SetNick, which ignores
 * blank input.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
    public class NicknameField : MonoBehaviour
    {
        public void SaveNick()
        {
            Options.SetNick(GetComponent<InputField>().text);
        }

        private void OnEnable()
        {
            GetComponent<InputField>().text = Options.NickName;
        }
    }
}
