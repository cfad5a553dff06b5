// The level's scene and the Finish scene, built in code as the Unity editor would have saved them.
// Art is a blank placeholder: textures with a size, clips with a name and a length, materials,
// meshes. The floor's top is at y 0 and the corridor runs along +z.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the two scenes in code: Build lays out the level along the +z corridor, and BuildFinish
/// lays out the end screen. Each runs between Host.NewScene and Host.Ready. Obj places every object
/// at local coordinates under an optional parent with no rotation, and Box adds a solid or trigger
/// collider centred in that object's local space. The other private helpers build repeated pieces:
/// the player model, gnomes, waypoints, transition triggers and particle prefabs. They return the
/// transforms, clips and textures that the gameplay components' public fields take, and Build wires
/// those in.
/// </summary>
public static class Level
{
    public static void Build()
    {
        Host.NewScene();

        // The floor is centred at z 50 and is 140 deep, so it spans z -20 to 120 and x -20 to 20.
        // That covers every object below, from the spawn point at 0 to the background at 118.
        GameObject floor = Obj("Floor", null, 0f, -0.5f, 50f);
        Box(floor, Vector3.zero, new Vector3(40f, 1f, 140f), false);
        Obj("SpawnPoint", null, 0f, 0f, 0f).tag = "SpawnPoint";

        // MasterController.Start fetches GUIHandler with GetComponent, so both must sit on this
        // same object.
        GameObject game = Obj("Game", null, 0f, 0f, 0f);
        game.tag = "Game";
        game.AddComponent<MasterController>();
        GUIHandler gui = game.AddComponent<GUIHandler>();
        gui.pauseBG = Tex("pauseBG", 512, 256);
        gui.fadeOutTexture = Tex("fadeOut", 4, 4);
        gui.cursorSprite = Tex("cursor", 32, 32);
        gui.controls = Tex("controls", 1024, 512);
        game.AddComponent<SettingsHandler>();

        BuildPlayer();

        // The camera is a child placed at local z -3, so it starts 3 units behind the anchor at
        // height 1.7. It then moves along with the anchor.
        GameObject anchor = Obj("CameraAnchor", null, 0f, 1.7f, 0f);
        anchor.AddComponent<CameraFollow>();
        GameObject cam = Obj("Main Camera", anchor, 0f, 0f, -3f);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraControl>();
        cam.AddComponent<Bloom>();
        cam.AddComponent<SSAOEffect>();
        cam.AddComponent<GlobalFog>().fogMode = GlobalFog.FogMode.AbsoluteY;
        cam.AddComponent<SunShafts>();

        // Two halves 1 wide that slide 1 apart, each back along its own forward (outwards).
        GameObject door = Obj("Door", null, 0f, 0f, 10f);
        // The door's trigger box, 4 by 3 by 4 and raised 1.5, spans y 0 to 3 and z 8 to 12 around
        // the door at z 10.
        DoorController dc = door.AddComponent<DoorController>();
        Box(door, new Vector3(0f, 1.5f, 0f), new Vector3(4f, 3f, 4f), true);
        door.AddComponent<AudioSource>();
        dc.open = Clip("door_open", 1f);
        dc.close = Clip("door_close", 1f);
        dc.openPositionDistance = 1f;
        dc.speed = 2f;
        // Each half has a yaw of ±90, so its box, 1 long on its local z, lies along world x. The
        // left half covers x -1 to 0 and the right half covers 0 to 1, together closing a 2 wide
        // gap.
        dc.doorLeft = DoorHalf("DoorLeft", door, -0.5f, 90f);
        dc.doorRight = DoorHalf("DoorRight", door, 0.5f, -90f);

        GameObject paths = Obj("Pathfinding", null, 0f, 0f, 0f);
        Pathfinding pf = paths.AddComponent<Pathfinding>();
        // The four waypoints form a diamond. WP1 at z 16 leads to WP2 and WP3 at x -6 and 6 on z
        // 24, and both of those lead to WP4 at z 32. Link adds both directions, so the graph can
        // be walked either way.
        Waypoint wp1 = Wp(paths, "WP1", 0f, 16f, WaypointType.Normal);
        Waypoint wp2 = Wp(paths, "WP2", -6f, 24f, WaypointType.WaitHere);
        Waypoint wp3 = Wp(paths, "WP3", 6f, 24f, WaypointType.WaitHere);
        Waypoint wp4 = Wp(paths, "WP4", 0f, 32f, WaypointType.WaitHere);
        Link(wp1, wp2); Link(wp1, wp3); Link(wp2, wp4); Link(wp3, wp4);
        pf.allWaypoints = new[] { wp1, wp2, wp3, wp4 };

        // Each gnome stands 4 units past one of the side waypoints (x ±6, z 28).
        Gnome("Gnome1", -6f, 28f, GnomeFightStyle.Smart);
        Gnome("Gnome2", 6f, 28f, GnomeFightStyle.Aggressive);
        BuildPlaceholder();

        // This trigger spans z 4.5 to 5.5 across the full width and 3 high. The barracks trigger,
        // with its flag set, spans z 40 to 50 and 4 high.
        GameObject steps = Obj("FootSteps", null, 0f, 0f, 5f);
        steps.AddComponent<FootStepSoundSwitcher>();
        Box(steps, new Vector3(0f, 1.5f, 0f), new Vector3(40f, 3f, 1f), true);
        GameObject barracks = Obj("Barracks", null, 0f, 0f, 45f);
        barracks.AddComponent<FootStepSoundSwitcher>().barracks = true;
        Box(barracks, new Vector3(0f, 2f, 0f), new Vector3(40f, 4f, 10f), true);

        GameObject audio = Obj("Audio", null, 0f, 0f, 0f);
        audio.tag = "Audio";
        AudioScapeController asc = audio.AddComponent<AudioScapeController>();
        asc.bGTracks = new CrossFader[3];
        for (int i = 0; i < 3; i++)
        {
            // Each of the three CrossFaders sits on its own child, Track1 to Track3, with a 60 s
            // clip named music1 to music3.
            asc.bGTracks[i] = Obj("Track" + (i + 1), audio, 0f, 0f, 0f).AddComponent<CrossFader>();
            asc.bGTracks[i].music = Clip("music" + (i + 1), 60f);
        }
        // The track past the facility is silent until the player nears its transition.
        asc.bGTracks[2].volumeMultiplier = 0f;
        // Transitions makes a new pair of triggers on every call. The Audio object and the
        // Ambience object each get their own pair, at the same z positions.
        asc.transitions = Transitions(audio);
        GameObject facility = Obj("TheFacility", audio, 0f, 0f, 15f);
        // The box is centred at z 15 and is 70 deep, so it spans z -20 to 50, with y 0 to 10.
        Box(facility, new Vector3(0f, 5f, 0f), new Vector3(40f, 10f, 70f), true);
        asc.theFacility = facility.transform;

        GameObject amb = Obj("Ambience", null, 0f, 0f, 0f);
        amb.tag = "Ambience";
        AmbienceController ac = amb.AddComponent<AmbienceController>();
        // Three ambiences are paired with the two transition triggers built for this controller
        // below.
        ac.ambiences = new[]
        {
            new Ambience(5f, 60f, new Color(0.2f, 0.2f, 0.25f, 1f), new Color(0.15f, 0.15f, 0.2f, 1f)),
            new Ambience(10f, 120f, new Color(0.3f, 0.25f, 0.2f, 1f), new Color(0.25f, 0.2f, 0.15f, 1f)),
            new Ambience(20f, 300f, new Color(0.6f, 0.7f, 0.8f, 1f), new Color(0.4f, 0.45f, 0.5f, 1f))
        };
        ac.transitions = Transitions(amb);

        GameObject fire = Obj("FireLight", null, 3f, 2f, 5f);
        fire.AddComponent<Light>();
        fire.AddComponent<FireGlowBehaviour>();
        Obj("Crate", null, 2.13f, 0f, 7.9f).AddComponent<FlickerFixer>();
        Obj("Lamp", null, 0f, 3f, 20f).AddComponent<PropShaker>();

        // The cave is a ceiling over the corridor, so its collider does not block the way.
        GameObject cave = Obj("Cave", null, 0f, 0f, 70f);
        GameObject caveMesh = Obj("CaveMesh", cave, 0f, 0f, 0f);
        // The mesh bounds span y 4 to 6 and x -7 to 7, and, with the cave at z 70, z 62 to 78. The
        // collider shares this same mesh.
        Mesh rock = new Mesh { name = "cave", bounds = new Bounds(new Vector3(0f, 5f, 0f), new Vector3(14f, 2f, 16f)) };
        caveMesh.AddComponent<SkinnedMeshRenderer>().sharedMesh = rock;
        caveMesh.AddComponent<MeshCollider>().sharedMesh = rock;
        cave.AddComponent<RiggedCave>().mesh = caveMesh.transform;

        GameObject water = Obj("Water", null, 0f, 0f, 95f);
        // The water and background renderers start disabled. Their transforms are handed to
        // FinalAreaAtmosphere below.
        MeshRenderer wr = water.AddComponent<MeshRenderer>();
        wr.sharedMaterial = Mat("water");
        wr.enabled = false;
        water.AddComponent<TextureScroller>().scrollSpeed = new Vector2(0.05f, 0.02f);
        GameObject background = Obj("Background", null, 0f, 5f, 118f);
        Renderer br = background.AddComponent<MeshRenderer>();
        br.sharedMaterial = Mat("background");
        br.enabled = false;

        GameObject final = Obj("FinalArea", null, 0f, 0f, 95f);
        // The final area's trigger spans z 90 to 100 and y 0 to 5, and carries the looping
        // waterfall source.
        Box(final, new Vector3(0f, 2.5f, 0f), new Vector3(40f, 5f, 10f), true);
        AudioSource waterfall = final.AddComponent<AudioSource>();
        waterfall.clip = Clip("waterfall", 30f);
        waterfall.loop = true;
        FinalAreaAtmosphere faa = final.AddComponent<FinalAreaAtmosphere>();
        faa.water = water.transform;
        faa.background = background.transform;

        GameObject finish = Obj("FinishLine", null, 0f, 0f, 100f);
        finish.tag = "FinishLine";
        // The finish trigger spans z 99.5 to 100.5, so it overlaps the last half unit of the final
        // area.
        Box(finish, new Vector3(0f, 2f, 0f), new Vector3(40f, 4f, 1f), true);
        finish.AddComponent<FinishLine>();

        Host.Ready();
    }

    public static void BuildFinish()
    {
        Host.NewScene();
        // The Finish scene holds only this object, so it gets its own GUIHandler with the same
        // four textures the Game object has in the level.
        GameObject end = Obj("EndScreen", null, 0f, 0f, 0f);
        GUIHandler gui = end.AddComponent<GUIHandler>();
        gui.pauseBG = Tex("pauseBG", 512, 256);
        gui.fadeOutTexture = Tex("fadeOut", 4, 4);
        gui.cursorSprite = Tex("cursor", 32, 32);
        gui.controls = Tex("controls", 1024, 512);
        EndScreenController esc = end.AddComponent<EndScreenController>();
        esc.quitButtonIdle = Tex("quitIdle", 256, 128);
        esc.quitButtonActive = Tex("quitActive", 288, 144);
        esc.transitionTime = 10f;
        Host.Ready();
    }

    private static void BuildPlayer()
    {
        GameObject player = Obj("Player", null, 0f, 0f, 0f);
        player.tag = "Player";
        // With height 1.8 the capsule is centred at y 0.9, so it stands from the spawn point up to
        // 1.8.
        CharacterController cc = Controller(player, 0.4f, 1.8f);
        player.AddComponent<Rigidbody>().isKinematic = true;
        player.AddComponent<AudioSource>();
        PlayerMovement pm = player.AddComponent<PlayerMovement>();
        pm.runSpeed = 6f;
        pm.backwardSpeed = -3f;
        pm.strafeSpeed = 4f;
        pm.dodgeSpeed = 8f;
        pm.minimumJumpPower = 5f;
        pm.controller = cc;
        pm.dodgeSound = Clip("dodge", 0.5f);
        PlayerStats ps = player.AddComponent<PlayerStats>();

        GameObject hurt = Obj("DamageVisual", null, 0f, 0f, 0f);
        hurt.AddComponent<Light>();
        hurt.AddComponent<ParticleSystem>();
        hurt.AddComponent<MeshRenderer>().sharedMaterial = Mat("energy");
        // DamageVisual and SlashVisual are built at the scene root, not under the player, and are
        // turned into prefabs before being referenced.
        Host.MakePrefab(hurt);
        ps.damageVisual = hurt.transform;
        // Model runs twice. Once with no parent it yields modelPrefab, and once under the player
        // it yields thisModel, so both have the same children, tags and offsets.
        GameObject prefab = Model(null);
        Host.MakePrefab(prefab);
        ps.modelPrefab = prefab.transform;
        ps.thisModel = Model(player).transform;

        GameObject voice = Obj("Voice", player, 0f, 1.6f, 0f);
        voice.AddComponent<AudioSource>();
        PlayerVoice pv = voice.AddComponent<PlayerVoice>();
        pv.hitSound = Clip("player_hit", 0.5f);
        pv.deathSound = Clip("player_death", 1.5f);
        pv.jumpSounds = Clips("player_jump", 2);
        pv.attackSounds = Clips("player_attack", 3);

        foreach (bool left in new[] { true, false })
        {
            // The left foot sits at x -0.15 with sinister set; the right foot sits at 0.15 without
            // it.
            GameObject foot = Obj(left ? "FootLeft" : "FootRight", player, left ? -0.15f : 0.15f, 0f, 0f);
            foot.AddComponent<AudioSource>();
            PlayerFootsteps pf = foot.AddComponent<PlayerFootsteps>();
            pf.sinister = left;
            pf.footStepsOnStone = Clips("step_stone", 3);
            pf.footStepsOnMetal = Clips("step_metal", 3);
        }

        // The blade follows MechArm; its box hangs down and forward so it reaches a gnome's body.
        GameObject blade = Obj("Blade", player, 0.3f, 1.3f, 0.3f);
        // The blade object sits at (0.3, 1.3, 0.3). Its box, 0.8 high and 1 deep and centred 0.3
        // down and 0.5 ahead, covers y 0.6 to 1.4 and z 0.3 to 1.3 in the player's space.
        Box(blade, new Vector3(0f, -0.3f, 0.5f), new Vector3(0.2f, 0.8f, 1f), false);
        blade.AddComponent<Rigidbody>().isKinematic = true;
        PlayerCombat pc = blade.AddComponent<PlayerCombat>();
        pc.attackCooldown = 0.5f;
        pc.sounds = Clips("blade_swing", 3);
        GameObject slash = Obj("SlashVisual", null, 0f, 0f, 0f);
        slash.AddComponent<SlashTrail>();
        Host.MakePrefab(slash);
        pc.slashVisual = slash.transform;

        // This runs last, so every child added above (model, voice, feet, blade) also gets layer
        // 2. The prefabs built with no parent keep their own layer.
        SetLayer(player.transform, 2);
    }

    private static GameObject Model(GameObject parent)
    {
        GameObject model = Obj("Model", parent, 0f, 0f, 0f);
        model.tag = "Player Root";
        model.AddComponent<Animator>();
        Obj("HealthOrb", model, 0f, 1.2f, -0.25f).AddComponent<HealthOrbBehaviour>();
        // MechArm uses the same offset as the Blade object in BuildPlayer, so both start at the
        // same spot relative to the player.
        GameObject arm = Obj("MechArm", model, 0.3f, 1.3f, 0.3f);
        arm.tag = "MechArm";
        GameObject tip = Obj("MechBlade", arm, 0f, 0f, 1f);
        tip.tag = "MechBlade";
        tip.AddComponent<AudioSource>();
        Limb(model, 0f, 1.1f, 0f);
        return model;
    }

    private static void Gnome(string name, float x, float z, GnomeFightStyle style)
    {
        GameObject gnome = Obj(name, null, x, 0f, z);
        gnome.tag = "Enemy";
        // The 180° turn makes the gnome face -z, towards the spawn point at z 0.
        gnome.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Controller(gnome, 0.35f, 1.2f);
        gnome.AddComponent<Rigidbody>().isKinematic = true;
        gnome.AddComponent<AudioSource>();
        GnomeBehaviour gb = gnome.AddComponent<GnomeBehaviour>();
        gb.perceptionRange = 10f;
        gb.shieldSound = Clip("shield_hit", 0.5f);
        // Every Prefab call builds a new object, so each gnome and the placeholder gets its own
        // Blood and Sparks prefabs.
        gb.blood = Prefab("Blood");
        gb.sparks = Prefab("Sparks");
        GnomeAI ai = gnome.AddComponent<GnomeAI>();
        ai.waypointTolerance = 0.5f;
        ai.fightStyle = style;
        // The bodies' boxes touch at 0.75 to 1.1 apart, so the attack range reaches past that.
        ai.fightDistanceMin = 1.3f;
        ai.fightDistanceMax = 2.5f;

        GameObject model = Obj("Model", gnome, 0f, 0f, 0f);
        model.AddComponent<Animator>();
        Limb(model, 0f, 0.6f, 0f).AddComponent<MeshRenderer>().sharedMaterial = Mat("gnome");

        GameObject weapon = Obj("Weapon", gnome, 0f, 0f, 0f);
        // In the gnome's own space the weapon trigger spans z 0.3 to 1.5 and y 0.2 to 1.2. After
        // the 180° turn, that reach lies towards -z.
        Box(weapon, new Vector3(0f, 0.7f, 0.9f), new Vector3(0.8f, 1f, 1.2f), true);
        weapon.AddComponent<AudioSource>();
        weapon.AddComponent<GnomeAttackHandler>().swingSounds = Clips("gnome_swing", 2);

        GameObject speech = Obj("Speech", gnome, 0f, 1f, 0f);
        speech.AddComponent<AudioSource>();
        speech.AddComponent<GnomeSpeech>().gruntSounds = Clips("gnome_grunt", 3);
    }

    private static void BuildPlaceholder()
    {
        // The placeholder stands at x 15, z 50, to the side of the corridor's waypoints.
        GameObject ph = Obj("Placeholder", null, 15f, 0f, 50f);
        CharacterController cc = Controller(ph, 0.35f, 1.2f);
        ph.AddComponent<Rigidbody>().isKinematic = true;
        ph.AddComponent<MeshRenderer>().sharedMaterial = Mat("gnome");
        ph.AddComponent<Animator>();
        PlaceholderAI ai = ph.AddComponent<PlaceholderAI>();
        // GnomeControlScript.Start looks up PlaceholderAI with GetComponent, so both go on this
        // one object.
        ph.AddComponent<GnomeControlScript>();
        ai.controller = cc;
        ai.deadMaterial = Mat("gnome_dead");
        ai.blood = Prefab("Blood");
        GameObject hips = Obj("Hips", ph, 0f, 0.6f, 0f);
        Rigidbody hipBody = hips.AddComponent<Rigidbody>();
        ai.rootTransform = hips.transform;
        // The hand items sit 0.4 either side of the hips and are pinned to the hips' Rigidbody by
        // FixedJoints.
        ai.leftHandItem = HandItem("LeftHandItem", hips, -0.4f, hipBody);
        ai.rightHandItem = HandItem("RightHandItem", hips, 0.4f, hipBody);
    }

    private static Transform HandItem(string name, GameObject hips, float x, Rigidbody hipBody)
    {
        GameObject item = Obj(name, hips, x, 0.1f, 0.2f);
        item.AddComponent<FixedJoint>().connectedBody = hipBody;
        item.AddComponent<Rigidbody>();
        Box(item, Vector3.zero, new Vector3(0.1f, 0.1f, 0.4f), false);
        return item.transform;
    }

    // A character controller standing on the object's position.
    private static CharacterController Controller(GameObject go, float radius, float height)
    {
        CharacterController cc = go.AddComponent<CharacterController>();
        cc.radius = radius;
        cc.height = height;
        // Centring the capsule at half its height puts its bottom on the object's origin. For
        // example, height 1.2 gives a centre of 0.6 and a span of 0 to 1.2.
        cc.center = new Vector3(0f, height / 2f, 0f);
        return cc;
    }

    // A ragdoll limb: asleep, its collider off until death turns the ragdoll on.
    private static GameObject Limb(GameObject parent, float x, float y, float z)
    {
        GameObject limb = Obj("Limb", parent, x, y, z);
        limb.AddComponent<Rigidbody>();
        Box(limb, Vector3.zero, new Vector3(0.4f, 0.5f, 0.3f), false).enabled = false;
        return limb;
    }

    private static Transform DoorHalf(string name, GameObject door, float x, float yaw)
    {
        GameObject half = Obj(name, door, x, 0f, 0f);
        half.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
        // A half is 3 high, centred 1.5 up, so it covers y 0 to 3, the same height as the door's
        // trigger.
        Box(half, new Vector3(0f, 1.5f, 0f), new Vector3(0.2f, 3f, 1f), false);
        return half.transform;
    }

    private static Waypoint Wp(GameObject parent, string name, float x, float z, WaypointType type)
    {
        GameObject go = Obj(name, parent, x, 0f, z);
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat("waypoint");
        Waypoint wp = go.AddComponent<Waypoint>();
        wp.type = type;
        // Every waypoint gets a fresh, empty list, so Link must run after Wp.
        wp.connectedWaypoints = new List<Waypoint>();
        return wp;
    }

    private static void Link(Waypoint a, Waypoint b)
    {
        // Each call adds one entry to each list, so a repeated call would list a neighbour twice.
        a.connectedWaypoints.Add(b);
        b.connectedWaypoints.Add(a);
    }

    // The transitions at z 12 and 60: trigger boxes 4 deep across the corridor.
    private static Transform[] Transitions(GameObject parent)
    {
        Transform[] t = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            // The first trigger spans z 10 to 14 and the second 58 to 62, both from y 0 to 10.
            GameObject go = Obj("Transition" + (i + 1), parent, 0f, 0f, i == 0 ? 12f : 60f);
            Box(go, new Vector3(0f, 5f, 0f), new Vector3(40f, 10f, 4f), true);
            t[i] = go.transform;
        }
        return t;
    }

    private static Transform Prefab(string name)
    {
        GameObject go = Obj(name, null, 0f, 0f, 0f);
        go.AddComponent<ParticleSystem>();
        Host.MakePrefab(go);
        return go.transform;
    }

    private static GameObject Obj(string name, GameObject parent, float x, float y, float z)
    {
        // With no parent, the local position equals the world position. Rotation is reset here, so
        // any callers that need a turn (Gnome, DoorHalf) set it afterwards.
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localRotation = Quaternion.identity;
        return go;
    }

    private static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    private static void SetLayer(Transform t, int layer)
    {
        t.gameObject.layer = layer;
        // The recursion is depth first and reaches every descendant, not only the direct children.
        foreach (Transform child in t)
            SetLayer(child, layer);
    }

    private static AudioClip Clip(string name, float length)
    {
        return new AudioClip(name, length);
    }

    private static AudioClip[] Clips(string name, int count)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
            clips[i] = Clip(name + (i + 1), 0.6f);
        return clips;
    }

    private static Texture2D Tex(string name, int width, int height)
    {
        return new Texture2D(width, height) { name = name };
    }

    private static Material Mat(string name)
    {
        return new Material { name = name };
    }
}
