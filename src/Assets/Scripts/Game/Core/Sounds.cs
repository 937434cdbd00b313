/*
 * Plays the UI package's sounds and looping background music through two AudioSources on one
 * GameObject, made once when the class is first used through its static inst, and keeps the sound
 * and music switches in PlayerPrefs as 1 or 0, reading a missing key as on. The sound switch also
 * sets FairyGUI's button click volume scale, both at construction and in SetSoundOn, so button
 * clicks follow it. PlayBgMusic always stores the clip but plays it only while music is on, which
 * lets a later SetMusicOn(true) start that stored clip.
 */
using FairyGUI;
using UnityEngine;

namespace Assets.Scripts.Game.Core
{
    /// <summary>
    /// The UI package's sounds and music, with the sound and music switches (saved).
    /// </summary>
    public class Sounds
    {
        public static Sounds inst = new Sounds();

        private const string SoundKey = "sound";
        private const string MusicKey = "music";

        private readonly AudioSource _musicSource;
        private readonly AudioSource _soundSource;

        private Sounds()
        {
            GameObject go = new GameObject("Sounds");
            _musicSource = go.AddComponent<AudioSource>();
            _musicSource.loop = true;
            _soundSource = go.AddComponent<AudioSource>();
            UIConfig.buttonSoundVolumeScale = IsSoundOn() ? 1 : 0;
        }

        public NAudioClip GetFGUISound(string name)
        {
            return UIPackage.GetItemAsset("UI", name) as NAudioClip;
        }

        public void PlayBgMusic(string name)
        {
            _musicSource.clip = GetFGUISound(name).nativeClip;
            if (IsMusicOn())
            {
                _musicSource.Play();
            }
        }

        public void PlayOneShotSound(string name)
        {
            PlayOneShotSound("UI", name);
        }

        public void PlayOneShotSound(string pkgName, string name)
        {
            if (IsSoundOn())
            {
                NAudioClip clip = UIPackage.GetItemAsset(pkgName, name) as NAudioClip;
                // PlayOneShot lets several clips overlap on the one sound source without replacing
                // its clip.
                _soundSource.PlayOneShot(clip.nativeClip);
            }
        }

        public bool IsSoundOn()
        {
            return PlayerPrefs.GetInt(SoundKey, 1) == 1;
        }

        public bool IsMusicOn()
        {
            return PlayerPrefs.GetInt(MusicKey, 1) == 1;
        }

        /// <summary>
        /// Also mutes or restores the buttons' click sound.
        /// </summary>
        public void SetSoundOn(bool isOn)
        {
            PlayerPrefs.SetInt(SoundKey, isOn ? 1 : 0);
            UIConfig.buttonSoundVolumeScale = isOn ? 1 : 0;
        }

        public void SetMusicOn(bool isOn)
        {
            PlayerPrefs.SetInt(MusicKey, isOn ? 1 : 0);
            // Switching music on before any PlayBgMusic call only saves the flag, and the next
            // PlayBgMusic then starts playing.
            if (isOn && _musicSource.clip != null)
            {
                _musicSource.Play();
            }
            else
            {
                _musicSource.Stop();
            }
        }
    }
}
