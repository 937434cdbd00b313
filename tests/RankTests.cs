/*
 * Checks the shared leaderboard dialog against the test backend and against a closed one. ShowRank
 * opens CommonRankUI with callbacks over the static _name and a fixed best score, so renames show
 * up in _name; Close clicks closeBtn and asserts the dialog is gone.
 */
using System.Collections.Generic;
using engine.UI;
using FairyGUI;
using Xunit;

public class RankTests
{
    static string _name;

    static GComponent ShowRank(int bestScore)
    {
        CommonRankUI.inst.Show(() => _name, () => bestScore, () => " me ", name => _name = name);
        return Scene.Shown("Public_RankDialog");
    }

    static void Close(GComponent dialog)
    {
        Scene.Click(dialog.GetChild("closeBtn"));
        Assert.Null(Scene.Shown("Public_RankDialog"));
    }

    [Fact]
    public void LeaderboardListsPlayersAboveZeroBestFirstWithTheOwnersRow()
    {
        Scene.Build();
        _name = "Local";
        GComponent dialog = ShowRank(20);
        GComponent owner = dialog.GetChild("ownerPanel").asCom;
        // Loading is done when LoadingStatus reaches 1 and the backend's name "Me" has replaced
        // the local one.
        Scene.Until(() => dialog.GetController("LoadingStatus").selectedIndex == 1 && owner.GetChild("ownerUserName").text == "Me");
        Assert.Equal("20", owner.GetChild("ownerBestScoreTxt").text);
        GList list = dialog.GetChild("rankList").asList;
        var rows = new List<string>();
        for (int i = 0; i < list.numItems; i++)
        {
            GComponent row = list.GetChildAt(i).asCom;
            rows.Add(row.GetController("rankPM").selectedIndex + ":" + row.GetChild("rankTxt").text + ":" + row.GetChild("username").text + ":" + row.GetChild("score").text);
        }
        // Rows are rankPM index, rank text, name and score: the top three use indices 1 to 3 with
        // empty rank text, Bob comes before Cid on the tied 50, and the owner's row uses index 0
        // with the rank written as "4".
        Assert.Equal(new[] { "1::Bob:50", "2::Cid:50", "3::Ann:30", "0:4:Me:20" }, rows);

        Scene.Click(owner.GetChild("updateNameBtn"));
        GTextInput input = Scene.Shown("").GetChild("SetUserNameDialog").asCom.GetChild("inputTxt").asTextInput;
        Assert.Equal("Local", input.text);
        input.text = "Neo";
        Scene.Click(input.parent.GetChild("okBtn"));
        Assert.Equal("Neo", _name);
        Assert.Equal("Neo", owner.GetChild("ownerUserName").text);
        Assert.Equal("Neo", list.GetChildAt(3).asCom.GetChild("username").text);

        Scene.Click(owner.GetChild("updateNameBtn"));
        // An empty name is rejected; both the stored and the shown name stay "Neo".
        input.text = string.Empty;
        Scene.Click(input.parent.GetChild("okBtn"));
        Assert.Equal("Neo", _name);
        Assert.Equal("Neo", owner.GetChild("ownerUserName").text);
        Close(dialog);
    }

    [Fact]
    public void ClosedBackendLeavesTheLocalNameAndScore()
    {
        Scene.Build();
        Scene.PointBackend(Scene.FreeUrl());
        try
        {
            _name = "Local";
            GComponent dialog = ShowRank(77);
            Scene.Frames(0.5f);
            // The real sleep gives the failing request time to finish between frames; then loading
            // stays at 0 and the list is empty, while the local name and score are shown.
            System.Threading.Thread.Sleep(500);
            Scene.Frames(0.5f);
            GComponent owner = dialog.GetChild("ownerPanel").asCom;
            Assert.Equal("Local", owner.GetChild("ownerUserName").text);
            Assert.Equal("77", owner.GetChild("ownerBestScoreTxt").text);
            Assert.Equal(0, dialog.GetController("LoadingStatus").selectedIndex);
            Assert.Equal(0, dialog.GetChild("rankList").asList.numItems);
            Close(dialog);
        }
        finally
        {
            Scene.PointBackend(Scene.BackendUrl);
        }
    }
}
