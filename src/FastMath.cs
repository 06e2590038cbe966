/*
 * Replaces sine and cosine with lookups into 628-entry tables sampled every 0.01 radians. Init
 * fills both tables once; until it runs, Sin and Cos return 0.
 */
using UnityEngine;

public class FastMath : MonoBehaviour {
    private static bool isInit;

    static float[] sineTable;
    static float[] cosineTable;

    public static void Init() {
        if (!isInit) {
            sineTable = new float[628];
            cosineTable = new float[628];

            for (int i = 0; i < 628; i++) {
                sineTable[i] = Mathf.Sin(i / 100f);
                cosineTable[i] = Mathf.Cos(i / 100f);
            }

            isInit = true;
        }
    }

    public static float Sin(float x) {
        if (!isInit)
            return 0;

        // The input is truncated to hundredths and wrapped; x = 7 gives 700 % 628 = 72, so
        // sin(0.72) is returned. A negative remainder, such as -50, is shifted to 578.
        int index = ((int)(x * 100)) % 628;
        if (index < 0)
            index += 628;

        return sineTable[index];
    }

    public static float Cos(float x) {
        if (!isInit)
            return 0;

        int index = ((int)(x * 100)) % 628;
        if (index < 0)
            index += 628;

        return cosineTable[index];
    }
}
