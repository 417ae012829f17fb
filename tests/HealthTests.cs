/*
 * Runs the world and reads health from the last "player" line of the show output. The tests cover
 * fall damage, regeneration one point at a time, death with its screen, sound, closed furnace
 * window and frozen controls, respawn at the spawn point, and experience adding up to levels and
 * level points.
 */
using System.Linq;
using UnityEngine;
using VoxelPlay;
using Xunit;

/// <summary>Health, death and respawn; experience and levels.</summary>
public class HealthTests
{
    /// <summary>
    /// Splits the last line starting with "player" on " health " and parses the first word after
    /// it, so "player ... health 17 ..." gives 17.
    /// </summary>
    static int Health(string shown) =>
        int.Parse(shown.Split('\n').Last(l => l.StartsWith("player")).Split(" health ")[1].Split(' ')[0]);

    [Fact]
    public void AFallHurtsHealthComesBackPointByPointAndADeadPlayerRespawnsAtTheSpawnPoint()
    {
        Play.World();
        var player = Host.controller.player;
        var spawn = player.spawnPoint;
        // Lifting the player by 8 makes a fall that costs health within 2 seconds.
        Host.controller.transform.position += Vector3.up * 8;
        int hurt = Health(Play.Run("wait 2", "show"));
        Assert.True(hurt < 20);
        Assert.Contains(player.audioSource.clip, player.hitSounds);
        // Regeneration adds one point after 4.5 seconds and another after 4 more.
        Assert.Equal(hurt + 1, Health(Play.Run("wait 4.5", "show")));
        Assert.Equal(hurt + 2, Health(Play.Run("wait 4", "show")));

        // An inactive StateController chasing the player lets TargetLivesDecision be asked whether
        // the player lives.
        var chaser = new GameObject("Chaser");
        chaser.SetActive(false);
        var mob = chaser.AddComponent<StateController>();
        mob.chaseTarget = Host.controller.transform;
        var lives = ScriptableObject.CreateInstance<TargetLivesDecision>();
        Assert.True(lives.Decide(mob));
        var furnaces = InteractablesManager.smeltingManager;
        furnaces.OpenWindow(new Vector3(0, 10, 3));
        Assert.Contains("[FurnaceWindow]", Play.Run("show"));
        // A fall from 40 higher kills the player: the death screen replaces the furnace window,
        // currentFurnace is cleared and the death sound plays.
        Host.controller.transform.position += new Vector3(3, 40, 0);
        var dead = Play.Run("wait 4", "show");
        Assert.Contains("[DeathScreen]", dead);
        Assert.DoesNotContain("[FurnaceWindow]", dead);
        Assert.Same(player.deathSound, player.audioSource.clip);
        Assert.Null(furnaces.currentFurnace);
        Assert.False(lives.Decide(mob));
        var at = Host.controller.transform.position;
        // While dead, stick input does not move the player.
        Play.Run("drag Stick 60 0 1");
        Assert.Equal(at, Host.controller.transform.position);

        // Respawning restores 20 health, puts the player within 0.05 of the spawn point read at
        // the start and runs time at scale 1.
        var back = Play.Run("tap RespawnButton", "wait 1", "show");
        Assert.DoesNotContain("[DeathScreen]", back);
        Assert.Equal(20, Health(back));
        Assert.True(Vector3.Distance(spawn, Host.controller.transform.position) < 0.05f);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheDeadTakeNoDamageAndDoNotRegenerate()
    {
        Play.World();
        var player = Host.controller.player;
        // 25 damage from the full 20 leaves -5; the further 3 is ignored, and 10 seconds bring
        // nothing back.
        player.Damage(25, Element.Normal);
        player.Damage(3, Element.Normal);
        Play.Run("wait 10");
        Assert.Equal(-5, player.GetHealth());
    }

    [Fact]
    public void EnoughActionsRaiseTheLevelAndTheLabelsAndPlayTheLevelUpAnimation()
    {
        Play.World();
        var player = Host.controller.player;
        var animator = Object.FindObjectOfType<TriggerLevelUp>().controller;
        // Forty-nine destroys and a craft worth 25 stay short of level 2; the triggers are cleared
        // so only later ones count.
        for (int i = 0; i < 49; i++) player.AddExperience(ActionExperience.Destroy);
        player.AddExperience(ActionExperience.Craft, 25);
        animator.triggersSet.Clear();
        Assert.Contains("LevelText: 1 Level", Play.Run("show"));

        // One place crosses the threshold: level 2, experience back to 0, 2 points and the Play
        // trigger set.
        player.AddExperience(ActionExperience.Place);
        var shown = Play.Run("show");
        Assert.Contains("LevelText: 2 Level", shown);
        Assert.Contains("PointsText: 2 EXP", shown);
        Assert.Contains("level 2 exp 0 points 2", shown);
        Assert.Contains("Play", animator.triggersSet);
    }

    [Fact]
    public void OneCallGainsAtMostOneLevelAndPointsPastTheListRepeatItsLastEntry()
    {
        Play.World();
        var env = VoxelPlayEnvironment.instance;
        var player = Host.controller.player;
        // Subtracting experience never takes the level below 1.
        player.SubstractExperience(5);
        player.SubstractExperience(5);
        Assert.Equal(1, env.level);
        // 100000 in one call gains one level only, and the surplus is not kept: experience is 0.
        player.AddExperience(100000);
        Assert.Equal((2, 0, 2), (env.level, env.experience, env.levelPoints));
        // Thirteen more calls take levels 3 to 15, one each, so points come to 2 + 25 + 36 = 63.
        for (int i = 0; i < 13; i++) player.AddExperience(100000);
        // Levels 3 to 9 give 2+2+3+3+4+5+6 points, levels 10 to 15 the last entry, 6, each.
        Assert.Equal((15, 0, 63), (env.level, env.experience, env.levelPoints));
        // At level 15 no further level comes and experience is kept at 100000.
        player.AddExperience(100000);
        Assert.Equal((15, 100000, 63), (env.level, env.experience, env.levelPoints));
    }
}
