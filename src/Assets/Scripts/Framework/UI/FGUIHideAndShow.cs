/*
 * Hides every direct child of one FairyGUI component except the ones passed in, and later puts
 * their visibility back. Before hiding, it records each child's visibility under the child's name.
 * HideComponentChildren must run before RestoreLastTimeShowStatus, because the restore step reads
 * only that snapshot.
 */
using System.Collections.Generic;
using FairyGUI;

namespace Assets.Scripts.Framework.UI
{
    public class FGUIHideAndShow
    {
        private readonly GComponent _component;

        /// <summary>
        /// Entries are keyed by child name, so children that share a name keep only the last one's
        /// value, and the restore step gives that value to all of them.
        /// </summary>
        private readonly Dictionary<string, bool> _hideCompponentMap = new Dictionary<string, bool>();

        public FGUIHideAndShow(GComponent component) {
            this._component = component;
        }

        public void HideComponentChildren(params GObject[] ignoreGObjects) {
            // Each hide call replaces the previous snapshot. If two hides run without a restore in
            // between, the children hidden by the first call are recorded as not visible.
            this._hideCompponentMap.Clear();
            for (int i = 0; i < this._component.numChildren; ++i) {
                GObject go = this._component.GetChildAt(i);
                if (go != null) {
                    this._hideCompponentMap[go.name] = go.visible;
                    bool isHide = true;
                    if (ignoreGObjects != null) {
                        for (int j = 0; j < ignoreGObjects.Length; ++j) {
                            // Matching is by object reference, not by name.
                            if (ignoreGObjects[j] == go) {
                                isHide = false;
                                break;
                            }
                        }
                    }

                    if (isHide) {
                        go.visible = false;
                    }
                }
            }
        }

        public void RestoreLastTimeShowStatus() {
            for (int i = 0; i < this._component.numChildren; ++i) {
                GObject go = this._component.GetChildAt(i);
                if (go != null) {
                    bool result;
                    // Children that were added after the hide call have no entry and are left as
                    // they are.
                    if (this._hideCompponentMap.TryGetValue(go.name, out result)) {
                        go.visible = result;
                    }
                }
            }
        }
    }
}
