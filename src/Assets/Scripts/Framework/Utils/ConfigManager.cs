/*
 * Loads the Config/RunConfig text resource into one INI parser, which callers reach through a
 * shared instance.
 */
using UnityEngine;

namespace Assets.Scripts.Framework.Utils
{
    public class ConfigManager
    {
        private INIParser _iniParser;

        private ConfigManager() {
            _iniParser = new INIParser();
            TextAsset text = Resources.Load<TextAsset>("Config/RunConfig");
            _iniParser.OpenFromString(text.text);
        }

        public INIParser ini
        {
            get { return _iniParser; }
        }

        /// <summary>
        /// Built once by the static initializer, and every caller shares this instance and its
        /// parser.
        /// </summary>
        public static ConfigManager inst = new ConfigManager();
    }
}
