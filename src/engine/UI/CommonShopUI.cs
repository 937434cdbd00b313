/*
 * Runs a skin shop dialog built from the FairyGUI "UI" package. All storage (unlocked ids, coins,
 * prices and the selected id) goes through the public delegate fields, which must be assigned
 * before Show. Unlocked ids arrive as one string and are matched with ",id,", so every stored id
 * needs a comma on both sides. Skin ids are 1-based and list indices are id-1;
 * _nowSelectShopItemId holds the selected index. Show builds the dialog once, wiring item clicks,
 * the rewarded-ad unlock button and the close button. On every call it refreshes lock states, the
 * ad button and the selection.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using Assets.Scripts.Framework.UI;
using engine.Ad;
using engine.utils;

namespace engine.UI
{
    /// <summary>
    /// 通用商城. 刀的选择,换皮肤.
    /// 1. Show:打开商城UI时,刷新所有的itemShopList.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class CommonShopUI
    {
        /// <summary>
        ///     对象池和商城蒙版挂在这个Transform上.
        /// </summary>
        private readonly Transform _transform;

        private readonly GObjectPool _pool;
        
        /// <summary>
        /// 从配置文件中,获取已经解锁的itemIds
        /// </summary>
        public Func<string> _GetUnlockSkins;
        
        /// <summary>
        /// 获取itemCount
        /// </summary>
        public Func<int> _GetSkinCount;
        
        /// <summary>
        /// 把itemId存储到已经解锁的Ids
        /// </summary>
        public Action<int> _UnLockSkin;
        
        /// <summary>
        /// 设置这个itemId为选中状态.
        /// </summary>
        public Action<int> _SetSelectModelId;
        
        /// <summary>
        /// 获取选中的itemId
        /// </summary>
        public Func<int> _GetSelectModelId;
        
        
        /// <summary>
        /// 获取ItemId某个价格.
        /// </summary>
        public Func<int,int> _GetSkinDj;
        
        /// <summary>
        /// 获取拥有的金币数量.
        /// </summary>
        public Func<int> _GetTotalJe;

        /// <summary>
        /// 是否能花费这么多金币买这个皮肤.
        /// </summary>
        public Func<int, bool> _CheckJe;
        


        /// <summary>
        /// 花费多少金币.
        /// </summary>
        public Action<int> _SubJe;

        /// <summary>
        /// 根据itemId获取Icon
        /// </summary>
        public Func<int, Sprite> _GetSpriteById;


        /// <summary>
        /// 创建一个ShopItem.可以在外面增加自定义组件.然后使用
        /// </summary>
        public Action<ShopItem> _InitItemCallback;


        /// <summary>
        /// 当购买成功时的回调
        /// </summary>
        public Action<ShopItem> _buySuccessCallbak;

        /// <summary>
        /// 当选择item成功时的回调
        /// </summary>
        public Action<ShopItem> _selectItemSuccessCallbak;

        /// <summary>
        /// 随机解锁
        /// </summary>
        public Action<ShopItem> _randUnlockCallbak;
        
        
        /// <summary>
        /// 商城item Scale大小
        /// </summary>
        private float _defaultItemScale = 50f;
        
        private GComponent _shopDialog;
        private GButton _shop_randUnLockBtn;
        private GList _shop_list;
        /// <summary>
        /// Scratch list refilled on each random unlock with the ids that are still locked.
        /// </summary>
        private List<int> _randUnLockKnifeIds = new List<int>();
        
        /// <summary>
        /// 超出展示区域的部分,需要ScrollMask
        /// </summary>
        private Transform _shopUIMaskTransform;

        /// <summary>
        /// 关闭回调
        /// </summary>
        public Action _closeCallback;
        public Action _showCallback;
        
        /// <summary>
        /// 点击选择ItemId使用的
        /// </summary>
        private int _nowSelectShopItemId = -1;

        public CommonShopUI(Transform trans)
        {
            this._transform = trans;
            _pool = new GObjectPool(trans);
            // Item sprites are clipped by this mask. It sits on the UI layer under the given
            // transform and is handed to the list in Show.
            var gameObject = new GameObject("shopMask");
            gameObject.layer = LayerMask.NameToLayer("UI");
            gameObject.transform.parent = _transform;
            this._shopUIMaskTransform = gameObject.transform;
            SpriteMask spriteMask = gameObject.AddComponent<SpriteMask>();
            spriteMask.alphaCutoff = 0f;
            spriteMask.isCustomRangeActive = false;
            // A plain 10x10 white sprite with its pivot at the top-left (0,1) serves as the mask
            // shape.
            Texture2D texture = G.CreateTexture(10, 10, Color.white);
            Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height),new Vector2(0,1));
            spriteMask.sprite = sprite;
        }

        /// <summary>
        /// 设置shopitem缩放值
        /// </summary>
        public CommonShopUI SetItemScale(float scale){
            // Returns this for chaining. The scale is applied only when Show first builds the
            // items, so calls made after that have no visible effect.
            this._defaultItemScale = scale;
            return this;
        }

        /// <summary>
        /// 随机解锁一个.
        /// 1. 随机解锁一个.
        /// 2. 选中该Item.
        /// </summary>
        private void RandUnLock() {
            string unlockStr = _GetUnlockSkins.Invoke();
            int count = _GetSkinCount.Invoke();
            _randUnLockKnifeIds.Clear();
            // Collects every id from 1 to count that is missing from the unlock string. For
            // example, ",1,3," with count 4 gives [2, 4].
            for (int i = 1; i <= count; ++i) {
                if (unlockStr.IndexOf("," + i + ",") == -1) {
                    _randUnLockKnifeIds.Add(i);
                }
            }
            int unlockId = -1;
            int cnt = _randUnLockKnifeIds.Count;
            if (cnt > 0) {
                // Random.Range with int arguments excludes its maximum, so the index runs from 0
                // to cnt-1.
                unlockId = _randUnLockKnifeIds[UnityEngine.Random.Range(0, cnt)];
                _UnLockSkin.Invoke(unlockId);
                if (LG.Debug) {
                    UnityEngine.Debug.Log("rand unlock "+unlockId);
                }
            }
            else {
                if (LG.Debug) {
                    UnityEngine.Debug.Log("全部已经解锁了... ");   
                }
                // With every skin unlocked, an id from 1 to count is picked only to be selected;
                // nothing new is unlocked.
                unlockId = UnityEngine.Random.Range(1, count + 1);
            }
            this.CancelPrevSelectItem();
            _nowSelectShopItemId = unlockId - 1;
            _SetSelectModelId.Invoke(unlockId);
            // Uses the list built by Show, so this is only reached through the ad button that Show
            // creates.
            var gObject = _shop_list.GetChildAt(_nowSelectShopItemId);
            GButton gButton = gObject.asButton;
            // 1. 设置ShopItem 为解锁状态.
            ShopItem shopItem =(ShopItem) gButton.data;
            gButton.selected = true;
            shopItem.SetUnLock();
            Controller c1 = gButton.GetController("c1");
            // Controller page 1 is the unlocked look, the same page Show and a purchase set.
            c1.selectedIndex = 1;//c1->clock.
            _shop_list.ScrollToView(_nowSelectShopItemId, true);
            if (_randUnlockCallbak != null)
            {
                _randUnlockCallbak(shopItem);
            }
        }

        /// <summary>
        /// An index of -1 means nothing is selected. Only the button's selected flag is cleared;
        /// the stored model id is not changed.
        /// </summary>
        private void CancelPrevSelectItem() {
            if (_nowSelectShopItemId >= 0) {
                var prevSelect = _shop_list.GetChildAt(_nowSelectShopItemId);
                // 2. 上一个形成非选择状态
                GButton prevSelectButton = prevSelect.asButton;
                prevSelectButton.selected = false;
            }
            
        }

        /// <summary>
        /// 金币不够提示
        /// </summary>
        private void ShowJeNotEnoughTip() {
            // Tips come from the pool, so one may be a reused instance whose alpha was faded to 0,
            // which is why alpha is reset below.
            GComponent tip = _pool.GetObject(UIPackage.GetItemURL("UI", "Public_金币不够提示")).asCom;
            tip.Center();
            // Places the tip three tip-heights above the bottom of the root.
            tip.y = GRoot.inst.height - tip.height * 3;
            GRoot.inst.AddChild(tip);
            tip.alpha = 1f;
            // After one second, fades out over 0.5 seconds, then detaches the tip and returns it
            // to the pool.
            Timers.inst.Add(1f, 1, s=>{
                tip.TweenFade(0, 0.5f).OnComplete(() => {
                    tip.RemoveFromParent();
                    _pool.ReturnObject(tip);
                });
            } );
            tip.SetSortLayerName("Top");
        }
        
        /// <summary>
        /// 显示商城UI.
        /// </summary>
        public void Show() {
            // The dialog, list entries and handlers are built only on the first call. Later calls
            // skip to the refresh below.
            if (_shopDialog == null) {
                // 新建一个商城UI.
                _shopDialog = UIPackage.CreateObject("UI", "Public_ShopDialog").asCom;
                _shopDialog.fairyBatching = true;
                GRoot.inst.AddChild(_shopDialog);
                _shopDialog.MakeFullScreen();
                _shopDialog.Center();
                _shop_list = _shopDialog.GetChild("list").asList;
                _shop_randUnLockBtn = _shopDialog.GetChild("randUnLockBtn").asButton;
                // 增加蒙版. 滚动之后需要蒙版,否则会出现超出商城UI的情况.
                _shop_list.AddListMask(_shopUIMaskTransform);
                
                    // The click handler checks ownership against the unlock string at click time.
                    // Owned skins are only selected; other skins go through the purchase path.
                    _shop_list.onClickItem.Add((context) =>
                    {
                        GButton gButton = context.data as GButton;
                        ShopItem shopItem = (ShopItem) gButton.data;
                        if (_nowSelectShopItemId == shopItem._id - 1) { //选择重复直接返回.
                            return;
                        }

                        string unlockSkins = _GetUnlockSkins.Invoke();
                        if (unlockSkins.IndexOf("," + shopItem._id + ",") != -1) {
                            this.CancelPrevSelectItem();
                            _nowSelectShopItemId = shopItem._id - 1;
                            gButton.selected = true;
                            _SetSelectModelId.Invoke(shopItem._id);
                            if (_selectItemSuccessCallbak != null) {
                                _selectItemSuccessCallbak(shopItem);
                            }
                        }
                        else {
                            int dj = _GetSkinDj.Invoke(shopItem._id); //获取小刀皮肤价格.
                            int totalJe = _GetTotalJe.Invoke(); // 钱.
                            // _CheckJe decides whether the price is affordable. On success, coins
                            // are subtracted before the skin is unlocked and selected.
                            bool isSucc = _CheckJe.Invoke(dj);
                            if (isSucc) {
                                _SubJe.Invoke(dj);
                                _UnLockSkin.Invoke(shopItem._id);
                                this.CancelPrevSelectItem();
                                _nowSelectShopItemId = shopItem._id - 1;
                                gButton.selected = true;
                                shopItem.SetUnLock();
                                _SetSelectModelId.Invoke(shopItem._id);
                                Controller c1 = gButton.GetController("c1");
                                c1.selectedIndex = 1; // c1->clock.

                                if (_buySuccessCallbak != null) {
                                    _buySuccessCallbak(shopItem);
                                }
                            }
                            else {
                                ShowJeNotEnoughTip();
                                // reset.
                                var previous = _shop_list.GetChildAt(_nowSelectShopItemId);
                                GButton previousButton = previous.asButton;
                                previousButton.selected = true;
                                gButton.selected = false;
                            }
                        }
                    });
                
                // Setting numItems creates one list entry per skin, and entry i gets item id i+1.
                _shop_list.numItems = _GetSkinCount.Invoke();//刀子数量.
                for (int i = 0; i < _shop_list.numItems; ++i) {
                    int itemId = i + 1;
                    var gObject = _shop_list.GetChildAt(i);
                    var gButton = gObject.asButton;
                    // 显示Item图标.
                    var gGraph = gButton.GetChild("icon").asGraph;

                    ShopItem shopItem = CreateShopItem();
                    shopItem._transform.localPosition = Vector3.zero;
                    shopItem._transform.localScale = Vector3.one * this._defaultItemScale;
                    // The hook runs before SetSprite, so the ShopItem's _id is still 0 inside it.
                    if (this._InitItemCallback != null) {
                        // 钩子函数. 初始化自定义的Component
                        this._InitItemCallback(shopItem);
                    }
                    shopItem.SetSprite(_GetSpriteById.Invoke(itemId), itemId);
                    gButton.data = shopItem;
                    // GoWrapper places the sprite GameObject inside the entry's icon graph, so the
                    // list renders and scrolls it.
                    GoWrapper goWrapper = new GoWrapper(shopItem.gameObject);
                    gGraph.SetNativeObject(goWrapper);
                }
                // Batching is re-enabled and invalidated after all native objects are attached.
                _shopDialog.fairyBatching = true;
                _shopDialog.InvalidateBatchingState(true);

                _shop_randUnLockBtn.onClick.Add(() => {
                    // The button hides itself only after the ad succeeds. A failed or skipped ad
                    // does nothing.
                    AdManager.ShowRewardedVideo(() => {
                        _shop_randUnLockBtn.visible = false;
                        RandUnLock();
                    }, () => {});
                });
                _shopDialog.GetChild("closeBtn").onClick.Add(() => {
                    // Closing only hides the dialog and disables the mask. The next Show reuses
                    // both.
                    _shopDialog.visible = false;
                    _shopUIMaskTransform.gameObject.SetActive(false);
                    if (_closeCallback != null) {
                        _closeCallback.Invoke();
                    }
                });
            }

            // Lock states are re-read on every Show, since unlocks can change outside the shop.
            string unlockknives = _GetUnlockSkins.Invoke();
            
            for (int i = 0; i < _shop_list.numItems; ++i) {
                var gObject = _shop_list.GetChildAt(i);
                GButton gButton = gObject.asButton;
                Controller c1 = gButton.GetController("c1");
                ShopItem shopItem = (ShopItem) gButton.data;
                if (unlockknives.IndexOf("," + shopItem._id + ",") != -1) {
                    // 这个皮肤已经解锁了.
                    shopItem.SetUnLock();
                    c1.selectedIndex = 1; //c1->clock
                }
                else {
                    shopItem.SetLock();
                    // A price label is filled in only for locked skins.
                    gButton.GetChild("dj").text = this._GetSkinDj.Invoke(shopItem._id) + ""; //dj 标签显示价格
                    c1.selectedIndex = 0; //c1->不亮;
                }
            }

            bool isLoadedRewardedVideo = AdManager.IsLoadedRewardedVideo();
            if (isLoadedRewardedVideo) {
                _shop_randUnLockBtn.visible = true;   
                // Without a loaded ad, the button's height is set to 0; when an ad is loaded, it
                // is restored from initHeight.
                _shop_randUnLockBtn.height = _shop_randUnLockBtn.initHeight;
            }
            else {
                _shop_randUnLockBtn.visible = false;   
                _shop_randUnLockBtn.height = 0;
            }
            
            _shopUIMaskTransform.gameObject.SetActive(true); //打开UI Mask.
            // Selection comes from the stored model id: id 3 becomes index 2, and the second
            // argument scrolls it into view.
            int selectModelId = _GetSelectModelId.Invoke();
            int selectIndex = selectModelId - 1;
            this._nowSelectShopItemId = selectIndex;
            _shop_list.AddSelection(selectIndex, true);

            if (_showCallback != null) {
                _showCallback.Invoke();
            }
            _shopDialog.visible = true;
        }

        private ShopItem CreateShopItem() {
            GameObject go = new GameObject("ShopItem");
            SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
            // VisibleInsideMask makes the sprite draw only inside the shop mask.
            spriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            // The SpriteRenderer is added first because ShopItem's Awake looks it up when the
            // component is added.
            ShopItem ret = go.AddComponent<ShopItem>();
            return ret;
        }
    }
}
