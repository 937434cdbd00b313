/*
 * Loads each sprite from Resources/Skins on its first request by name and keeps it, so later
 * requests for that name return the kept one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.Core
{
    /// <summary>
    /// The skins' sprites, img_1 to img_40 in Resources/Skins, loaded once each.
    /// </summary>
    public class SpriteManager
    {
        public static SpriteManager inst = new SpriteManager();

        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        public Sprite GetSprite(string name)
        {
            Sprite sprite;
            if (!_sprites.TryGetValue(name, out sprite))
            {
                sprite = Resources.Load<Sprite>("Skins/" + name);
                // A name with no sprite is kept as null too, so it is not loaded again.
                _sprites[name] = sprite;
            }

            return sprite;
        }
    }
}
