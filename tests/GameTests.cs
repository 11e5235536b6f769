/*
 * xUnit tests that drive the game through Example: each builds the scene, presses buttons by name
 * or calls Manager and EventManager directly, runs PlayerLoop for simulated seconds, then checks
 * scene objects, component fields, saved prefs and printed lines. Console output goes to a
 * StringWriter, so Count can tally the sound, ad and URL lines the stubs print. State a test needs
 * is saved to the prefs file before Build, and EventsInArea1 swaps the event list after it. Tests
 * run one at a time because PlayerLoop, PlayerPrefs.file and Console.Out are static and shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game anew, with its own prefs file, in the example's scene, and reads what
/// it printed.
/// </summary>
public class GameTests : IDisposable {
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public GameTests(){
        // Reset drops the cached prefs, so the Saved calls that follow load from this test's file,
        // not the last test's dictionary.
        PlayerLoop.Reset();
        // A new temp file per test keeps one test's saved state from another; it does not exist
        // yet, so the first read gives empty prefs.
        PlayerPrefs.file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Console.SetOut(output);
    }

    public void Dispose(){
        Console.SetOut(console);
        // When a test saved nothing the file is absent, and File.Delete does nothing.
        File.Delete(PlayerPrefs.file);
    }

    static bool Shows(string name){
        return GameObject.Find(name) != null;
    }

    int Count(string text){
        // Split gives one piece more than there are matches: "a se1 b se1" splits into 3 pieces,
        // so 2. The count covers all output since the test began.
        return output.ToString().Split(text).Length - 1;
    }

    // Prefs as an earlier run of the game saved them.
    static void Saved(int lovePoint, int playerLevel){
        // Save is needed because Build calls PlayerLoop.Reset, which forgets the in-memory prefs;
        // only what is in the file reaches the game.
        PlayerPrefs.SetInt("lovepoint", lovePoint);
        PlayerPrefs.SetInt("playerlevel", playerLevel);
        PlayerPrefs.Save();
    }

    static Entity_EventList.Param Event(int eventID, int lovePoint, int LvMin, int LvMax){
        return new Entity_EventList.Param { eventID = eventID, info = "event " + eventID, lovePoint = lovePoint, LvMin = LvMin, LvMax = LvMax };
    }

    /// <summary>
    /// Call it after Build, which deserializes a new list. Only sheet 0 is replaced; EventStart
    /// still searches the other sheets by eventID.
    /// </summary>
    static EventManager EventsInArea1(params Entity_EventList.Param[] events){
        EventManager eventManager = Example.Find<EventManager>("EventManager");
        eventManager.entityEventList.sheets[0].list = events.ToList();
        return eventManager;
    }

    [Fact]
    public void StartShowsTheTitleAloneWithBannerMusicAndAd(){
        Example.Build();
        Assert.True(Shows("Title"));
        Assert.DoesNotContain(new[] { "Menu", "Message", "Result", "Header" }, Shows);
        Assert.Equal("title", Example.Find<SpriteRenderer>("EventManager").sprite.name);
        Assert.Equal("banner2", Example.Find<Image>("GraBannerButton").sprite.name);
        Assert.Equal("bgm1", Example.Find<AudioSource>("SoundManager").clip.name);
        Assert.True(Example.Find<AudioSource>("SoundManager").loop);
        // The interstitial stub prints a line on each Load, so one line means one load during
        // start.
        Assert.Equal(1, Count("NendAdInterstitial loads"));
    }

    [Fact]
    public void GameStartShowsTheMenuWithTheAreasThatTheLevelOpens(){
        Saved(40, 3);
        Example.Build();
        Example.Press("GameStartButton");
        Assert.Equal(1, Count("plays se1"));
        Assert.True(Shows("Menu") && Shows("Header") && !Shows("Title"));
        Assert.Equal("menu", Example.Find<SpriteRenderer>("EventManager").sprite.name);
        // At level 3, with areaLv {1, 3, 6, 10, 15} from Build, only the first two thresholds are
        // reached.
        Assert.Equal(new[] { true, true, false, false, false }, Enumerable.Range(1, 5).Select(i => Shows("AreaButton" + i)));
    }

    [Fact]
    public void NameInputKeepsTheOldNameWhenEmptyAndSavesATypedOne(){
        Example.Build();
        Example.Press("NameInput");
        // The input field is still empty, so the name set by Build stays.
        Assert.Equal("「玩家」被称作   ", Example.Find<Text>("SampleName").text);
        Example.Press("InputField=小明");
        Example.Press("NameInput");
        Assert.Equal("「小明」被称作   ", Example.Find<Text>("SampleName").text);
        // The name is saved Base64-encoded from its UTF-16 bytes, not as plain text.
        Assert.Equal(Convert.ToBase64String(Encoding.Unicode.GetBytes("小明")), PlayerPrefs.GetString("playername", null));
        // Build resets the scene and the prefs cache, so this name is read back from the file.
        Assert.Equal("小明", Example.Build().playerName);
    }

    [Fact]
    public void HeaderShowsTheLevelPointsAndGaugeOfTheLevelBand(){
        Saved(14, 2);
        Example.Build();
        Example.Press("GameStartButton");
        Assert.Equal("2", Example.Find<Text>("LevelNumText").text);
        Assert.Equal("14/18", Example.Find<Text>("PointNumText").text);
        // 14 of 18 points gives 0.5 when the band runs from 10 to 18: (14 − 10) / (18 − 10).
        Assert.Equal(0.5f, Example.Find<Image>("HeartGauge").fillAmount);
    }

    [Fact]
    public void InterstitialShowsOnceEveryAdNumTitleVisits(){
        Example.Build();
        string shown = "";
        // Build's start is the first title visit, so the loop counts from 2.
        for (int visit = 2; visit <= 6; visit++){
            Example.Press("sceneChange", "0");
            shown += Count("NendAdInterstitial shows");
        }
        // Count is cumulative: "01112" means an ad on the third and sixth visits, every AdNum = 3.
        Assert.Equal("01112", shown);
    }

    [Fact]
    public void ReviewBonusIsGivenOnceCappedAndSaved(){
        Manager manager = Example.Build();
        manager.lovePointMax = 250;
        manager.playerLevelMax = 4;
        Example.Press("ReviewBonus");
        // With the cap raised, a second bonus would show above 250; the reload below expects 250,
        // so only the first press gives points.
        manager.lovePointMax = 9999;
        Example.Press("ReviewBonus");
        // The store page opens on both presses, although the bonus is given once.
        Assert.Equal(2, Count("OpenURL https://store.example/apps/details?id=com.example.om"));
        manager = Example.Build();
        Assert.Equal((250, 4, 1), (manager.lovePoint, manager.playerLevel, manager.reviewSwitch));
    }

    [Fact]
    public void LinksOpenTheirPages(){
        Example.Build();
        Example.Press("Twitter");
        Example.Press("Review");
        Example.Press("GraBanner");
        // A title visit changes the banner, so the second GraBanner press opens another page and
        // shows banner0, where start showed banner2.
        Example.Press("sceneChange", "0");
        Example.Press("GraBanner");
        Assert.Contains("OpenURL https://twitter.com/intent/tweet?&text=+%E6%88%91%E7%9A%84%E7%AC%AC1+", output.ToString());
        Assert.Equal(1, Count("OpenURL https://store.example/apps/details?id=com.example.om"));
        Assert.Contains("com.example.sg\n", output.ToString());
        Assert.Equal("banner0", Example.Find<Image>("GraBannerButton").sprite.name);
        Assert.EndsWith("OpenURL https://store.example/apps/details?id=com.example.at\n", output.ToString());
    }

    [Fact]
    public void UICameraLetterboxesOrPillarboxesToTheRatioAndRemovesItself(){
        Example.Build();
        Camera camera = Example.Find<Camera>("Camera");
        // UICamera is gone after Build's first second.
        Assert.Null(camera.GetComponent<UICamera>());
        Assert.Equal((0f, 1f), (camera.rect.x, camera.rect.width));
        // At 1080 × 1920 the screen is taller than 1.775 : 1, so the view keeps full width and its
        // height is 1.775 × 1080 / 1920 ≈ 0.998.
        Assert.Equal(1.775f * 1080 / 1920, camera.rect.height, 4);
        Screen.height = 1600;
        // Screen.height is static, so finally restores it for later tests even if Build throws.
        try {
            Example.Build();
        } finally {
            Screen.height = 1920;
        }
        camera = Example.Find<Camera>("Camera");
        Assert.Equal((0f, 1f), (camera.rect.y, camera.rect.height));
        // At 1080 × 1600 the ratio is 1600 / 1080 ≈ 1.48, under 1.775, so the view keeps full
        // height and its width is 1.48 / 1.775 ≈ 0.835.
        Assert.Equal(1600f / 1080 / 1.775f, camera.rect.width, 4);
    }

    [Fact]
    public void AreaEventShowsTheMessageOfAnEventForTheLevel(){
        Saved(40, 3);
        Manager manager = Example.Build();
        Example.Press("GameStartButton");
        Example.Press("AreaStart_1");
        Assert.True(Shows("Message"));
        Assert.DoesNotContain(new[] { "Title", "Menu", "Result", "Header" }, Shows);
        EventManager eventManager = Example.Find<EventManager>("EventManager");
        Entity_EventList.Param drawn = eventManager.entityEventList.sheets[0].list.Single(e => e.eventID == manager.eventNum);
        // InRange takes level 3 as its value and the drawn event's bounds as its range.
        Assert.InRange(3, drawn.LvMin, drawn.LvMax);
        Assert.Equal((drawn.info, drawn.lovePoint), (eventManager.messageText.text, eventManager.addlovePoint));
    }

    [Fact]
    public void ResultGivesThePointsWithFlyingPointsAndSavesThem(){
        Manager manager = Example.Build();
        EventsInArea1(Event(1, 5, 1, 1));
        Example.Press("GameStartButton");
        Example.Press("AreaStart_1");
        Example.Press("EventEnd");
        Assert.True(Shows("Result") && Shows("Header"));
        Assert.DoesNotContain(new[] { "Title", "Menu", "Message", "ReviewButton", "ReviewBonusButton" }, Shows);
        Assert.Equal((1, 1), (Count("plays se3"), Count("plays se2")));
        // With fresh prefs the player is level 1, which needs 10 points; the event gives 5.
        Assert.Equal("5/10", Example.Find<Text>("PointNumText").text);
        Assert.InRange(Example.Find<Image>("HeartGauge").fillAmount, 0.5f, 0.56f);
        Assert.Equal(5, PlayerPrefs.GetInt("lovepoint", 0));
        // The point effects' clones are gone within the five seconds that Press runs.
        Assert.DoesNotContain(PlayerLoop.objects, o => o.name.EndsWith("(Clone)"));
    }

    [Fact]
    public void EventsAreDrawnOnlyWhereBothLevelBoundsHoldAndDebugIDReplacesThem(){
        Manager manager = Example.Build();
        // At level 1 only event 2 has both LvMin and LvMax that hold; event 1's minimum and event
        // 3's maximum each exclude it.
        EventManager eventManager = EventsInArea1(Event(1, 7, 2, 2), Event(2, 8, 1, 1), Event(3, 9, 0, 0));
        // Ten draws make it unlikely that another event could be drawn and still pass.
        for (int i = 0; i < 10; i++){
            manager.AreaStart_1();
            Assert.Equal(2, manager.eventNum);
        }
        manager.debugID = 302;
        manager.AreaStart_1();
        Assert.Equal((302, 8), (manager.eventNum, eventManager.addlovePoint));
        // Event 302 is not in the replaced sheet 0, so its text comes from another sheet of
        // EventList.json, which EventStart also searches.
        Assert.Equal("她在雨中和你共撑一把伞。", eventManager.messageText.text);
    }

    [Fact]
    public void ResultWrapsTheGaugeAtEachLevelThresholdWithAHeartBurst(){
        Manager manager = Example.Build();
        EventManager eventManager = EventsInArea1(Event(1, 20, 1, 1));
        manager.AreaStart_1();
        eventManager.EventEnd();
        // AreaStart_1 and EventEnd are called directly, so no time has run until this; 0.3 s in, a
        // HeartEf clone is on the scene.
        PlayerLoop.Run(0.3f);
        Assert.Contains(PlayerLoop.objects, o => o.name == "HeartEf(Clone)");
        PlayerLoop.Run(5f);
        // 20 points pass the thresholds 10 and 18 shown above, so the level rises from 1 to 3.
        Assert.Equal(2, Count("UP!!!!!!!"));
        Assert.InRange(Example.Find<Image>("HeartGauge").fillAmount, 0.1f, 0.21f);
        Assert.Equal((3, 20), (PlayerPrefs.GetInt("playerlevel", 0), PlayerPrefs.GetInt("lovepoint", 0)));
        Example.Press("sceneChange", "1");
        // Level 3 reaches areaLv 3 but not 6, so area 2 opens and area 3 does not.
        Assert.True(Shows("AreaButton2") && !Shows("AreaButton3"));
    }

    [Fact]
    public void ResultStopsLevelingAtPlayerLevelMaxAndCapsThePoints(){
        Manager manager = Example.Build();
        EventManager eventManager = EventsInArea1(Event(1, 100, 1, 1));
        manager.playerLevelMax = 2;
        manager.lovePointMax = 60;
        manager.AreaStart_1();
        eventManager.EventEnd();
        // 100 points are cut to the cap of 60, and the loop stops at level 2 although 60 passes
        // 18.
        Assert.Equal((2, 60), (manager.playerLevel, manager.lovePoint));
    }
}
