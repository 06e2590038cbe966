// "hub": the island between the levels, on the shared gameplay rig. A new save (tutorial) starts
// at (65,0,-50) facing +z, as HubManager places it; the level 1 launch pad lies 6 m straight
// ahead, the hive pad beside it. Around them: the respawn points, the 24 saved-bear spots (the
// first with its "bear sign"), the trophy stands, the studio, the arcade entrance, a sign, the
// news board (switched off), the replay-intro teleport, Capitalus (the shop) and the tutorial's
// last talk that ends in the fly-over. "Hub UI" holds HubManager, DonatorManager and every
// dialog; "Studio UI" the cosmetics studio.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Where HubManager puts a tutorial save's player, and the rig's start otherwise.</summary>
    public static readonly Vector3 HubStart = new Vector3(65, 0, -50);

    static void Hub()
    {
        GameplayRig(HubStart);
        // HubManager shows and hides the bear's Shicka under this exact name.
        Transform shicka = Kit.At("Player/bear/body").transform.Find("Shicka");
        if (shicka != null) shicka.name = "shicka";
        GameManager gm = Kit.At(GM).GetComponent<GameManager>();

        Kit.At("Hub/Ground", new Vector3(60, -1.43f, -30));
        Kit.Add<BoxCollider>("Hub/Ground", b => b.size = new Vector3(160, 1, 120));
        Mesh("Hub/Ground");

        HubUI(gm);
        HubWorld();
        Studio();

        Kit.Off("Prefabs", "Hub UI/Holding Helper", "Hub UI/Donation", "Hub UI/Shop", "Hub UI/Coin Detector Dialog",
            "Hub UI/Start Level", "Hub UI/Hive", "Hub UI/Replay Dialog", "Hub UI/Logo", "Hub UI/Arcade",
            "Hub UI/News", "Hub UI/Changelog", "Studio UI/Main/Buy Item", "Studio UI/Case Opening",
            "Studio UI/Case Opening/Win", "Signs/Welcome/Help", "Bears/Bear 1/bear sign/Help", "News Board/Help");
    }

    static void HubUI(GameManager gm)
    {
        const string ui = "Hub UI";
        HubManager hub = Kit.Add<HubManager>(ui, h =>
        {
            h.normalRow = new Sprite { name = "row" };
            h.goldRow = new Sprite { name = "row gold" };
            h.levelPreview = new[] { 1, 2, 3, 4 }.Select(n => new Sprite { name = "level " + n }).ToArray();
            h.trophy = Prefab("Trophy");
            h.trophies = new[] { 1, 2, 3 }.Select(n => Kit.At("Trophies/Level " + n, new Vector3(50 + n * 10, -0.93f, -30)).transform).ToArray();
        });
        Mesh("Prefabs/Trophy");
        Kit.Text(ui + "/Holding Helper/Text", "HOLD JUMP");

        // The donation prompt (ads unlock) and the shop, one of them shown on each entry.
        string don = ui + "/Donation/Window";
        Kit.Text(don + "/Title", "SUPPORT THE GAME");
        Kit.Text(don + "/Price", "$1.99");
        Button donate = Kit.Button(don + "/Donate");
        Kit.Text(don + "/Donate/Text", "$1.99");
        Text error = Kit.Text(don + "/Error");
        Kit.Button(don + "/Cancel", hub.CancelDonation);
        DonatorManager donator = Kit.Add<DonatorManager>(ui, d => { d.donateButton = donate; d.errorDisplay = error; });
        donate.onClick.AddPersistentListener(donator.BuyDonator);

        Kit.Button(ui + "/Shop/6hp", () => gm.LaunchAd("6hp"));
        Kit.Button(ui + "/Shop/Coin Detector", () => gm.LaunchAd("coinDetector"));
        Kit.Button(ui + "/Shop/100 Coins", () => gm.LaunchAd("100coins"));
        Kit.Button(ui + "/Shop/Cancel", hub.CancelShop);
        Kit.Button(ui + "/Coin Detector Dialog/OK", () => Kit.At(ui + "/Coin Detector Dialog").SetActive(false));
        Kit.Text(ui + "/Coin Detector Dialog/OK/Text", "OK");

        // The level dialog: row 0 of the table is the header and the template of the 8 bear rows.
        string level = ui + "/Start Level";
        Kit.Add<Image>(level + "/Preview");
        Kit.Text(level + "/Title");
        Kit.Add<TranslateUI>(level + "/Title", t => t.key = "ui_level1");
        string row = level + "/BearInfo Table/Header";
        Kit.Add<RectTransform>(row);
        Kit.Button(row);
        string[] columns = { "Name", "Time", "Gold Time" }, keys = { "ui_freed", "ui_time", "ui_gold_time" };
        for (int i = 0; i < 3; i++)
        {
            Kit.Text(row + "/" + columns[i]);
            string key = keys[i];
            Kit.Add<TranslateUI>(row + "/" + columns[i], t => t.key = key);
        }
        Kit.Text(level + "/Info");
        Kit.Button(level + "/GO", hub.StartLevel);
        Kit.Text(level + "/GO/Text", "GO !");
        Kit.Button(level + "/Cancel", hub.CancelLevelStart);
        Kit.Button(level + "/Share");
        Kit.Button(level + "/Speedrun", hub.OpenSpeedrunWebsite);

        Kit.Button(ui + "/Hive/GO", hub.StartLevel);
        Kit.Text(ui + "/Hive/GO/Text", "GO !");
        Kit.Button(ui + "/Hive/Cancel", hub.CancelLevelStart);

        Kit.Text(ui + "/Replay Dialog/Title", "REPLAY THE INTRO ?");
        Kit.Button(ui + "/Replay Dialog/Yes", hub.ReplayIntro);
        Kit.Button(ui + "/Replay Dialog/No", hub.CancelReplayIntro);
        Kit.Add<Image>(ui + "/Logo");

        // News and changelog panels: LoadNews is switched off and never opens them.
        foreach (string board in new[] { "News", "Changelog" })
        {
            Kit.Text(ui + "/" + board + "/Viewport/Content/Text", "Loading...");
            Kit.Add<RawImage>(ui + "/" + board + "/Viewport/Content/Image");
            Kit.Button(ui + "/" + board + "/Exit");
        }
    }

    static void HubWorld()
    {
        // Launch pads: a trigger on the ground, the launch animation off until GO.
        LaunchPad("Launch Pads/Level 1", HubStart + new Vector3(0, -0.93f, 6), 1);
        LaunchPad("Launch Pads/Hive", HubStart + new Vector3(8, -0.93f, 6), 200);

        // Respawn point n is where the player comes back from level n: 4 m past its pad, facing
        // it; HubManager hops the player back, away from the pad.
        for (int i = 1; i <= 4; i++)
            Kit.At("Respawn Points/Level " + i, HubStart + new Vector3(-4 + 4 * i, 0, 10)).transform.eulerAngles = new Vector3(0, 180, 0);

        for (int i = 0; i < 24; i++)
        {
            Kit.At("Bears/Bear " + (i + 1), new Vector3(40 + 3 * i, -0.93f, -20));
            Kit.Add<Animator>("Bears/Bear " + (i + 1));
            Mesh("Bears/Bear " + (i + 1) + "/bear");
        }
        SignObject("Bears/Bear 1/bear sign", new Vector3(40, -0.93f, -18), "sign", "sign");
        SignObject("Signs/Welcome", HubStart + new Vector3(-5, -0.93f, 0), "intro_9", "sign");

        Kit.At("News Board", HubStart + new Vector3(-10, -0.93f, -8));
        Kit.Add<BoxCollider>("News Board", b => { b.isTrigger = true; b.size = new Vector3(3, 2, 3); b.center = new Vector3(0, 1, 0); });
        Kit.Add<TextMesh>("News Board/Help");
        Kit.Add<LoadNews>("News Board");

        // The arcade door: 0 where the player is held, 1 the camera shot, 2-3 looks, 4-5 particles.
        string arcade = "Arcade Entrance";
        Kit.At(arcade, new Vector3(30, -0.93f, -50));
        Kit.Add<BoxCollider>(arcade, b => { b.isTrigger = true; b.size = new Vector3(3, 3, 3); b.center = new Vector3(0, 1.5f, 0); });
        Kit.At(arcade + "/Player Target", new Vector3(30, 0, -51));
        Kit.At(arcade + "/Camera Pos", new Vector3(30, 3, -58));
        Mesh(arcade + "/Door");
        Mesh(arcade + "/Screen");
        Kit.Add<ParticleSystem>(arcade + "/Particles L");
        Kit.Add<ParticleSystem>(arcade + "/Particles R");
        ArcadeEntrance door = Kit.Add<ArcadeEntrance>(arcade, a =>
        {
            a.playerTarget = Kit.At(arcade + "/Player Target").transform;
            a.cameraPos = Kit.At(arcade + "/Camera Pos").transform;
        });
        Kit.Text("Hub UI/Arcade/Title", "ARCADE");
        Kit.Button("Hub UI/Arcade/Go", door.StartArcade);
        Kit.Text("Hub UI/Arcade/Go/Text", "Go");
        Kit.Button("Hub UI/Arcade/Cancel", door.CancelArcade);

        // The walk-in that asks to replay the intro.
        Kit.At("Intro Teleport", new Vector3(20, -0.93f, -20));
        Kit.Add<BoxCollider>("Intro Teleport", b => { b.isTrigger = true; b.size = new Vector3(2, 3, 2); b.center = new Vector3(0, 1.5f, 0); });
        Kit.Add<Teleport>("Intro Teleport", t => { t.playerPos = new Vector3(20, 0, -25); t.cameraPos = new Vector3(20, 2, -31); t.invoke = "Intro"; });

        // Capitalus keeps the shop: his talk ends by opening it.
        Kit.At("Capitalus", new Vector3(45, -0.93f, -45));
        Mesh("Capitalus/Body");
        Kit.At("Capitalus/Exclamation");
        // (The zone clears the end call its first shot sets; the second shot sets it again.)
        Vector3 shot = new Vector3(45, 2, -52);
        CinematicZone("Capitalus Talk", new Vector3(45, -0.93f, -48), "",
            new Cinematic("ui_100coins", shot, Vector3.zero, CameraController.CameraMode.Wait, 1, "Capitalus"),
            new Cinematic("ui_coins", shot, Vector3.zero, CameraController.CameraMode.Wait, 1, "Capitalus"));

        // The tutorial: Shicka waits at the start; her last talk ends in the hub fly-over.
        Kit.At("Tutorial Arrow", HubStart + new Vector3(0, 2, 3));
        Kit.At("tutorial_shicka", HubStart + new Vector3(1, 1, 2));
        Mesh("tutorial_shicka/wings");
        Kit.At("Tutorial Helper");
        CinematicZone("Tutorial End", HubStart + new Vector3(0, -0.93f, -8), "EndTutorial",
            new Cinematic("intro_12", HubStart + new Vector3(0, 2, -4), Vector3.zero, CameraController.CameraMode.Wait, 1, "Shicka"));
        Kit.Animation("Intro Camera Travelling", Kit.AnimClip("hub_travelling", 8)).enabled = false;
        Kit.At("Intro Camera Travelling").transform.position = new Vector3(0, 30, -80);
    }

    static void LaunchPad(string path, Vector3 position, int levelID)
    {
        Kit.At(path, position);
        Kit.Add<BoxCollider>(path, b => { b.isTrigger = true; b.size = new Vector3(2, 1, 2); b.center = new Vector3(0, 0.5f, 0); });
        Mesh(path + "/Pad");
        Kit.Animation(path, Kit.AnimClip("launch", 1.5f)).enabled = false;
        Kit.Add<LaunchPlateform>(path, p => { p.levelID = levelID; p.launchSound = Kit.Clip("launch", 1); });
    }

    /// <summary>A sign: 0 the camera spot for its talk, 1 the help text; a trigger around it.</summary>
    static void SignObject(string path, Vector3 position, string text, string character)
    {
        Kit.At(path, position);
        Kit.Add<BoxCollider>(path, b => { b.isTrigger = true; b.size = new Vector3(3, 2, 3); b.center = new Vector3(0, 1, 0); });
        Kit.At(path + "/Camera Spot", position + new Vector3(0, 2, -4));
        Kit.Add<TextMesh>(path + "/Help");
        Kit.Add<Sign>(path, s => { s.text = text; s.characterName = character; });
    }

    static void CinematicZone(string path, Vector3 position, string endInvoke, params Cinematic[] shots)
    {
        Kit.At(path, position);
        Kit.Add<BoxCollider>(path, b => { b.isTrigger = true; b.size = new Vector3(4, 3, 2); b.center = new Vector3(0, 1.5f, 0); });
        Kit.Add<CinematicTrigger>(path, c => { c.cinematics = shots; c.endInvoke = endInvoke; c.dontPlayAgain = true; });
    }

    static void Studio()
    {
        // The studio spot, a trigger the player walks into; its UI and camera are hidden by Start.
        Kit.At("Studio", new Vector3(40, 0, -35));
        Kit.Add<BoxCollider>("Studio", b => { b.isTrigger = true; b.size = new Vector3(2, 2, 2); });
        string main = "Studio UI/Main";
        StudioManager studio = Kit.Add<StudioManager>("Studio", s =>
        {
            s.moneyDisplay = Kit.Text(main + "/Money", "x0");
            s.itemNameDisplay = Kit.Text(main + "/Item Name");
            s.rarityColors = new[] { Color.white, new Color(0.3f, 0.6f, 1f), new Color(1f, 0f, 0.8f), new Color(1f, 0.8f, 0f) };
            s.head = new Mesh { name = "head" };
            s.body = new Mesh { name = "body" };
            s.shicka = new Mesh { name = "shicka" };
            s.lootboxSound = Kit.Clip("lootbox", 4.5f);
        });
        Kit.Add<RectTransform>("Studio UI");
        Kit.Add<Camera>("Studio UI Camera");

        // Tabs: content 0-3 under the viewport (child 0 the item template: 0 base mesh, 1 piece
        // mesh, 2 lock with its buy button), headers 0-3 under Tab Selection.
        Kit.Add<ScrollRect>(main + "/Panel");
        string[] tabs = { "Head", "Body", "Skin", "Shicka" };
        for (int i = 0; i < 4; i++)
        {
            string item = main + "/Panel/Viewport/" + tabs[i] + "/Default";
            Kit.Add<RectTransform>(main + "/Panel/Viewport/" + tabs[i]);
            ItemDisplay(item);
            Kit.Button(item);
            Kit.Button(item + "/Lock");
            int tab = i;
            Kit.Add<RectTransform>(main + "/Panel/Tab Selection/" + tabs[i]);
            Kit.Button(main + "/Panel/Tab Selection/" + tabs[i], () => studio.SwitchTab(tab));
            Kit.Text(main + "/Panel/Tab Selection/" + tabs[i] + "/Text", tabs[i]);
        }
        Kit.Button(main + "/Open Case", studio.OpenCase);
        Kit.Text(main + "/Open Case/Text", "BUY LOOTBOX (75)");
        Kit.Button(main + "/Exit", studio.Exit);
        Kit.Text(main + "/Buy Item/Window/Text");
        ItemDisplay(main + "/Buy Item/Window/Item");
        Kit.Button(main + "/Buy Item/Window/Buy");
        Kit.Text(main + "/Buy Item/Window/Buy/Text");
        Kit.Button(main + "/Buy Item/Window/Cancel", () => Kit.At(main + "/Buy Item").SetActive(false));

        // The loot box: child 0 the box with its animation, then the win panel.
        string box = "Studio UI/Case Opening/Lootbox";
        Kit.Animation(box, Kit.AnimClip("lootbox_open", 4.5f));
        Mesh(box + "/lootbox");
        ItemDisplay(box + "/lootbox/Cosmetic");
        Kit.Text("Studio UI/Case Opening/Odds", "<color=#FF00C8>5% Epic</color>");
        ItemDisplay("Studio UI/Case Opening/Win/Item");
        Kit.Text("Studio UI/Case Opening/Win/Text");
        Kit.Button("Studio UI/Case Opening/Win/OK", studio.CloseWinTab);
        Kit.Text("Studio UI/Case Opening/Win/OK/Text", "OK");
    }

    /// <summary>An item frame: an Image with 0 the base mesh and 1 the piece mesh.</summary>
    static void ItemDisplay(string path)
    {
        Kit.Add<RectTransform>(path);
        Kit.Add<Image>(path);
        Mesh(path + "/Base");
        Mesh(path + "/Piece");
    }
}
