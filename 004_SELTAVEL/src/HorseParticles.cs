/*
 * Inspector-button helper that switches on the heart particle object and then plays it.
 */
using NaughtyAttributes;
using UnityEngine;

namespace SELTAVEL {
	public class HorseParticles : MonoBehaviour {
		[SerializeField] ParticleSystem heartParticles = null;

		[Button("Play hearts")]
		public void Do_PlayHearts() {
			heartParticles.gameObject.SetActive(true);
			heartParticles.Play();
		}
	}
}
