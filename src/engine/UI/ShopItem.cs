/*
 * Holds one shop entry's sprite and 1-based id, and shows lock state by tint: black when locked,
 * white (no tint) when unlocked. Awake caches a SpriteRenderer that must already be on the
 * GameObject.
 */
using UnityEngine;

namespace engine.UI
{
    /// <summary>
    /// 商城 Item.
    /// </summary>
    public class ShopItem : MonoBehaviour
    {
        public Transform _transform;

        private SpriteRenderer _spriteRenderer;

        public int _id;

        private void Awake() {
            _transform = transform;
            _spriteRenderer = _transform.GetComponent<SpriteRenderer>();
        }

        public void SetSprite(Sprite sprite,int id) {
            this._spriteRenderer.sprite = sprite;
            this._id = id;
        }

        public void SetLock() {
            _spriteRenderer.color = Color.black;
        }

        public void SetUnLock() {
            _spriteRenderer.color = Color.white;
        }
    }
}
