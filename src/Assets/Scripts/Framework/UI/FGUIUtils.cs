using System;
using System.Collections;
using System.IO;
using engine;
using FairyGUI;
using UnityEngine;

namespace Assets.Scripts.Framework.UI
{
    public static class FGUIUtils
    {
        /// <summary>
        /// A world point as a point of the UI root, whose y runs down where the screen's runs up.
        /// </summary>
        public static Vector2 WorldToUIScreenPoint(Camera camera, Vector2 worldPos)
        {
            Vector3 screenPos = camera.WorldToScreenPoint(worldPos);
            return new Vector2(screenPos.x * GRoot.inst.width / Screen.width, (Screen.height - screenPos.y) * GRoot.inst.height / Screen.height);
        }

        public static Vector3 UIPointToWorld(Camera camera, Vector2 uiPos)
        {
            return camera.ScreenToWorldPoint(new Vector3(uiPos.x * Screen.width / GRoot.inst.width, Screen.height - uiPos.y * Screen.height / GRoot.inst.height, 0));
        }

        /// <summary>
        /// Saves the component's pixels as a PNG file at path, a frame later so that it is drawn,
        /// then calls done.
        /// </summary>
        public static void StartFGUISaveScreenshot(GComponent com, string path, Action done)
        {
            GameEngine.inst.StartCoroutine(SaveScreenshot(com, path, done));
        }

        static IEnumerator SaveScreenshot(GComponent com, string path, Action done)
        {
            yield return null;
            File.WriteAllBytes(path, com.DrawToTexture().EncodeToPNG());
            if (done != null)
            {
                done();
            }
        }

        public static void AddGRootToMakeFullScreenCenter(this GComponent com)
        {
            GRoot.inst.AddChild(com);
            com.MakeFullScreen();
            com.Center();
        }

        /// <summary>
        /// Keeps the object clear of the screen's unsafe top, such as a notch: moved down by the
        /// inset and offset when there is one, and tied to the root.
        /// </summary>
        public static void AddSafeAreaRelation(this GObject obj, RelationType relationType, float offset)
        {
            float inset = (Screen.height - Screen.safeArea.yMax) * GRoot.inst.height / Screen.height;
            if (inset > 0)
            {
                obj.y += inset + offset;
            }
            obj.AddRelation(GRoot.inst, relationType);
        }

        /// <summary>
        /// Shows or hides each child of the component, not the component itself.
        /// </summary>
        public static void SetVisibleByObject(this GComponent com, bool visible)
        {
            for (int i = 0; i < com.numChildren; i++)
            {
                com.GetChildAt(i).visible = visible;
            }
        }

        /// <summary>
        /// Lays the sprite mask at maskTransform over the list, so that sprites show only inside it.
        /// </summary>
        public static void AddListMask(this GList list, Transform maskTransform)
        {
            Vector2 topLeft = list.LocalToRoot(Vector2.zero, GRoot.inst);
            Vector3 a = UIPointToWorld(Camera.main, topLeft);
            Vector3 b = UIPointToWorld(Camera.main, topLeft + list.size);
            // The mask's sprite is square; its size in world units is pixels over 100 pixels a unit.
            float unit = maskTransform.GetComponent<SpriteMask>().sprite.rect.width / 100f;
            maskTransform.position = a;
            maskTransform.localScale = new Vector3((b.x - a.x) / unit, (a.y - b.y) / unit, 1);
        }

        /// <summary>
        /// The "Top" layer draws above every other object.
        /// </summary>
        public static void SetSortLayerName(this GObject obj, string layerName)
        {
            obj.sortingOrder = layerName == "Top" ? int.MaxValue : 0;
        }
    }
}
