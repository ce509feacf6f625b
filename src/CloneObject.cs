/*
 * Awake adds Times copies of Object under the same parent at unit scale. Start shows a random
 * sprite and plays a random clip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

namespace IOGame
{
	public class CloneObject : MonoBehaviour
	{
		public GameObject Object;

		public int Times;

		public Image img;

		public Sprite[] sprity;

		public AudioClip[] zvuky;

		private void Awake()
		{
			for (int i = 0; i < Times; i++)
			{
				GameObject clone = UnityEngine.Object.Instantiate(Object);
				clone.transform.SetParent(Object.transform.parent);
				clone.transform.localScale = Vector3.one;
			}
		}

		private void Start()
		{
			// The integer ranges are exclusive, so sprites 0 to 3 and clips 0 to 6 are picked; the
			// arrays need at least 4 and 7 entries.
			img.sprite = sprity[UnityEngine.Random.Range(0, 4)];
			GetComponent<AudioSource>().clip = zvuky[UnityEngine.Random.Range(0, 7)];
			GetComponent<AudioSource>().Play();
		}
	}
}
