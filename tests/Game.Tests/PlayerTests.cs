// P1-P10: the bear in "level_1" (the shared rig), with each test's own props standing in for the
// scenes that hold them (water, climb walls, crates, pads, camera zones, a kart).
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests : GameTest
{
    const string UI = "GameManager/Canvas/Player UI/";
    static PlayerController P => PlayerController.instance;
    static Transform T => PlayerController.t;
    static Animator Anim => T.GetChild(0).GetComponent<Animator>();
    static Vector3 Vel => T.GetComponent<Rigidbody>().velocity;
    static string Hp => TextAt(UI + "Health/Text");
    static Transform Cam => Camera.main.transform;

    static void Level() { Load("level_1"); EngineHost.Step(2); }
    static void Press(string button, int frames = 3) { Input.PressButton(button); EngineHost.Step(frames); }
    static void Stick(float x, float y, int frames) { Input.SetAxis("Horizontal", x); Input.SetAxis("Vertical", y); EngineHost.Step(frames); }
    static AudioSource Sound(AudioClip clip) => Object.FindObjectsOfType<AudioSource>().LastOrDefault(a => a.clip == clip && a.gameObject.name.EndsWith("(Clone)"));

    static GameObject Box(string name, Vector3 pos, Vector3 size, bool trigger = false, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        go.transform.position = pos;
        var b = go.AddComponent<BoxCollider>();
        b.size = size; b.isTrigger = trigger;
        return go;
    }

    static T Add<T>(GameObject go, Action<T> init = null) where T : Component
    {
        T c = go.AddComponent<T>();
        init?.Invoke(c);
        return c;
    }

    // ---- P1 moving ----

    [Fact]
    public void StickRunsTheBearAndJumpJumpsThenDoubleJumpsInTheAir()
    {
        Level();
        Stick(0, 1, 20);
        Assert.InRange(Vel.z, 7f, 9f);
        Assert.True(PlayerController.isMoving && Anim.GetFloat("speed") > 0.8f);
        Press("Jump", 6);
        Assert.False(P.IsGrounded());
        Assert.Equal(1, Anim.GetInteger("jump"));
        float rising = Vel.y;
        Press("Jump");
        Assert.Equal(2, Anim.GetInteger("jump"));
        Assert.True(Vel.y > rising);
        Assert.Equal(1, AdsManager.instance.isDisplayNum);
        Stick(0, 0, 60);
        Assert.True(P.IsGrounded());
        Assert.Equal(0.93f, T.position.y, 2);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void GroundAttackOpensItsTriggerLateAndJumpingDuringItIsALongJump()
    {
        Level();
        Stick(0, 1, 15);
        Press("Attack", 6);
        Assert.True(Anim.GetBool("attack"));
        Assert.False(P.attackTrigger.activeSelf);
        EngineHost.Step(9);
        Assert.True(P.attackTrigger.activeSelf);
        Press("Jump");
        Assert.Equal(3, Anim.GetInteger("jump"));
        Assert.False(P.attackTrigger.activeSelf);
        Assert.True(Vel.z > 20 && Vel.y > 5);
        Press("Jump");
        Assert.Equal(3, Anim.GetInteger("jump"));
    }

    [Fact]
    public void AirAttackDivesAndAWallHitBouncesBackFromTheContact()
    {
        Level();
        Stick(0, 1, 15);
        Press("Jump", 5);
        Press("Attack");
        Assert.True(Anim.GetBool("diving") && P.attackTrigger.activeSelf);
        Assert.InRange(Vel.z, 15f, 19.5f);
        var wall = Box("Wall", T.position + new Vector3(0, 0, 3), new Vector3(4, 4, 1));
        EngineHost.Message(T.gameObject, "OnCollisionEnter", new Collision(wall.GetComponent<Collider>(), Vector3.zero, new ContactPoint(T.position + new Vector3(1, 0, 2), Vector3.back)));
        EngineHost.Step(2);
        Assert.False(Anim.GetBool("diving"));
        Assert.True(P.IsKnocked());
        // 3 times the (1, 2) offset back, counted twice in a knocked step (dir and dash)
        Assert.Equal(-6f, Vel.x, 1);
        Assert.Equal(-12f, Vel.z, 1);
    }

    [Fact]
    public void FallingPastALedgeHangsBelowItsTopAndJumpClimbsOnto()
    {
        Level();
        Box("Ledge", new Vector3(0, 1.25f, 1.9f), new Vector3(4, 2.5f, 3));
        Press("Jump", 45);
        Assert.True(Anim.GetBool("grabLedge"));
        Assert.Equal(2.2f, T.position.y, 2);
        Assert.Equal(Vector3.zero, Vel);
        Press("Jump", 35);
        Stick(0, 1, 25);
        Assert.True(P.IsGrounded());
        Assert.Equal(3.43f, T.position.y, 1);
    }

    [Theory]
    [InlineData("Ice", 0f, 2f)]
    [InlineData("Honey", 1f, 2.2f)]
    [InlineData("Platform", 0f, 0f)]
    public void IceSlidesHoneySlowsAndLayer9GroundCarriesTheBear(string ground, float minSpeed, float maxSpeed)
    {
        Level();
        GameObject g = ground == "Honey" ? Box(ground, new Vector3(0, 1, 0), new Vector3(6, 2, 6), true, "Honey")
            : Box(ground, new Vector3(0, -0.45f, 0), new Vector3(6, 1, 6), false, ground == "Ice" ? "Ice" : "Untagged", ground == "Ice" ? 0 : 9);
        EngineHost.Step(2);
        Stick(0, 1, 20);
        Assert.InRange(Vel.z, minSpeed, maxSpeed);
        if (ground != "Platform") return;
        Assert.Equal(g.transform, T.parent);
        Input.SetAxis("Vertical", 0);
        for (int i = 0; i < 10; i++) { g.transform.position += Vector3.right * 0.1f; EngineHost.Step(); }
        Assert.True(T.position.x > 0.9f);
    }

    // ---- P2 health ----

    [Fact]
    public void DamageTriggerHurtsAndBlinksTheBearAndAHeartHealsIt()
    {
        Level();
        GameObject spikes = Box("Spikes", T.position, Vector3.one, true, "Damage");
        EngineHost.Step(2);
        Assert.Equal("2", Hp);
        Assert.Equal(Color.red, P.playerMaterial.color);
        Assert.True(Physics.GetIgnoreLayerCollision(14, 8) && Anim.GetBool("damage"));
        EngineHost.Step(20);
        Assert.Equal("2", Hp);
        Assert.Equal(Color.white, P.playerMaterial.color);
        Assert.Equal(Vector3.zero, T.GetChild(0).localScale);
        Assert.InRange(Find(UI + "Health/Fill").GetComponent<Image>().fillAmount, 0.66f, 0.72f);
        Object.Destroy(spikes);
        T.position = Find("Heart").transform.position;
        EngineHost.Step(2);
        Assert.Equal("3", Hp);
        Assert.False(Find("Heart").GetComponent<Collider>().enabled);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DeathEndsDoubleLifeAndPausesTheBeeQueenReviveResumesHerAtTheDeathSpot()
    {
        PlayerController.doubleLife = true;
        Level();
        Assert.Equal("6", Hp);
        Assert.Same(P.doubleLifeSprite, Find(UI + "Health/Fill").GetComponent<Image>().sprite);
        GameObject queen = new GameObject("Bee Queen");
        BeeBoss boss = Add<BeeBoss>(queen, b => { b.enabled = false; b.activated = true; });
        Set(boss, "anim", Add<Animator>(queen));
        Set(P, "health", 1);
        Vector3 spot = T.position;
        Box("Spikes", spot, Vector3.one, true, "Damage");
        EngineHost.Step(2);
        Assert.True(Find("GameManager/Canvas/Game Over").activeSelf);
        Assert.True(T.position.y < -85);
        Assert.False(PlayerController.doubleLife);
        Assert.True(Get<bool>(boss, "paused"));
        AdsManager.instance.RewardRevive();
        Assert.Equal("3", Hp);
        Assert.False(Find("GameManager/Canvas/Game Over").activeSelf);
        Assert.Equal(spot.z, T.position.z, 1);
        Assert.False(Get<bool>(boss, "paused"));
        Assert.Empty(EngineHost.Errors);
    }

    // ---- P3 water ----

    static WaterController Water(Vector2 current)
    {
        GameObject w = Box("Water", new Vector3(0, -0.8f, 5), new Vector3(8, 4, 8), true, "Swim");
        Add<MeshRenderer>(w).material = new Material(Shader.Find("Water"));
        Add<MeshFilter>(w).mesh = new Mesh { vertices = new Vector3[22], uv = new Vector2[22] };
        new GameObject("Particles").transform.SetParent(w.transform);
        w.transform.GetChild(0).gameObject.SetActive(false);
        return Add<WaterController>(w, c => { c.swimMovement = current; c.uvAnim = c.vertexAnim = true; });
    }

    [Fact]
    public void WalkingIntoWaterSwimsAttackDivesWithOxygenAndJumpStrokesUp()
    {
        Level();
        WaterController water = Water(Vector2.zero);
        Slider oxygen = Find(UI + "Oxygen").GetComponent<Slider>();
        Stick(0, 1, 20);
        Assert.True(Anim.GetBool("swimming") && oxygen.gameObject.activeSelf);
        Assert.Equal(1.2f, T.position.y, 2);
        Assert.Equal(20f, oxygen.value);
        Assert.True(water.transform.GetChild(0).gameObject.activeSelf);
        Assert.NotEqual(Vector2.zero, water.GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex"));
        Assert.NotEqual(0f, water.GetComponent<MeshFilter>().mesh.vertices[1].y);
        Stick(0, 0, 2);
        Press("Attack", 30);
        Assert.True(T.GetChild(3).gameObject.activeSelf);
        Assert.True(T.position.y < 1);
        Assert.InRange(oxygen.value, 19.3f, 19.7f);
        Press("Jump", 20);
        Assert.False(T.GetChild(3).gameObject.activeSelf);
        Assert.Equal(1.2f, T.position.y, 2);
        Stick(0, -1, 40);
        Assert.False(Anim.GetBool("swimming") || oxygen.gameObject.activeSelf);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void FallingInSplashesTheCurrentCarriesAndEmptyOxygenCostsAHeart()
    {
        Level();
        Water(new Vector2(3, 0));
        T.position = new Vector3(0, 3, 6);
        EngineHost.Step(30);
        Assert.NotNull(GameObject.Find("Water Splash(Clone)"));
        Assert.Equal(3f, Vel.x, 1);
        Press("Attack");
        Set(P, "oxygen", 0.01f);
        EngineHost.Step(2);
        Assert.Equal("2", Hp);
        Assert.Equal(5f, Find(UI + "Oxygen").GetComponent<Slider>().value, 0);
    }

    // ---- P4 climbing ----

    static Climbable Wall(float height) => Add<Climbable>(Box("Vines", new Vector3(0, height / 2, 0.8f), new Vector3(2, height, 1), true));

    [Fact]
    public void ClimbZoneTakesTheBearUpTheWallAndItHopsOverTheTop()
    {
        Level();
        Climbable wall = Wall(1.5f);
        EngineHost.Step(3);
        Assert.True(Anim.GetBool("climbing"));
        Stick(0, 1, 20);
        Assert.InRange(Vel.y, 3f, 4.1f);
        EngineHost.Step(16);
        Assert.False(Anim.GetBool("climbing"));
        Assert.False(wall.GetComponent<Collider>().enabled);
        Assert.True(Vel.y > 0 && Vel.z > 2);
        EngineHost.Step(30);
        Assert.True(wall.GetComponent<Collider>().enabled);
        Assert.Empty(EngineHost.Errors);
    }

    [Theory]
    [InlineData("Jump", -4f, 10f)]
    [InlineData("Attack", -2f, 3f)]
    public void JumpLeapsOffTheWallBackwardsAndAttackDropsOffOnlyAfterAFifthOfASecond(string button, float back, float up)
    {
        Level();
        Wall(4);
        EngineHost.Step(3);
        Press(button, 2);
        Assert.True(Anim.GetBool("climbing"));
        EngineHost.Step(12);
        Press(button, 2);
        Assert.False(Anim.GetBool("climbing"));
        Assert.Equal(back, Vel.z, 1);
        Assert.Equal(up, Vel.y, 1);
    }

    // ---- P5 carrying, pushing, ropes ----

    static GameObject Prop(string name, Vector3 pos, bool trigger)
    {
        GameObject go = Box(name, pos, Vector3.one, trigger);
        Add<Rigidbody>(go, b => b.useGravity = false);
        foreach (float x in new[] { -0.5f, 0.5f }) new GameObject("hand").transform.SetParent(go.transform, false);
        go.transform.GetChild(0).localPosition = Vector3.left * 0.5f;
        return go;
    }

    [Fact]
    public void WalkingIntoAGrabbableCarriesItInBothHandsAndAttackDropsIt()
    {
        Level();
        GrabbableObject crate = Add<GrabbableObject>(Prop("Crate", new Vector3(0, 1, 1.5f), true));
        Stick(0, 1, 15);
        Assert.True(crate.isGrabed);
        Assert.Equal(10, crate.gameObject.layer);
        Assert.Equal(crate.transform.GetChild(0).position, T.GetChild(0).GetChild(3).position);
        Stick(0, 0, 1);
        T.position += Vector3.back * 3;
        EngineHost.Step(3);
        Assert.True(crate.GetComponent<Rigidbody>().velocity.z < -1);
        Press("Attack");
        Assert.False(crate.isGrabed);
        Assert.Equal(13, crate.gameObject.layer);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void GrabbedCrateSnapsIntoItsSlotAndPushableSnapsAndIsPushedByTheBear()
    {
        Level();
        Transform slot = new GameObject("Slot").transform;
        slot.position = new Vector3(0, 1, 3);
        GrabbableObject crate = Add<GrabbableObject>(Prop("Crate", new Vector3(0, 1, 0.5f), true), c => c.snapTarget = slot);
        EngineHost.Step(2);
        Assert.True(crate.isGrabed);
        crate.transform.position = new Vector3(0, 1, 2);
        EngineHost.Step(2);
        Assert.False(crate.isGrabed);
        Assert.Equal(slot.position, crate.transform.position);
        PushableObject block = Add<PushableObject>(Prop("Block", new Vector3(5, 1, 0), false), b => { b.snapTarget = slot; b.hitSound = Kit.Clip("thud"); });
        block.transform.position = slot.position + Vector3.right;
        block.GetComponent<Rigidbody>().velocity = Vector3.right;
        EngineHost.Step();
        Assert.Equal(slot.position, block.transform.position);
        Assert.Equal(Vector3.zero, block.GetComponent<Rigidbody>().velocity);
        T.position = slot.position + Vector3.left;
        EngineHost.Message(block.gameObject, "OnCollisionStay", new Collision(T.GetComponent<Collider>(), Vector3.zero, new ContactPoint(block.transform.position, Vector3.left)));
        Assert.Equal(100f, block.GetComponent<Rigidbody>().velocity.x, 0);
    }

    [Fact]
    public void AttackKnocksPushablesAwayAndSwingsRopesHungFromTheirJoint()
    {
        Level();
        Rigidbody block = Add<PushableObject>(Prop("Block", new Vector3(0.8f, 1, 1.2f), false)).GetComponent<Rigidbody>();
        GameObject rope = Prop("Rope", new Vector3(-0.8f, 1, 1.2f), false);
        Add<LineRenderer>(rope); Add<SpringJoint>(rope);
        Add<Rope>(rope, r => r.jointPos = new Vector3(0, 3, 0));
        Press("Attack", 15);
        Assert.True(block.velocity.x > 300 && block.velocity.z > 500);
        Assert.True(rope.GetComponent<Rigidbody>().velocity.x < -2);
        Assert.Equal(new Vector3(-0.8f, 4, 1.2f), rope.GetComponent<SpringJoint>().connectedAnchor);
        Assert.Equal(new Vector3(-0.8f, 4, 1.2f), rope.GetComponent<LineRenderer>().GetPosition(1));
        Assert.Equal(rope.transform.position, rope.GetComponent<LineRenderer>().GetPosition(0));
    }

    // ---- P6 jump pads, bouncy ground ----

    [Fact]
    public void JumpPadLaunchesTheBearAndBouncyGroundReflectsAFastFall()
    {
        Level();
        AudioClip boing = Kit.Clip("boing");
        GameObject pad = Box("Pad", new Vector3(0, 0, 0.5f), new Vector3(2, 0.5f, 2), true);
        Add<JumpPad>(pad, j => j.sound = boing);
        EngineHost.Step(3);
        Assert.InRange(Vel.y, 13f, 15f);
        Assert.True(Anim.GetBool("jumpPad"));
        Assert.NotNull(Sound(boing));
        GameObject bouncy = Box("Bouncy", new Vector3(0, -0.45f, 0), new Vector3(4, 1, 4));
        Add<Bouncy>(bouncy);
        EngineHost.Step(2);
        Assert.Equal(13, bouncy.layer);
        for (int i = 0; i < 120 && Vel.y > -9; i++) EngineHost.Step();
        Assert.Equal(8, bouncy.layer);
        float fall = Vel.y;
        EngineHost.Message(bouncy, "OnCollisionEnter", new Collision(T.GetComponent<Collider>(), Vector3.zero, new ContactPoint(T.position, Vector3.up)));
        EngineHost.Step(2);
        Assert.InRange(Vel.y, -fall * 1.02f - 1, -fall * 1.02f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void JumpPadLiftsBallsWithoutACooldownAndKartsWithOne()
    {
        Level();
        Add<JumpPad>(Box("Pad", new Vector3(10, 0, 0), new Vector3(2, 0.5f, 2), true), j => j.sound = Kit.Clip("boing"));
        Rigidbody Thing(string tag)
        {
            GameObject go = Box(tag, new Vector3(10, 0.5f, 0), Vector3.one, false, tag);
            if (tag == "Untagged") Add<BallPhysics>(go);
            Rigidbody body = Add<Rigidbody>(go, b => b.useGravity = false);
            EngineHost.Step(2);
            go.transform.position = Vector3.down * 50;
            return body;
        }
        Assert.Equal(15f, Thing("Untagged").velocity.y, 1);
        Rigidbody kart = Thing("Vehicle");
        Assert.Equal(15f, kart.velocity.y, 1);
        Assert.Equal(-5f, kart.angularVelocity.x, 1);
        Assert.Equal(0f, Thing("Untagged").velocity.y, 1);
    }

    static void Log(string s) => File.AppendAllText("/tmp/player/out.txt", s + "\n");
    static string S => $"pos {T.position} vel {Vel} g {P.IsGrounded()} climb {Anim.GetBool("climbing")} jump {Anim.GetInteger("jump")}";
}
