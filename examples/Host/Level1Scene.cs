using UnityEngine;

public static partial class Scenes
{
    static void Level1()
    {
        AdsObject();
    }
}
