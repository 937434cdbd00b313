// The start: does the Unity player's part and no more. It builds what the scene would hold, runs
// frames in real time and reads a player's input from standard input, a line at a time:
//   click <path>   a shown object by a path of child names (a list item by its index), e.g. list/3
//   wait <seconds> lets the game run
//   back           the Escape key
//   screen         prints the shown UI: names, texts, controllers' pages, selected buttons
//   quit           ends, as does the end of the input
using System;
using System.Threading;
using Assets.Scripts.Game.UI;
using engine;
using engine.utils;
using FairyGUI;
using UnityEngine;

public static class Program
{
    static void Main()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        BuildScene();
        RunFrames(1);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2);
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "click":
                    GObject obj = Find(words.Length > 1 ? words[1] : string.Empty);
                    if (obj == null) Console.WriteLine("nothing shown at " + (words.Length > 1 ? words[1] : string.Empty));
                    else obj.Click();
                    RunFrames(1);
                    break;
                case "wait":
                    RunFrames((int)(float.Parse(words[1]) * 60));
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    RunFrames(1);
                    break;
                case "screen":
                    Print(GRoot.inst, string.Empty);
                    break;
                case "quit":
                    quit = true;
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine("commands: click <path>, wait <seconds>, back, screen, quit");
                    break;
            }
        }
    }

    /// <summary>What the scene would hold: the engine object, the main camera with its shake and
    /// swipes, and the menu and in-game views, each on its UI panel.</summary>
    public static void BuildScene()
    {
        new GameObject("GameEngine").AddComponent<GameEngine>();

        GameObject camera = new GameObject("Main Camera");
        camera.SetActive(false);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShake>().camTransform = camera.transform;
        camera.AddComponent<InputGesture>();
        camera.SetActive(true);

        GameObject menu = new GameObject("MenuUI");
        menu.AddComponent<MenuUI>()._uiPanel = AddPanel(menu, "MenuView");
        GameObject main = new GameObject("MainUI");
        main.AddComponent<MainUI>()._uiPanel = AddPanel(main, "GameView");
    }

    static UIPanel AddPanel(GameObject go, string componentName)
    {
        UIPanel panel = go.AddComponent<UIPanel>();
        panel.packageName = "UI";
        panel.componentName = componentName;
        return panel;
    }

    static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Player.Frame(1f / 60f);
            Thread.Sleep(16);
        }
    }

    /// <summary>The first segment is searched for among the shown objects, topmost view first.</summary>
    static GObject Find(string path)
    {
        string[] names = path.Split('/');
        GObject obj = null;
        for (int i = GRoot.inst.numChildren - 1; obj == null && i >= 0; i--) obj = Search(GRoot.inst.GetChildAt(i), names[0]);
        for (int i = 1; obj != null && i < names.Length; i++)
        {
            GComponent com = obj.asCom;
            obj = com == null ? null : int.TryParse(names[i], out int index) ? (index < com.numChildren ? com.GetChildAt(index) : null) : com.GetChild(names[i]);
        }
        return obj != null && obj.visible ? obj : null;
    }

    static GObject Search(GObject obj, string name)
    {
        if (!obj.visible) return null;
        if (obj.name == name) return obj;
        GComponent com = obj.asCom;
        for (int i = 0; com != null && i < com.numChildren; i++)
        {
            GObject found = Search(com.GetChildAt(i), name);
            if (found != null) return found;
        }
        return null;
    }

    static void Print(GObject obj, string indent)
    {
        if (!obj.visible) return;
        string text = indent + obj.name;
        if (obj.parent is GList list) text = indent + list.GetChildIndex(obj) + ": " + obj.name;
        if (!string.IsNullOrEmpty(obj.text)) text += " \"" + obj.text + "\"";
        if (obj is GButton button && button.selected) text += " (selected)";
        if (obj is GComponent com)
        {
            foreach (Controller c in com.Controllers) text += " [" + c.name + " page " + c.selectedIndex + "]";
        }
        Console.WriteLine(text);
        for (int i = 0; obj is GComponent parent && i < parent.numChildren; i++) Print(parent.GetChildAt(i), indent + "  ");
    }
}
