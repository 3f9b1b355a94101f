/*
 * Plays the background music and the sound effects. Music loops on one source; PushMusic pauses
 * it and PlayMusic with no clip resumes it. A sound either plays alone (stopping the sounds that
 * play) or overlays them, the given number of times, and its done-callback runs once the clip's
 * length times that number has passed, or when a sound that plays alone cuts it; a sound stopped
 * on purpose (StopSound) calls back nothing. Sounds named by bundle and name are loaded first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework
{
    public class AudioManager : MonoSingleton<AudioManager>
    {
        private AudioSource _music;
        private readonly List<AudioSource> _sounds = new List<AudioSource>();
        private readonly Dictionary<AudioSource, Callback> _playDone = new Dictionary<AudioSource, Callback>();

        public override void OnSingletonInit()
        {
            base.OnSingletonInit();
            _music = gameObject.AddComponent<AudioSource>();
            _music.loop = true;
        }

        public void PlayMusic(AudioClip clip)
        {
            _music.Stop();
            _music.clip = clip;
            _music.Play();
        }

        public void PlayMusic()
        {
            _music.UnPause();
        }

        public void PushMusic()
        {
            _music.Pause();
        }

        public void SetMusicVolume(float volume)
        {
            _music.volume = volume;
        }

        public void StopSound()
        {
            StopAllCoroutines();
            for (int i = 0; i < _sounds.Count; i++)
            {
                _sounds[i].Stop();
            }
            _playDone.Clear();
        }

        public void StopSound(string soundName)
        {
            for (int i = 0; i < _sounds.Count; i++)
            {
                if (_sounds[i].clip != null && _sounds[i].clip.name == soundName)
                {
                    _sounds[i].Stop();
                    _playDone.Remove(_sounds[i]);
                }
            }
        }

        public void PlaySound(string bundle, string soundName, bool overlay, Callback<AudioClip> playDone)
        {
            AssetItem item = new AssetItem(bundle, soundName).SetHotUpdate(true).SetFinishCallBack((loadItem) =>
            {
                if (loadItem.AssetStage == EASSETSTAGE.Loaded)
                {
                    PlaySound(loadItem.AssetObjectDic[soundName] as AudioClip, overlay, 1, playDone);
                }
                else
                {
                    Debug.LogError("AudioManager: sound " + bundle + "/" + soundName + " could not be loaded");
                }
                ResourcesManager.Instance.UnLoad(loadItem);
            });
            ResourcesManager.Instance.Load(item);
        }

        public void PlaySound(AudioClip clip, bool overlay, int playTimes, Callback<AudioClip> playDone)
        {
            if (clip == null)
            {
                return;
            }
            if (!overlay)
            {
                List<Callback> cut = new List<Callback>(_playDone.Values);
                StopSound();
                cut.ForEach(done => done());
            }
            AudioSource source = _sounds.Find(s => !s.isPlaying);
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                _sounds.Add(source);
            }
            source.clip = clip;
            source.Play();
            _playDone.Remove(source);
            if (playDone != null)
            {
                _playDone[source] = () => playDone(clip);
            }
            StartCoroutine(WaitSoundDone(source, clip, Mathf.Clamp(playTimes, 1, int.MaxValue), playDone));
        }

        private IEnumerator WaitSoundDone(AudioSource source, AudioClip clip, int playTimes, Callback<AudioClip> playDone)
        {
            yield return new WaitForSeconds(clip.length * playTimes);
            if (source.clip == clip && source.isPlaying)
            {
                source.Stop();
                _playDone.Remove(source);
                if (playDone != null)
                {
                    playDone(clip);
                }
            }
        }
    }
}
