/*
 * Shows one text banner at a time through a static instance that registers in Awake and clears
 * itself on destroy. ShowText replaces any message on screen and hides the text and background
 * after the given seconds. Calls are dropped when there is no instance or after Disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
	public class MessageUI : MonoBehaviour
	{
		private static MessageUI s_Instance;

		private Image m_Background;

		private Text m_Text;

		private void Awake()
		{
			s_Instance = this;
			m_Background = GetComponent<Image>();
			m_Text = GetComponentInChildren<Text>();
			m_Text.enabled = false;
		}

		private void OnDestroy()
		{
			if (this == s_Instance)
			{
				s_Instance = null;
			}
		}

		public static void ShowText(string message, float duration)
		{
			if (s_Instance != null)
			{
				if (s_Instance.enabled)
				{
					// Stopping the previous coroutine keeps its hide step from cutting the new
					// message short.
					s_Instance.StopAllCoroutines();
					s_Instance.StartCoroutine(s_Instance.ShowTextCoroutine(message, duration));
				}
			}
		}

		public static void Disable()
		{
			// Needs a live instance.
			s_Instance.enabled = false;
		}

		private IEnumerator ShowTextCoroutine(string message, float duration)
		{
			m_Text.text = message;
			m_Text.enabled = true;
			m_Background.enabled = true;
			yield return new WaitForSeconds(duration);
			m_Text.enabled = false;
			m_Background.enabled = false;
		}
	}
}
