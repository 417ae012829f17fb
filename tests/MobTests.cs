/*
 * Drives mob behaviour through the running game: each test enters a world with World, places
 * prefab copies with Spawn, advances time with Play.Run and then checks state names, health, chase
 * targets and the objects left in the scene. The mob base, the spawner switch, the environment
 * clock and MobStarter.neutralMobsCount are shared statics, so each test sets them before the step
 * that depends on them, and the order of those steps matters. The later tests build decisions and
 * states with Make and call Decide or TransitionToState directly on a controller, outside the
 * state machine's own timing. The last two tests need no world: they check the arrow launch
 * velocity and how FindMob looks up and caches entries.
 */
using System;
using System.Linq;
using UnityEngine;
using VoxelPlay;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Mob AI, hits and death, spawning and arrows, and the rules they rest on.</summary>
public class MobTests
{
    /// <summary>The world without peaceful groups and with the spawner off, at the given hour; the player at (0.5, 10.89, 0.5) facing +z.</summary>
    static Transform World(float hour)
    {
        Play.Menu();
        // The rate is zeroed on the shared mob base before the world is started, so chunks that
        // load during entry get no peaceful groups; a test that wants groups raises it again.
        Host.world.mobBase.spawnRate = 0;
        Play.Run("tap World0", "tap PlayButton", "wait 5");
        // The spawner instance is reached only after the world has run for five seconds. Switching
        // it off keeps night monsters away from the mobs a test places itself.
        MobSpawner.instance.spawnMobs = false;
        // Tests pass 22 for night, when hostile mobs act and do not burn, and 10 for day.
        VoxelPlayEnvironment.instance.currentTime = hour;
        return Host.controller.transform;
    }

    /// <summary>
    /// Yaw turns the copy about the vertical axis: 180 faces it toward -z, which is toward the
    /// player when it is placed at a larger z. The result is null if the prefab lacks a T
    /// component.
    /// </summary>
    static T Spawn<T>(string id, float x, float z, float yaw = 0, float y = 10) where T : BasicMob =>
        Object.Instantiate(Host.world.mobBase.FindMob(id), new Vector3(x, y, z), Quaternion.Euler(0, yaw, 0)).GetComponent<T>();

    /// <summary>
    /// The asset exists only in memory; the callback sets its fields before any decision or state
    /// reads them.
    /// </summary>
    static T Make<T>(Action<T> set = null) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        set?.Invoke(asset);
        return asset;
    }

    /// <summary>
    /// Read fresh on every use, so a check always sees the current value; the player starts a world
    /// at 20.
    /// </summary>
    static int Health => Host.controller.player.GetHealth();

    [Fact]
    public void AZombieChasesThePlayerStrikesInReachAndBurnsByDayAndAHurtTribalCallsItsTribe()
    {
        var player = World(22);
        // Seven blocks ahead of the player and facing back toward it.
        var zombie = Spawn<HostileMob>("zombie", 0.5f, 7.5f, 180);
        Play.Run("wait 0.5");
        Assert.Equal("Chase", zombie.controller.currentState.name);
        // After three seconds in all the zombie is within reach, and one strike takes at least 2
        // from the starting 20.
        Play.Run("wait 2.5");
        Assert.Equal("Attack", zombie.controller.currentState.name);
        Assert.True(Health <= 18);
        // Switching to daytime hurts the zombie while it stands in the open, which the health
        // check 1.5 seconds later confirms.
        VoxelPlayEnvironment.instance.currentTime = 10;
        Play.Run("wait 1.5");
        Assert.True(zombie.GetHealth() < zombie.defaultHealth);

        Object.DestroyImmediate(zombie.gameObject);
        // At z 2.3 the tribal stands just in front of the player, within tap reach; the second one
        // is about six blocks off and is never touched.
        var tribal = Spawn<TribalMob>("tribal", 0.5f, 2.3f);
        var other = Spawn<TribalMob>("tribal", 6.5f, 6.5f);
        // Hitting one tribal is enough to send the untouched one after the player.
        Play.Run("tap ActionButton", "wait 0.5");
        Assert.Equal("Chase", other.controller.currentState.name);
        Assert.Same(player, other.controller.chaseTarget);
        // The survivor stays in the tribe; a killed one leaves it.
        Assert.Contains(tribal, Tribal.mobs);
        tribal.Damage(20, Element.Normal, player);
        Assert.DoesNotContain(tribal, Tribal.mobs);
    }

    [Fact]
    public void TapsKnockAZombieUpFlashItAndKillItWithEffectsLootAndXpAndALongFallHurts()
    {
        var player = World(22);
        // This edits the prefab held by the shared mob base, so every zombie spawned after this
        // line in the same run starts at 2 health and dies after two taps.
        Host.world.mobBase.FindMob("zombie").GetComponent<BasicMob>().defaultHealth = 2;
        var zombie = Spawn<HostileMob>("zombie", 0.5f, 2.3f, 180);

        // The tap's output names the object that was hit, and Unity names an instantiated copy
        // with the "(Clone)" suffix.
        Assert.Contains("zombie(Clone)", Play.Run("tap ActionButton"));
        Assert.Equal(1, zombie.GetHealth());
        // The zombie was placed at y 10, so a higher position shows the hit knocked it upward.
        Assert.True(zombie.transform.position.y > 10);
        Assert.Same(zombie.flashMaterial, zombie.mesh.sharedMaterial);

        Play.Run("wait 1", "tap ActionButton");
        // Sources with no clip give an empty name, so the lambda never dereferences a null clip.
        var sounds = Object.FindObjectsOfType<AudioSource>().Select(a => a.clip ? a.clip.name : "").ToList();
        Assert.Contains("zombie death", sounds);
        Assert.Contains("mob death", sounds);
        Assert.Single(Object.FindObjectsOfType<Particle>(), p => p.particle.isPlaying);
        Assert.Single(Object.FindObjectsOfType<RecoverableVoxel>(), p => p.item.name == "coal");
        // Only the kill has given experience so far, so the 20 comes from this one zombie.
        Assert.Equal(20, VoxelPlayEnvironment.instance.experience);
        Play.Run("wait 0.2");
        // Unity's bool conversion is false for a destroyed object, which shows the body is removed
        // within 0.2 seconds of death.
        Assert.False(zombie);

        // On the stone ledge, six blocks up: the knockback throws a deer over the edge.
        player.position = new Vector3(-5.5f, 16.89f, -2.5f);
        Play.Run("wait 1");
        // At z -0.1 on the ledge, 2.4 blocks in front of the player and facing it.
        var deer = Spawn<BasicMob>("deer", -5.5f, -0.1f, 180, 16);
        Play.Run("tap ActionButton", "wait 3");
        Assert.False(deer);
        // The deer dies from the fall alone, yet experience stays at 20, so a fall death gives
        // none.
        Assert.Equal(20, VoxelPlayEnvironment.instance.experience);
    }

    [Fact]
    public void MonstersComeAtNightNeutralOnesCappedAndPeacefulGroupsOncePerNewChunk()
    {
        var player = World(10);
        var mobBase = Host.world.mobBase;
        MobSpawner.instance.spawnMobs = true;
        // The counter is static and outlives earlier worlds, so it is reset before the spawner
        // counts against the cap.
        MobStarter.neutralMobsCount = 0;
        Play.Run("wait 1");
        // With the spawner on in daytime, only deer may appear.
        Assert.DoesNotContain(Object.FindObjectsOfType<BasicMob>(), m => m.id != "deer");

        VoxelPlayEnvironment.instance.currentTime = 21;
        Play.Run("wait 0.1");
        // Exactly one monster appears within 0.1 seconds of nightfall; Single throws if there are
        // none or more.
        var monster = Object.FindObjectsOfType<BasicMob>().Single(m => m.id != "deer");
        // The player stands at x 0.5 and z 0.5, so each difference is the monster's offset along
        // one axis; both must lie between 5 and 15 blocks.
        foreach (var d in new[] { monster.transform.position.x - 0.5f, monster.transform.position.z - 0.5f })
            Assert.InRange(Mathf.Abs(d), 5, 15);

        // Only neutral monsters remain, so anything the spawner adds from here on counts against
        // the neutral cap.
        mobBase.monsterMobs.RemoveAll(m => !m.isNeutral);
        int tribals = Object.FindObjectsOfType<TribalMob>().Length;
        // Setting the counter to the cap blocks neutral spawns: eleven seconds pass and no tribal
        // is added.
        MobStarter.neutralMobsCount = MobSpawner.instance.maxNeutralMobs;
        Play.Run("wait 11");
        Assert.Equal(tribals, Object.FindObjectsOfType<TribalMob>().Length);
        // Freeing one slot lets a tribal appear within 0.1 seconds, and that spawn fills the cap
        // again.
        MobStarter.neutralMobsCount--;
        Play.Run("wait 0.1");
        Assert.Equal(tribals + 1, Object.FindObjectsOfType<TribalMob>().Length);
        Assert.Equal(MobSpawner.instance.maxNeutralMobs, MobStarter.neutralMobsCount);

        // Far out, every new chunk holding the ground gets one group of 2 to 3 deer, even after
        // empty groups and on a night without monsters.
        mobBase.spawnRate = 1000;
        // Without monster entries the night spawns nothing but peaceful groups.
        mobBase.monsterMobs.Clear();
        mobBase.peacefulMobs[0].minRate = mobBase.peacefulMobs[0].maxRate = 0;
        // Five thousand blocks out, every loaded chunk is new. Its group is rolled with rates of
        // zero, so it is marked as visited while placing no deer.
        player.position = new Vector3(-5000.5f, 10.89f, 0.5f);
        Play.Run("wait 10");
        (mobBase.peacefulMobs[0].minRate, mobBase.peacefulMobs[0].maxRate) = (2, 3);
        // Moving to the other side loads a fresh set of chunks that now roll 2 or 3 deer each. The
        // expected range assumes 25 such chunks, giving 50 to 75 deer.
        player.position = new Vector3(5000.5f, 10.89f, 0.5f);
        Play.Run("wait 3");
        var deer = Object.FindObjectsOfType<BasicMob>().Where(m => m.id == "deer" && m.transform.position.x > 4900).ToList();
        Assert.InRange(deer.Count, 2 * 25, 3 * 25);
        Assert.All(deer, d => Assert.True(d.controller.aiActive));
        // A chunk that has already had its group is refused on a second check.
        Assert.False(MobStarter.CheckChunkForMobSpawn(new Vector3(5000, 8, 8)));
    }

    [Fact]
    public void TheArcherShootsPooledArrowsOnAnArcThatHitForTwoOrComeBackWhenTheyMiss()
    {
        var player = World(22);
        // Behind the stone ledge: every arrow strikes the stone, and more than the pool's ten fly.
        player.position = new Vector3(-5.5f, 10.89f, 1.5f);
        Spawn<HostileMob>("skeleton", -5.5f, -8.2f);
        // Output lines that start with "-" and hold five words are counted as shots. At least
        // eleven over 22 seconds means arrows from the ten-slot pool are reused.
        var shots = Play.Run("wait 22").Split('\n').Count(l => l.StartsWith("-") && l.Split(' ').Length == 5);
        Assert.True(shots >= 11, shots + " shots");
        Assert.Equal(20, Health);

        player.position = new Vector3(0.5f, 10.89f, -1f);
        float top = 0;
        // Polls every 0.05 seconds, for at most 4.5 seconds, until the first hit, and keeps the
        // highest y reached by any arrow.
        for (int i = 0; i < 90 && Health == 20; i++)
        {
            Play.Run("wait 0.05");
            foreach (var arrow in Object.FindObjectsOfType<Projectile>()) top = Mathf.Max(top, arrow.transform.position.y);
        }
        // One hit costs exactly 2 health.
        Assert.Equal(18, Health);
        // The arrows rise more than 0.8 above the player's height of 10.89, so they fly on an arc
        // rather than a straight line.
        Assert.True(top > 11.7f, "top " + top);

        // Back to the menu and into the world again: the pool is built anew.
        Play.Run("key Escape", "tap ExitButton", "wait 1", "tap World0", "tap PlayButton", "wait 5");
        // These settings belong to the new world instance, so they are set again here just as
        // World sets them.
        MobSpawner.instance.spawnMobs = false;
        VoxelPlayEnvironment.instance.currentTime = 22;
        Spawn<HostileMob>("skeleton", 0.5f, 8.5f, 180);
        Play.Run("wait 3");
        Assert.Equal(18, Health);
    }

    [Fact]
    public void TransitionsTakeTheFirstChangeRunExitAndEnterActionsAndTheRemainStateChangesNothing()
    {
        World(22);
        var deer = Spawn<BasicMob>("deer", 0.5f, 4.5f);
        var c = deer.controller;
        Play.Run("wait 0.1");
        // After 0.1 seconds the deer is in its starting state, which serves as the wander state
        // from here on.
        var wander = c.currentState;
        c.stateTimeElapsed = 1.5f;
        // Moving to remainState returns false and resets neither the state nor the elapsed time.
        Assert.False(c.TransitionToState(c.remainState));
        Assert.Same(wander, c.currentState);
        Assert.Equal(1.5f, c.stateTimeElapsed);

        var player = Host.controller.player;
        // Grass goes into quick slot 0, and selecting that slot makes it the held item.
        player.AddItem(Host.items["grass"], -1, 1);
        player.quickAccessSelectedIndex = 0;
        deer.tookDamage = true;
        // Damage and held grass are both present, but Flee wins, so the first transition whose
        // decision holds is taken.
        wander.UpdateState(c);
        Assert.Equal("Flee", c.currentState.name);
        c.TransitionToState(wander);
        // The damage flag was used up on the first pass, so only the held grass is left and Follow
        // is chosen.
        wander.UpdateState(c);
        Assert.Equal("Follow", c.currentState.name);

        var zombie = Spawn<HostileMob>("zombie", 3.5f, 3.5f);
        // Reached by index from the zombie's starting state: the true state of its first
        // transition, then the true state of that state's second transition.
        var attack = zombie.controller.currentState.transitions[0].trueState.transitions[1].trueState;
        // A bare state with no actions, whose only exit action deals damage with no delay, so
        // leaving it shows that exit actions run.
        zombie.controller.currentState = Make<State>(s =>
        {
            s.actions = s.enterAction = new ActionState[0];
            s.exitActions = new ActionState[] { Make<TakeDamageAction>(a => a.timeBetweenDamage = 0) };
        });
        Assert.True(zombie.controller.TransitionToState(attack));
        Assert.Equal(zombie.defaultHealth - 2, zombie.GetHealth());
        // The elapsed time of 0.5 and the stopping distance of 1 are what the attack state's enter
        // actions leave behind.
        Assert.Equal(0.5f, zombie.controller.stateTimeElapsed);
        Assert.Equal(1, zombie.controller.navMeshAgent.stoppingDistance);
    }

    [Fact]
    public void SightDecisionsTakeTheFirstSeenColliderWithinRadiusAndAngleButNeverTheMobsOwn()
    {
        var player = World(22);
        // With yaw 0 the zombie faces +z, away from the player four blocks behind it.
        var zombie = Spawn<HostileMob>("zombie", 0.5f, 4.5f);
        var c = zombie.controller;
        var look = Make<LookDecision>(d => d.layers = LayerMask.GetMask("Player"));
        var lookAngle = Make<LookAngleDecision>(d => d.layers = LayerMask.GetMask("Player"));
        var inView = Make<TargetInViewDecision>();

        // The plain look decision ignores facing: it finds the player and stores it as the chase
        // target.
        Assert.True(look.Decide(c));
        Assert.Same(player, c.chaseTarget);
        Assert.False(lookAngle.Decide(c));
        Assert.False(inView.Decide(c));
        zombie.transform.rotation = Quaternion.Euler(0, 180, 0);
        c.chaseTarget = null;
        // Now facing the player, but with no chase target, the view check still fails.
        Assert.False(inView.Decide(c));
        // The angle decision passes only once the player is in front, and it sets the target the
        // view check then accepts.
        Assert.True(lookAngle.Decide(c));
        Assert.True(inView.Decide(c));
        // Thirteen blocks away puts the player outside the view radius.
        zombie.transform.position = new Vector3(0.5f, 10, 13.5f);
        Assert.False(inView.Decide(c));
        zombie.transform.position = new Vector3(7.5f, 10, 7.5f);
        c.chaseTarget = null;
        Assert.False(look.Decide(c));
        look.layers = LayerMask.GetMask("Monster");
        // On the Monster layer the only nearby collider is the zombie's own, which is skipped, so
        // nothing is found.
        Assert.False(look.Decide(c));

        var findPrey = Make<FindPreyDecision>();
        var deer = Spawn<BasicMob>("deer", 20.5f, 20.5f);
        // Only one deer exists, and it never counts as its own prey.
        Assert.False(findPrey.Decide(deer.controller));
        var other = Spawn<BasicMob>("deer", 22.5f, 21.5f);
        // A second deer about 2.2 blocks away becomes the chase target.
        Assert.True(findPrey.Decide(deer.controller));
        Assert.Same(other.transform, deer.controller.chaseTarget);
        other.transform.position = new Vector3(40.5f, 10, 40.5f);
        // At twenty blocks off the other deer is out of range, and once destroyed it is not found
        // at all.
        Assert.False(findPrey.Decide(deer.controller));
        Object.DestroyImmediate(other.gameObject);
        Assert.False(findPrey.Decide(deer.controller));
    }

    [Fact]
    public void TargetHandCallDamageAndTimeDecisionsFollowTheirBranches()
    {
        var player = World(22);
        var zombie = Spawn<HostileMob>("zombie", 0.5f, 2.2f);
        var deer = Spawn<BasicMob>("deer", 3.5f, 0.5f);
        var c = zombie.controller;
        var inRange = Make<InRangeForAttackDecision>();
        var lives = Make<TargetLivesDecision>();
        var active = Make<ActiveStateDecision>();
        // Without a chase target both decisions fail, even though the zombie stands 1.7 blocks
        // from the player.
        Assert.False(inRange.Decide(c));
        Assert.False(lives.Decide(c));
        c.chaseTarget = player;
        // Even with the player as target, 1.7 blocks is still outside attack reach; at 1 block it
        // is inside.
        Assert.False(inRange.Decide(c));
        zombie.transform.position = new Vector3(0.5f, 10, 1.5f);
        Assert.True(inRange.Decide(c));
        Assert.True(lives.Decide(c) && active.Decide(c));
        c.chaseTarget = deer.transform;
        deer.gameObject.SetActive(false);
        // An inactive target counts as neither alive nor active.
        Assert.False(lives.Decide(c) || active.Decide(c));
        deer.gameObject.SetActive(true);

        var hand = Make<PlayerHandDecision>(d => d.maxDistance = 64);
        // The player holds nothing yet, so the deer is not drawn.
        Assert.False(hand.Decide(deer.controller));
        Host.controller.player.AddItem(Host.items["grass"], -1, 1);
        Host.controller.player.quickAccessSelectedIndex = 0;
        // With grass held the zombie is still not drawn while the deer is, and the deer's chase
        // target becomes the player.
        Assert.False(hand.Decide(c));
        Assert.True(hand.Decide(deer.controller));
        Assert.Same(player, deer.controller.chaseTarget);
        deer.transform.position = new Vector3(10.5f, 10, 0.5f);
        Assert.False(hand.Decide(deer.controller));

        var call = Make<RecievedCallDecision>();
        c.hasCall = false;
        // Two false calls in a row: the decision reads the flag and does not set it.
        Assert.False(call.Decide(c));
        Assert.False(call.Decide(c));
        c.hasCall = true;
        Assert.True(call.Decide(c));
        // A received call is used up by the first true answer.
        Assert.False(call.Decide(c));
        c.hasCall = true;
        c.chaseTarget = null;
        // A call with no chase target does not count.
        Assert.False(call.Decide(c));
        var damage = Make<RecievedDamageDecision>();
        zombie.tookDamage = true;
        Assert.True(damage.Decide(c));
        // The damage flag is likewise cleared by the first true answer.
        Assert.False(damage.Decide(c));

        var day = Make<TimeOfTheDayDecision>(d => { d.timeMin = 8; d.timeMax = 20; });
        var env = VoxelPlayEnvironment.instance;
        // Both ends of the 8 to 20 range count, and 20.5 is outside it; inverting then turns 20.5
        // into a pass.
        Assert.Equal(new[] { true, true, false }, new[] { 8f, 20f, 20.5f }.Select(t => { env.currentTime = t; return day.Decide(c); }));
        day.isInverted = true;
        Assert.True(day.Decide(c));

        var elapsed = Make<TimeElapsedDecision>(d => d.time = 10);
        c.stateTimeElapsed = 9.9f;
        Assert.False(elapsed.Decide(c));
        // 9.9 fails and 9.99 passes against a limit of 10.
        c.stateTimeElapsed = 9.99f;
        Assert.True(elapsed.Decide(c));
        c.stateTimeElapsed = zombie.freakoutTime - 0.01f;
        Assert.True(Make<TimeFreakoutElapsedDecision>().Decide(c));
        c.stateTimeElapsed = 0;
        var yaw = zombie.transform.eulerAngles.y;
        // Scanning returns false, stops the agent and turns the mob by searchingTurnSpeed times
        // the frame's delta time, in degrees, checked to three places.
        Assert.False(Make<ScanDecision>().Decide(c));
        Assert.True(c.navMeshAgent.isStopped);
        Assert.Equal(yaw + zombie.searchingTurnSpeed * Time.deltaTime, zombie.transform.eulerAngles.y, 3);
    }

    /// <summary>Opens the launch velocity up for the test.</summary>
    class Arrow : Projectile
    {
        public Vector3 Launch(Vector3 target) => Force(target);
    }

    [Fact]
    public void ForceLaunchesAlongA20DegreeArcOrFlatSoTheArrowPassesThroughTheTarget()
    {
        var arrow = new GameObject("Arrow").AddComponent<Arrow>();
        float g = -Physics.gravity.y;
        // The height at forward distance d follows from t = d / v.z and y = v.y t - g t² / 2.
        float HeightAt(float d, Vector3 v) => v.y * d / v.z - g * d * d / (2 * v.z * v.z);

        // The arrow is pitched 5 degrees up, yet the launch still uses 20 degrees of elevation, so
        // the body's own pitch does not change the angle.
        arrow.transform.localEulerAngles = new Vector3(-5, 0, 0);
        var up = arrow.Launch(new Vector3(0, 0.5f, 8));
        Assert.Equal(Mathf.Tan(20 * Mathf.Deg2Rad), up.y / up.z, 4);
        // With that angle, the speed is chosen so the path reaches 0.5 high at eight blocks ahead.
        Assert.Equal(0.5f, HeightAt(8, up), 2);

        arrow.transform.localEulerAngles = Vector3.zero;
        // A target below is shot flat: v.y is 0 and v.z = d·√(g/2h), here 6·√(g/2) for a one-block
        // drop over six blocks.
        var flat = arrow.Launch(new Vector3(0, -1, 6));
        Assert.Equal(0f, flat.y);
        Assert.Equal(-1, HeightAt(6, flat), 2);
        // With no forward distance, the forward speed still comes out as √(g/2), about 2.21 under
        // Unity's default gravity of 9.81.
        Assert.Equal(Mathf.Sqrt(g / 2), arrow.Launch(new Vector3(0.2f, -1, 0)).z, 3);
    }

    [Fact]
    public void FindMobPrefersPeacefulEntriesAndAnswersARepeatedIdFromItsCache()
    {
        var mobBase = ScriptableObject.CreateInstance<MobBase>();
        GameObject a = new GameObject("a"), b = new GameObject("b"), c = new GameObject("c");
        mobBase.peacefulMobs = new() { new MobSpawnRates { id = "x", mob = a } };
        mobBase.monsterMobs = new() { new MobSpawnRates { id = "x", mob = b }, new MobSpawnRates { id = "y", mob = c } };

        Assert.Same(a, mobBase.FindMob("x"));
        mobBase.peacefulMobs.Clear();
        // The peaceful list is empty now, yet "x" still returns a, so the answer comes from the
        // cache.
        Assert.Same(a, mobBase.FindMob("x"));
        Assert.Same(c, mobBase.FindMob("y"));
        // After asking for "y", the cache no longer holds "x", so a new search finds b in the
        // monster list. The cache keeps only the last id asked.
        Assert.Same(b, mobBase.FindMob("x"));
        Assert.Null(mobBase.FindMob("z"));
    }
}
