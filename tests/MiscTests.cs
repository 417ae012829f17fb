/*
 * Covers the pause menu and its settings, ads run through the Advertisement test hooks, the skin
 * slot in the menu, small world components and JsonObject printing. Play.World returns data that
 * starts the same world again, which the pause test uses to show that settings are read back.
 * GameObjectNamed finds the first scene object with an exact name.
 */
using System.Linq;
using CyneVik.Ads;
using NiceJson;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Profiling;
using UnityStandardAssets.CrossPlatformInput;
using VoxelPlay;
using Xunit;

/// <summary>Pause and settings, ads, the skin slot, the small components and NiceJson.</summary>
public class MiscTests
{
    [Fact]
    public void PauseStopsTimeSettingsReachTheControlsAndComeBackAndExitRunsTime()
    {
        var data = Play.World();
        var stickBase = GameObjectNamed("StickBase").GetComponent<RectTransform>();
        var size = stickBase.sizeDelta.x;
        // Escape pauses, setting the time scale to 0.
        Play.Run("key Escape");
        Assert.Equal(0, Time.timeScale);
        // A drag of 25 on the sensitivity slider sets 2.27, and a drag of -30 on the stick size
        // slider shrinks the base to size / 1.75.
        Play.Run("tap CrosshairToggle", "drag SensitivitySlider 25 0 0.3", "drag StickSizeSlider -30 0 0.3", "tap PauseButton");
        Assert.Equal(1, Time.timeScale);
        Assert.DoesNotContain("[PauseMenu]", Play.Run("show"));
        Assert.Equal(2.27f, Object.FindObjectOfType<IOTouchPad>().sensitivityX, 2);
        Assert.Equal(size / 1.75f, stickBase.sizeDelta.x, 1);
        Play.Run("tap TouchPad");
        Assert.Equal(new Vector3(900, 270, 0), CrossPlatformInputManager.mousePosition);

        // The stick reads a size from the older scale divided by 20 on the next start.
        PlayerPrefs.SetFloat("StickSize", 60);
        // Restarting with the saved data reads back the crosshair and sensitivity; the stick size
        // of 60 is divided by 20, so the base becomes 3 times the reduced size.
        Play.World(data);
        var shown = Play.Run("tap PauseButton", "show");
        Assert.Contains("CrosshairToggle: off", shown);
        Assert.Contains("SensitivitySlider: 2.27", shown);
        Assert.Equal(2.27f, Object.FindObjectOfType<IOTouchPad>().sensitivityX, 2);
        Assert.Equal(size * 3 / 1.75f, GameObjectNamed("StickBase").GetComponent<RectTransform>().sizeDelta.x, 0);

        // Exit restores the time scale and loads the level loader.
        Play.Run("tap ExitButton", "wait 0.5");
        Assert.Equal(1, Time.timeScale);
        Assert.NotNull(Object.FindObjectOfType<LevelLoading>());
    }

    [Fact]
    public void AdButtonsReportFailedOrSkippedAdsAndTheQuitButtonShowsOneAdThenQuits()
    {
        // Resets the test hooks so no ad is ready.
        Advertisement.ResetForTest();
        Play.World();
        Assert.Contains("AdText: No ad available", Play.Run("tap PauseButton", "tap AdButton", "show"));
        Advertisement.SetReadyForTest("rewardedVideo", ShowResult.Skipped);
        Assert.Contains("AdText: Ad skipped", Play.Run("tap AdOkButton", "tap AdButton", "show"));

        // The first quit tap shows the ready interstitial and uses it up; the game quits only on
        // the second tap.
        Advertisement.SetReadyForTest("video", ShowResult.Finished);
        Play.Run("tap AdOkButton", "tap QuitButton");
        Assert.False(Host.quit);
        Assert.False(Advertisement.IsReady());
        Play.Run("tap QuitButton");
        Assert.True(Host.quit);
    }

    [Fact]
    public void RewardedResultsReachTheirCallbacksAndInterstitialsArePaced()
    {
        Advertisement.ResetForTest();
        Play.World();
        var ads = AdManager.Instance;
        int rewards = 0, failed = 0;
        ads.adsFailed.AddListener(() => failed++);
        Advertisement.SetReadyForTest("rewardedVideo", ShowResult.Finished);
        // A finished rewarded ad runs the reward; a failed one raises adsFailed instead, seen
        // after the short wait.
        ads.ShowRewarded(() => rewards++, null);
        Advertisement.SetReadyForTest("rewardedVideo", ShowResult.Failed);
        ads.ShowRewarded(() => rewards++, null);
        Play.Run("wait 0.1");
        Assert.Equal((1, 1), (rewards, failed));

        Advertisement.SetReadyForTest("rewardedVideo", ShowResult.Finished);
        // RewardedAdsScript runs the callback at once and clears adsFinished afterwards.
        RewardedAdsScript.instance.ShowAd(() => rewards++);
        Assert.Equal(2, rewards);
        Assert.Null(RewardedAdsScript.instance.adsFinished);

        // With no ad ready ShowFull fails; after one is shown, another is refused 30 seconds later
        // and accepted at 41, so the pacing falls between the two.
        Assert.False(ads.ShowFull());
        Advertisement.SetReadyForTest("video", ShowResult.Finished);
        Assert.True(ads.ShowFull());
        Advertisement.SetReadyForTest("video", ShowResult.Finished);
        Play.Run("wait 30");
        Assert.False(ads.ShowFull());
        Play.Run("wait 11");
        Assert.True(ads.ShowFull());
    }

    [Fact]
    public void ConnectionCheckAnswersWithinThreeSeconds()
    {
        Play.World();
        int answers = 0;
        // Exactly one of the two callbacks runs within 3.2 seconds.
        AdManager.Instance.CheckInternetConnection(() => answers++, () => answers++);
        Play.Run("wait 3.2");
        Assert.Equal(1, answers);
    }

    [Fact]
    public void SkinSlotShowsItsCostSelectsUnlocksAndAnswersAClick()
    {
        Play.Menu();
        var slot = Object.FindObjectOfType<SkinSlotUI>();
        int clicks = 0;
        slot.skinClicked += () => clicks++;
        // A tap on the background raises skinClicked once; the slot starts selected and locked,
        // with a cost of 2 and no check mark.
        var shown = Play.Run("tap SkinBackground", "show");
        Assert.Equal(1, clicks);
        Assert.Contains("SkinBackground: selected locked background", shown);
        Assert.Contains("AdCostText: 2", shown);
        Assert.DoesNotContain("UnlockedCheck", shown);

        slot.SetNewCost(1);
        Assert.Contains("AdCostText: 1", Play.Run("show"));
        // With cost 0 the cost text goes; UnlockSlot(false) with SelectSlot(true) shows the check,
        // and UnlockSlot(true) shows the background locked again.
        slot.SetNewCost(0);
        slot.UnlockSlot(false);
        slot.SelectSlot(true);
        shown = Play.Run("show");
        Assert.DoesNotContain("AdCostText", shown);
        Assert.Contains("UnlockedCheck: selected check", shown);

        slot.UnlockSlot(true);
        slot.SelectSlot(false);
        Assert.Contains("SkinBackground: locked background", Play.Run("show"));
    }

    [Fact]
    public void RamLightWindmillAndCloudsRunInTheWorld()
    {
        Play.World();
        Assert.Contains("RAMText:", Play.Run("show"));
        // The RAM text is in megabytes and must lie within 16 of the profiler's total.
        var ram = Profiler.GetTotalAllocatedMemory() / (1024 * 1024);
        Assert.InRange(long.Parse(GameObjectNamed("RAMText").GetComponent<UnityEngine.UI.Text>().text), ram - 16, ram + 16);
        Assert.True(Object.FindObjectOfType<VoxelCloudsAnimator>().cloudChunks[0].transform.position.x > 500);

        var light = GameObjectNamed("PlayerLight").GetComponent<Light>();
        var windmill = GameObjectNamed("Windmill").transform;
        var turned = windmill.eulerAngles.z;
        // Thirty readings 0.1 seconds apart: the light flickers between 0.9 and 1.1 with more than
        // 10 distinct values, and over those 3 seconds the windmill turns 30 degrees, 10 per
        // second.
        var seen = Enumerable.Range(0, 30).Select(_ => { Play.Run("wait 0.1"); return light.intensity; }).ToList();
        Assert.All(seen, i => Assert.InRange(i, 0.9f, 1.1f));
        Assert.True(seen.Distinct().Count() > 10);
        Assert.Equal(turned + 30, windmill.eulerAngles.z, 0);
    }

    [Fact]
    public void DeathsTakeEffectsFromThePoolAndTheyComeBackAfterSixSeconds()
    {
        Play.World();
        // Leaving to the menu and starting a world again comes before the effects are requested;
        // of five requests only four play.
        Play.Run("tap PauseButton", "tap ExitButton", "tap World0", "tap PlayButton", "wait 5");
        for (int i = 0; i < 5; i++) ParticleStarter.instance.SetPartciles(new Vector3(i, 11, 0));
        var playing = Object.FindObjectsOfType<Particle>();
        Assert.Equal(4, playing.Length);
        Assert.All(playing, p => Assert.True(p.particle.isPlaying));
        Assert.Contains("Death Particles(Clone) playing at (3.00, 11.00, 0.00)", Play.Run("show"));

        // After 6.1 seconds every effect has returned, and one request plays one again.
        Play.Run("wait 6.1");
        Assert.Empty(Object.FindObjectsOfType<Particle>());
        ParticleStarter.instance.SetPartciles(Vector3.zero);
        Assert.Single(Object.FindObjectsOfType<Particle>());
    }

    [Fact]
    public void JsonObjectPrintsNestedObjectsNullsAndEscapedKeys()
    {
        var inner = new JsonObject { { "chest", null }, { "empty", new JsonObject() } };
        // The quote, newline and backslash in the key are escaped; null values print as null and
        // an empty object as {}.
        var json = new JsonObject { { "say \"hi\"\n\\", inner }, { "none", null } };
        Assert.Equal("{\"say \\\"hi\\\"\\n\\\\\":{\"chest\":null,\"empty\":{}},\"none\":null}", json.ToString());
    }

    static GameObject GameObjectNamed(string name) =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).First(g => g.name == name);
}
