// "level_1", a stand-in for the real level: one of each thing a level's own flow uses. The player
// starts at the origin facing +z on flat ground (the camera behind it, so "Vertical" walks along
// z): coins 4 and 7 m ahead, a heart 14 m ahead, the key 6 m behind.
using UnityEngine;

public static partial class Scenes
{
    static void Level1()
    {
        GameplayRig(new Vector3(0, 0.93f, 0));

        Kit.At("Level/Ground", new Vector3(0, -0.5f, 0));
        Kit.Add<BoxCollider>("Level/Ground", b => b.size = new Vector3(200, 1, 200));
        Mesh("Level/Ground");

        // Coins: the holder the coin detector and the coin spin read.
        Kit.Add<CoinsAnimation>("Coins");
        Vector3[] coins = { new Vector3(0, 1, 4), new Vector3(0, 1, 7), new Vector3(4, 1, 12), new Vector3(-4, 1, 12), new Vector3(10, 1, -10) };
        for (int i = 0; i < coins.Length; i++)
            Pickup("Coins/Coin " + (i + 1), coins[i], "Coin");

        Pickup("Key", new Vector3(0, 1, -6), "Key");

        // Cages: exactly 8 (KeyHelper reads 8). Cage 0 opens with key 0; the others stand behind
        // the coin door, the last one a coin cage (140 coins).
        for (int i = 0; i < 8; i++)
        {
            string cage = "Cages/Cage " + (i + 1);
            Kit.At(cage, i == 0 ? new Vector3(-8, 0, 12) : new Vector3(-10 + i * 3, 0, 50));
            Kit.At(cage).tag = "Cage";
            byte id = (byte)i;
            Kit.Add<BearCage>(cage, c =>
            {
                c.bearID = id;
                c.key = i != 7;
                c.transparentCage = new Material(Shader.Find("Transparent")) { name = "Transparent Cage" };
                c.victoryMusic = Kit.Clip("victory", 4);
            });
            Kit.Add<BoxCollider>(cage, b => { b.isTrigger = true; b.size = new Vector3(2, 2, 2); b.center = new Vector3(0, 1, 0); });
            Kit.Animation(cage + "/Cage", Kit.AnimClip("cage_open", 1)).enabled = false;
            Mesh(cage + "/Cage/Bars");
            Mesh(cage + "/Cage/Top");
            Kit.Add<Animator>(cage + "/Bear");
            Mesh(cage + "/Bear");
            Kit.Add<TextMesh>(cage + "/Help");
            Kit.Off(cage + "/Help");
        }

        Kit.At("Heart", new Vector3(0, 1, 14)).tag = "Heart";
        Kit.Add<SphereCollider>("Heart", c => c.isTrigger = true);
        Mesh("Heart");
        Kit.Add<Heart>("Heart", h => { h.collectSound = Kit.Clip("heart", 0.5f); h.collectFX = Prefab("Collect FX"); });

        // The coin door: 0 the door, 1 its frame, 2 the count display; a trigger in front.
        Kit.At("Coin Door", new Vector3(0, 0, 40));
        Kit.Add<BoxCollider>("Coin Door", b => { b.isTrigger = true; b.size = new Vector3(6, 4, 4); b.center = new Vector3(0, 2, 0); });
        Kit.Add<CoinDoor>("Coin Door");
        Kit.Add<BoxCollider>("Coin Door/Door", b => { b.size = new Vector3(6, 4, 0.5f); b.center = new Vector3(0, 2, 0); });
        Mesh("Coin Door/Door");
        Mesh("Coin Door/Frame");
        Kit.Add<TextMesh>("Coin Door/Display", t => t.text = "0/60");

        // A bear gate on a side path: 0 the saved count, 1 "/required".
        Kit.At("Level Blocker", new Vector3(-20, 0, 0));
        Kit.Add<BoxCollider>("Level Blocker", b => { b.size = new Vector3(1, 4, 6); b.center = new Vector3(0, 2, 0); });
        Kit.Add<LevelBlocker>("Level Blocker", l => l.requiredAmount = 4);
        Kit.Add<TextMesh>("Level Blocker/Count");
        Kit.Add<TextMesh>("Level Blocker/Required");

        Kit.Add<LineRenderer>("Key Helper");
        Kit.Add<KeyHelper>("Key Helper");
        Kit.Add<LineRenderer>("Coin Helper");
        Kit.Add<CoinHelper>("Coin Helper");
    }

    /// <summary>A coin or key: a trigger sphere with Collectible (key id 0).</summary>
    static void Pickup(string path, Vector3 position, string tag)
    {
        Kit.At(path, position).tag = tag;
        Kit.Add<SphereCollider>(path, c => c.isTrigger = true);
        Mesh(path);
        Kit.Add<Collectible>(path, c => { c.collectFX = Prefab("Collect FX"); c.collectSound = Kit.Clip(tag.ToLowerInvariant(), 0.5f); });
    }
}
