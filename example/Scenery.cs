using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CyneVik.Ads;
using VoxelPlay;

/// <summary>
/// The World scene's ads (their own root, kept across scenes, with a message popup), the pause
/// menu's ad and quit buttons, and the world's small moving parts: the player's light, a
/// windmill and the clouds.
/// </summary>
public static partial class Host
{
    static void BuildAdsAndScenery(Transform ui)
    {
        var ads = Root("Ads");
        var manager = ads.AddComponent<AdManager>();
        Set(manager, "pingAddress", "127.0.0.1");
        var rewarded = ads.AddComponent<RewardedAdsScript>();
        var popup = NewCanvas("AdPopup", ads.transform, false);
        var message = Label("AdText", popup.transform, "", 600, 300);
        NewButton("AdOkButton", popup.transform, () => popup.enabled = false, 600, 200);
        UnityEvent Say(string text)
        {
            var e = new UnityEvent();
            e.AddListener(() =>
            {
                message.text = text;
                popup.enabled = true;
            });
            return e;
        }
        manager.adsSkipped = Say("Ad skipped");
        manager.adsFailed = Say("No ad available");
        rewarded.adsSkipped = Say("Ad skipped");
        rewarded.adsFailed = Say("No ad available");
        ads.SetActive(true);

        var pause = ui.Find("PauseMenu");
        NewButton("AdButton", pause, () => AdManager.Instance.ShowRewarded(), 800, 400);
        NewButton("QuitButton", pause, () => AdManager.Instance.ShowBeforeExit(), 800, 220);

        var light = Child("PlayerLight", controller.transform, new Vector3(0, 1, 0));
        light.AddComponent<Light>();
        light.AddComponent<CharacterLightAnimator>();

        Child("Windmill", env.transform, new Vector3(0, 16, 8)).AddComponent<RotatingObject>();

        var clouds = Root("Clouds");
        clouds.transform.position = new Vector3(0, 60, 0);
        var animator = clouds.AddComponent<VoxelCloudsAnimator>();
        animator.cloudChunks = new[] { -510f, 0, 500 }.Select(x =>
        {
            var chunk = Child("Cloud", clouds.transform, new Vector3(x, 0, 0)).AddComponent<VoxelChunk>();
            chunk.position = chunk.transform.position;
            return chunk;
        }).ToList();
        clouds.SetActive(true);
    }

    /// <summary>The moving parts that the screen shows in the world.</summary>
    static void ShowScenery(StringBuilder s)
    {
        foreach (var light in Object.FindObjectsOfType<CharacterLightAnimator>())
            s.AppendLine($"{light.name} intensity {light.GetComponent<Light>().intensity:0.00}");
        foreach (var turning in Object.FindObjectsOfType<RotatingObject>())
            s.AppendLine($"{turning.name} turned {turning.transform.eulerAngles.z:0.0}");
        foreach (var clouds in Object.FindObjectsOfType<VoxelCloudsAnimator>())
            s.AppendLine("clouds at x " + string.Join(", ", clouds.cloudChunks.Select(c => c.transform.position.x.ToString("0.0"))));
        foreach (var effect in Object.FindObjectsOfType<Particle>())
            s.AppendLine($"{effect.name} playing at {effect.transform.position}");
    }
}
