using Assets.Scripts.Game.Core;
using FairyGUI;

namespace Assets.Scripts.Framework.UI
{
    /// <summary>
    /// A sound button and a music button, each selected while its setting is on; a click switches
    /// the setting.
    /// </summary>
    public class FGUISoundSwitch
    {
        private readonly GButton _soundBtn;
        private readonly GButton _musicBtn;

        public FGUISoundSwitch(GButton soundBtn, GButton musicBtn)
        {
            _soundBtn = soundBtn;
            _musicBtn = musicBtn;
            _soundBtn.onClick.Add(() => {
                Sounds.inst.SetSoundOn(!Sounds.inst.IsSoundOn());
                UpdateStatus();
            });
            _musicBtn.onClick.Add(() => {
                Sounds.inst.SetMusicOn(!Sounds.inst.IsMusicOn());
                UpdateStatus();
            });
        }

        public void UpdateStatus()
        {
            _soundBtn.selected = Sounds.inst.IsSoundOn();
            _musicBtn.selected = Sounds.inst.IsMusicOn();
        }
    }
}
