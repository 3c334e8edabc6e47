/*
 * Serializable sound configuration made of on/off switches, per-channel volumes and three lists of
 * ClipSet entries. Each entry pairs an AudioClip with a description inherited from Info.
 * AudioManager reads the flags and volumes and looks clips up by description through these
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Template.Helpers
{
    [Serializable]
    public class SoundSettings
    {
        public bool autoStartMusic;

        public bool effectsOn = true;
        public bool musicOn = true;

		/// <summary>
		/// Range limits the inspector slider to values from 0 to 1.
		/// </summary>
		[Range(0f, 1f)] public float effectsVolume = 1.0f;
		[Range(0f, 1f)] public float uiVolume = 1.0f;
        [Range(0f, 1f)] public float musicVolume = 1.0f;
        [Range(0f, 1f)] public float ambientVolume = 1.0f;

        public List<ClipSet> effectClips = new List<ClipSet>();
        public List<ClipSet> musicClips = new List<ClipSet>();
        public List<ClipSet> ambientClips = new List<ClipSet>();

        public Info ReturnEffectClip (string description) {
            // Returned as Info; the list holds ClipSet objects, so callers can cast back to reach
            // the clip.
            return effectClips.FirstOrDefault(set => set.description == description);
        }

        public List<ClipSet> ReturnEffectClipsContains (string description) {
            // Case-sensitive substring match that returns every matching set; for example, "click"
            // matches both "click" and "button click".
            return effectClips.Where(set => set.description.Contains(description)).ToList();
        }

        public AudioClip ReturnRandomClip (List<AudioClip> clipList) {
            // Random.Range with int arguments excludes the upper bound, so the index stays between
            // 0 and Count-1; an empty list gives null.
            return clipList.Any() ? clipList[UnityEngine.Random.Range(0, clipList.Count)] : null;
        }
    
        public AudioClip ReturnMusicClipByIndex (int index = 0) {
            // An index at or past Count gives null.
            return index < musicClips.Count ? musicClips[index].clip : null;
        }

        public AudioClip ReturnAmbientClip (string description) {

            // Two failure cases log different warnings: a name that Tools.IsNullOrEmpty rejects,
            // and a name with no matching ambient entry. Both return null, and among equal
            // descriptions the first one wins.
            if (!Tools.IsNullOrEmpty(description)) {

                var clip = ambientClips.FirstOrDefault(item => item.description == description);

                if (clip != null) {
                    return clip.clip;
                }
                else {
                    Debug.LogWarning("Missing Ambient AudioClip: " + description);
                    return null;
                }
            }
            Debug.LogWarning("Missing Ambient ClipSet: " + description);
            return null;
        }

        public AudioClip ReturnMusicClip (string description) {

            if (!Tools.IsNullOrEmpty(description)) {

                var clip = musicClips.FirstOrDefault(item => item.description == description);

                if (clip != null) {
                    return clip.clip;
                }
                else {
                    Debug.LogWarning("Missing Music AudioClip: " + description);
                    return null;
                }
            }
            Debug.LogWarning("Missing Music ClipSet: " + description);
            return null;
        }
    }

    [Serializable]
    public class ClipSet : Info
    {
		public AudioClip clip;
    }
}
