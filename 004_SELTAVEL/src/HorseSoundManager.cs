/*
 * Plays a neigh at a given transform on request. While it lives, it also plays random horse sounds
 * from a random tracked horse at intervals of 3 to 10 seconds. The chance of a sound rises with
 * the number of horses.
 */
using MHUtils;
using System.Collections;
using UnityEngine;

namespace SELTAVEL {
	public class HorseSoundManager : Singleton<HorseSoundManager> {
		[System.Serializable]
		class HorseSound {
			public AudioClip soundEffect;
			public float volume = 1f;
			/// <summary>
			/// Not read by routine_RandomSound, which picks entries uniformly.
			/// </summary>
			public int randomWeight = 1;
		}

		[SerializeField] HorseSound[] randomSounds = null;
		[SerializeField] AudioClip neighSound = null;

		void Start() {
			StartCoroutine(routine_RandomSound());
		}
		
		public void Do_PlayNeigh(Transform positionTransform) {
			AudioManager.Do_Play(neighSound, AudioManager.Channel.SFX, positionTransform, 1f, 1f);
		}

		IEnumerator routine_RandomSound() {
			while (true) {
				yield return new WaitForSeconds(Random.Range(3f, 10f));

				int horseCount = TrackInstances<Instance_Horse>.Get_InstanceCount();
				if (horseCount == 0) {
					continue;
				}
				// The roll is 0 to 19, and a sound plays only when it is below the horse count. So
				// 5 horses give a 25% chance, and 20 or more always play.
				if (Random.Range(0, 20) >= horseCount) {
					continue;
				}

				var audio = randomSounds[Random.Range(0, randomSounds.Length)];
				Debug.Log("Playing " + audio.soundEffect.name);
				AudioManager.Do_Play(audio.soundEffect, AudioManager.Channel.SFX,
					TrackInstances<Instance_Horse>.Get_RandomInstance().transform, audio.volume, 1f);
			}
		}
	}
}
