/*
 * Builds the mob prefabs the world spawns. Each is a GameObject under prefabs with a collider,
 * rigidbody, audio, mesh, NavMeshAgent and a StateController that starts in a given AI state. AI
 * states are ScriptableObject assets made by AiState and linked by When transitions. Actions and
 * decisions are single shared assets, so zombie, skeleton and tribe reuse the same chase or attack
 * instance. A null transition target means remain, which BuildMobs creates first because When and
 * Mob both read it. ShowMobs reports live mobs, arrows and one-shot sounds for Show.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.AI;
using VoxelPlay;
using Object = UnityEngine.Object;

/// <summary>
/// The mob base as the assets hold it: a peaceful deer, a zombie, a skeleton archer with its
/// arrows and a tribal warrior (neutral), each a prefab under the Prefabs root with its AI states,
/// loot, sounds and placeholder art.
/// </summary>
public static partial class Host
{
    /// <summary>Where a transition stays in the state it is in.</summary>
    static State remain;

    /// <summary>
    /// The name matters: ShowMobs prints a mob's current state by this name.
    /// </summary>
    static T Asset<T>(string name) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// Transitions and enter/exit actions start as empty arrays rather than null. Callers replace
    /// transitions once every state they point to exists, since states refer to each other in
    /// cycles.
    /// </summary>
    static State AiState(string name, float speed, float stop, params ActionState[] actions)
    {
        var state = Asset<State>(name);
        state.speedMultiplier = speed;
        state.stoppingDistance = stop;
        state.actions = actions;
        state.transitions = new Transition[0];
        state.enterAction = new ActionState[0];
        state.exitActions = new ActionState[0];
        return state;
    }

    /// <summary>A transition; null stands for the remain state.</summary>
    static Transition When(Decision decision, State trueState, State falseState) =>
        new Transition { decision = decision, trueState = trueState ?? remain, falseState = falseState ?? remain };

    static LootTable Loot(params Loot[] loot)
    {
        var table = Asset<LootTable>("Loot");
        table.loot = loot;
        return table;
    }

    /// <summary>
    /// The body box is centred 0.95 up with height 1.9, so it spans 0 to 1.9 above the pivot. The
    /// eyes sit 1.6 up and 0.3 ahead. The mesh starts with a blank-textured material, and a red one
    /// is kept as flashMaterial. mob and controller point at each other, and controller.remainState
    /// takes remain, so remain must already be set.
    /// </summary>
    static T Mob<T>(string id, string layer, string tag, int health, int experience, State start, LootTable loot) where T : BasicMob
    {
        var go = Child(id, prefabs);
        go.layer = LayerMask.NameToLayer(layer);
        go.tag = tag;
        var body = go.AddComponent<BoxCollider>();
        body.size = new Vector3(0.7f, 1.9f, 0.8f);
        body.center = new Vector3(0, 0.95f, 0);
        var mob = go.AddComponent<T>();
        var controller = go.AddComponent<StateController>();
        mob.mobName = char.ToUpper(id[0]) + id.Substring(1);
        mob.id = id;
        mob.defaultHealth = health;
        mob.experience = experience;
        mob.mobCollider = body;
        mob.rigidbody = go.AddComponent<Rigidbody>();
        mob.audio = go.AddComponent<AudioSource>();
        mob.controller = controller;
        mob.dropLoot = loot;
        mob.idleSounds = new[] { Sound(id + " idle") };
        mob.hitSounds = new[] { Sound(id + " hit") };
        mob.deathSounds = new[] { Sound(id + " death") };
        mob.attackSounds = new[] { Sound(id + " attack") };
        mob.mesh = Child("Mesh", go.transform).AddComponent<SkinnedMeshRenderer>();
        mob.mesh.sharedMaterial = mob.defaultMaterial = new Material(Shader.Find("Standard")) { name = id, mainTexture = Blank };
        mob.flashMaterial = new Material(Shader.Find("Standard")) { name = "flash", color = Color.red };
        controller.mob = mob;
        controller.navMeshAgent = go.AddComponent<NavMeshAgent>();
        controller.eyes = Child("Eyes", go.transform, new Vector3(0, 1.6f, 0.3f)).transform;
        controller.currentState = start;
        controller.remainState = remain;
        return mob;
    }

    /// <summary>A mob that walks the route and strikes what is in front of it.</summary>
    static void Melee(BasicMob mob, float attackRate, float lookRadius, List<Transform> route)
    {
        // Melee mobs share attack range 1.6, a 0.8 radius and attackPosition 1 up and 0.7 forward;
        // only attackRate, look radius and route differ.
        mob.moveSpeed = 3;
        mob.attackRange = 1.6f;
        mob.attackRadius = 0.8f;
        mob.attackRate = attackRate;
        mob.attackPosition = new Vector3(0, 1, 0.7f);
        mob.lookSphereCastRadius = lookRadius;
        mob.controller.wayPointList = route;
    }

    static partial void BuildMobs(MobBase mobBase)
    {
        // Must exist before any When or Mob call, as both read it.
        remain = Asset<State>("Remain");
        // Bit mask of the Player layer, given to Look and Look Angle so they only notice the
        // player.
        int player = LayerMask.GetMask("Player");

        // One instance of each action and decision serves every mob. A setting such as giveUp.time
        // or day.timeMin therefore applies to every state that uses it.
        var wander = Asset<WanderAction>("Wander");
        var patrol = Asset<PatrolAction>("Patrol");
        var chase = Asset<ChaseAction>("Chase");
        var attack = Asset<AttackAction>("Attack");
        var rotate = Asset<RotateAction>("Rotate");
        var flee = Asset<FleeAction>("Flee");
        var resetTimer = Asset<ResetTimerAction>("Reset Timer");
        var burn = Asset<TakeDamageAction>("Burn");

        var look = Asset<LookDecision>("Look");
        look.layers = player;
        var lookAngle = Asset<LookAngleDecision>("Look Angle");
        lookAngle.layers = player;
        var findPrey = Asset<FindPreyDecision>("Find Prey");
        var inRange = Asset<InRangeForAttackDecision>("In Range");
        var inView = Asset<TargetInViewDecision>("Target In View");
        var lives = Asset<TargetLivesDecision>("Target Lives");
        var active = Asset<ActiveStateDecision>("Active State");
        var scan = Asset<ScanDecision>("Scan");
        var damaged = Asset<RecievedDamageDecision>("Damage");
        var called = Asset<RecievedCallDecision>("Call");
        var calm = Asset<TimeFreakoutElapsedDecision>("Freak Out Elapsed");
        var giveUp = Asset<TimeElapsedDecision>("Time Elapsed");
        giveUp.time = 30;
        var hand = Asset<PlayerHandDecision>("Player Hand");
        hand.maxDistance = 225; // squared: 15 units
        var day = Asset<TimeOfTheDayDecision>("Daytime");
        day.timeMin = 8;
        day.timeMax = 20;

        // A route around the start area that the zombies and the tribe walk.
        var route = Child("Patrol Route", prefabs).transform;
        // Four corners at height 10, 8 units out on x and z. The same list object is given to both
        // the zombie and the tribal controllers.
        var waypoints = new List<Transform>();
        foreach (var p in new[] { new Vector3(8, 10, 8), new Vector3(8, 10, -8), new Vector3(-8, 10, -8), new Vector3(-8, 10, 8) })
            waypoints.Add(Child("Waypoint", route, p).transform);

        // Deer: grazes, follows grass in the player's hand, flees when hurt until it calms down.
        var graze = AiState("Wander", 1, 0, wander);
        var run = AiState("Flee", 2, 0, flee);
        var follow = AiState("Follow", 1, 2, chase);
        // When(decision, ifTrue, ifFalse), with null meaning stay put: grazing switches to fleeing
        // when hurt and to following when the hand check passes.
        graze.transitions = new[] { When(damaged, run, null), When(hand, follow, null) };
        run.transitions = new[] { When(calm, graze, null) };
        // Following falls back to grazing once the hand check fails, and still switches to fleeing
        // if hurt.
        follow.transitions = new[] { When(damaged, run, null), When(hand, null, graze) };
        var deer = Mob<BasicMob>("deer", "Mob", "Peaceful", 6, 10, graze,
            Loot(new Loot { item = items["meat"], minDrop = 1, maxDrop = 2 }));
        deer.moveSpeed = 2;
        deer.food = new[] { items["grass"] };

        // Zombie: patrols, smells the player near, chases, strikes in reach, turns about when the
        // player is out of sight or after a long chase and chases again once it sees the player.
        var zPatrol = AiState("Patrol", 1, 0, patrol);
        var zChase = AiState("Chase", 1.5f, 1, chase);
        var zAttack = AiState("Attack", 1, 1, attack, rotate);
        zAttack.enterAction = new ActionState[] { resetTimer };
        // Scan has no actions and only waits on its two transitions.
        var zScan = AiState("Scan", 1, 0);
        zPatrol.transitions = new[] { When(look, zChase, null) };
        // A dead target sends it back to patrol, reach sends it to attack, and losing sight or
        // passing giveUp's time of 30 sends it to scan.
        zChase.transitions = new[] { When(lives, null, zPatrol), When(inRange, zAttack, null), When(inView, null, zScan), When(giveUp, zScan, null) };
        zAttack.transitions = new[] { When(lives, null, zPatrol), When(inRange, null, zChase) };
        zScan.transitions = new[] { When(scan, zPatrol, null), When(look, zChase, null) };
        var zombie = Mob<HostileMob>("zombie", "Monster", "Monster", 6, 20, zPatrol,
            Loot(new Loot { item = items["coal"], minDrop = 1, maxDrop = 2 }));
        Melee(zombie, 1, 8, waypoints);
        zombie.searchDuration = 6;

        // Skeleton: wanders, sees the player ahead, comes within range and shoots; burns by day.
        var arrowGo = Child("Arrow", prefabs);
        // The arrow prefab is on Ignore Raycast with a thin 0.1 by 0.1 by 0.6 trigger box. It is
        // held by a ShootArrow asset that the skeleton uses.
        arrowGo.layer = LayerMask.NameToLayer("Ignore Raycast");
        var arrow = arrowGo.AddComponent<Projectile>();
        arrow.rigidbody = arrowGo.AddComponent<Rigidbody>();
        var shaft = arrowGo.AddComponent<BoxCollider>();
        shaft.size = new Vector3(0.1f, 0.1f, 0.6f);
        shaft.isTrigger = true;
        arrow.collider = shaft;
        arrowGo.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "arrow", mainTexture = Blank };
        var arrows = Asset<ShootArrow>("Arrows");
        arrows.arrow = arrowGo;

        var sWander = AiState("Wander", 1, 0, wander);
        var sChase = AiState("Chase", 1, 0, chase);
        // Paired with attackRange 10 below, the skeleton shoots from far off, unlike melee mobs at
        // 1.6.
        var sShoot = AiState("Shoot", 1, 0, rotate, attack);
        sShoot.enterAction = new ActionState[] { resetTimer };
        // While burning it keeps wandering and runs the Burn damage action.
        var sBurn = AiState("Burn", 1, 0, wander, burn);
        // Sight uses the angle check (lookAngle 70). Daytime, between 8 and 20, moves it to
        // burning, and burning lasts until the daytime check fails.
        sWander.transitions = new[] { When(lookAngle, sChase, null), When(day, sBurn, null) };
        sChase.transitions = new[] { When(lives, null, sWander), When(inRange, sShoot, null) };
        // Shooting drops to wander if the target dies or the Active State check fails, and back to
        // chase once the target is out of range.
        sShoot.transitions = new[] { When(lives, null, sWander), When(active, null, sWander), When(inRange, null, sChase) };
        sBurn.transitions = new[] { When(day, null, sWander) };
        var skeleton = Mob<HostileMob>("skeleton", "Monster", "Monster", 6, 25, sWander,
            Loot(new Loot { item = items["iron"], minDrop = 0, maxDrop = 1 }));
        skeleton.moveSpeed = 2.5f;
        skeleton.attackRange = 10;
        skeleton.attackRate = 2;
        skeleton.attackPosition = new Vector3(0, 1.2f, 0.5f);
        skeleton.lookSphereCastRadius = 12;
        skeleton.lookAngle = 70;
        skeleton.arrows = arrows;

        // Tribal: patrols and hunts deer; a hurt one calls the tribe near it against its attacker.
        var tPatrol = AiState("Patrol", 1, 0, patrol);
        var tChase = AiState("Chase", 1.5f, 1, chase);
        var tAttack = AiState("Attack", 1, 1, attack, rotate);
        tAttack.enterAction = new ActionState[] { resetTimer };
        // A patrolling tribal chases when hurt, when another calls it, or when Find Prey passes.
        tPatrol.transitions = new[] { When(damaged, tChase, null), When(called, tChase, null), When(findPrey, tChase, null) };
        tChase.transitions = new[] { When(lives, null, tPatrol), When(inRange, tAttack, null) };
        tAttack.transitions = new[] { When(lives, null, tPatrol), When(active, null, tPatrol), When(inRange, null, tChase) };
        // Its loot mixes an item and a voxel: one meat and one or two logs.
        var tribal = Mob<TribalMob>("tribal", "Mob", "Tribal", 8, 20, tPatrol,
            Loot(new Loot { item = items["meat"], minDrop = 1, maxDrop = 1 }, new Loot { voxel = voxels["log"], minDrop = 1, maxDrop = 2 }));
        Melee(tribal, 1.5f, 6, waypoints);
        tribal.isNeutral = true;
        tribal.callDistance = 100;

        // Spawn entries pair each id with its prefab. Only the deer sets rates (2 to 3); the
        // monsters keep the default rates, and tribal is flagged neutral here as well as on its
        // mob.
        mobBase.spawnRate = 300;
        mobBase.peacefulMobs.Add(new MobSpawnRates { id = "deer", mob = deer.gameObject, minRate = 2, maxRate = 3 });
        mobBase.monsterMobs.Add(new MobSpawnRates { id = "zombie", mob = zombie.gameObject });
        mobBase.monsterMobs.Add(new MobSpawnRates { id = "skeleton", mob = skeleton.gameObject });
        mobBase.monsterMobs.Add(new MobSpawnRates { id = "tribal", mob = tribal.gameObject, isNeutral = true });
    }

    /// <summary>
    /// Suffix naming the clip while the source plays; empty otherwise.
    /// </summary>
    static string Playing(AudioSource audio) => audio.isPlaying ? " sound " + audio.clip.name : "";

    /// <summary>For show: the mobs in the scene, the arrows in flight and the one-shot sounds playing.</summary>
    static void ShowMobs(StringBuilder s)
    {
        // Prints "flash" while the mesh's material is the exact flashMaterial instance Mob kept
        // for that mob.
        foreach (var mob in Object.FindObjectsOfType<BasicMob>())
            s.AppendLine($"mob {mob.mobName} at {mob.transform.position} health {mob.GetHealth()} {mob.controller.currentState.name}" +
                         (mob.mesh.sharedMaterial == mob.flashMaterial ? " flash" : "") + Playing(mob.audio));
        foreach (var arrow in Object.FindObjectsOfType<Projectile>())
            s.AppendLine($"arrow at {arrow.transform.position}");
        // Unity's PlayClipAtPoint makes temporary sources named "One shot audio"; only the ones
        // playing are listed.
        foreach (var audio in Object.FindObjectsOfType<AudioSource>())
            if (audio.name == "One shot audio" && audio.isPlaying)
                s.AppendLine($"sound {audio.clip.name} at {audio.transform.position}");
    }
}
