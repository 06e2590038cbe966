/*
 * Builds an endless parkour course in stages of fifteen pieces, each placed onward from where the
 * last stage ended. Reset clears earlier pieces, returns pos to this object's position and
 * difficulty to zero, then builds two stages, and each later GenerateNextPart call adds one more.
 * pos and difficulty persist between calls: pos is the running placement point, and difficulty
 * rises by one per piece, which widens the random offsets and raises coin counts. Coins and jump
 * pads are clones of the first child of their holder objects.
 */
using UnityEngine;

public class InfiniteParkour : MonoBehaviour
{
    public GameObject platform;
    public GameObject waterBlock;
    public GameObject verticalWall;
    public GameObject iceBlock;
    private enum ParkourType { Normal, Vertical, Water, Ice };
    private ParkourType currentType;
    private Vector3 pos;
    private int difficulty;
    /// <summary>
    /// Coins per piece, picked by stage number. A value below 1 means one coin every few pieces;
    /// otherwise that many coins are stacked on each piece.
    /// </summary>
    private static float[] coinAmounts = { 0.333f, 0.5f, 1, 2f, 3f };
    private Transform coinsHolder;
    private Transform jumpPadsHolder;

    // Use this for initialization
    void Start()
    {
        Debug.Log("组件InfiniteParkour--------Start()");
        coinsHolder = GameObject.Find("Coins").transform;
        jumpPadsHolder = GameObject.Find("Jump Pads").transform;
        GameObject.Find("Arcade Blocks").SetActive(false);
        Reset();
    }

    // 生成一个平台
    public void CreatePlatform(Vector3 pos)
    {
        Instantiate(platform, pos, Quaternion.identity, transform);
    }

    // 生成下一关
    public void GenerateNextPart()
    {
        Debug.Log("组件InfiniteParkour--------GenerateNextPart()");
        ParkourType lastType = currentType;
        // Rerolls until the style differs from the last stage's. On the first stage (difficulty 0)
        // the loop is skipped, so it stays Normal as Reset set it.
        while (lastType == currentType && difficulty != 0)
        {
            currentType = (ParkourType)Random.Range(0, (int)ParkourType.Ice + 1);
        }
        // 第一步是平台
        if (difficulty == 0)
        {
            CreatePlatform(pos);
        }
        // Stages begin at difficulty 0, 15, 30, 45, 60, which gives indices 0 to 4 and so 0.333,
        // 0.5, 1, 2, then 3 for every later stage.
        float coinChance = coinAmounts[Mathf.Clamp(difficulty / 15, 0, coinAmounts.Length - 1)];
        float maxX = -1000;
        float minX = 1000;
        float bottomY = 0;
        for (int i = 0; i < 15; i++)
        {
            difficulty += 1;

            // 普通的平台
            if (currentType == ParkourType.Normal)
            {
                // The random ints are divided by 10. At difficulty 1 the forward step is 5.1 to
                // 10.0 units, and the clamp caps the rise at ±5 units.
                pos += new Vector3(Random.Range(-50 - difficulty, 50 + difficulty), Mathf.Clamp(Random.Range(-difficulty, 20 + difficulty), -50, 50), Random.Range(50 + difficulty, 100 + difficulty)) / 10f;
                CreatePlatform(pos);
            }
            // 垂直的平台
            else if (currentType == ParkourType.Vertical)
            {
                // Vertical stages climb straight up with no z step, 3.5 to 5.4 units per piece,
                // and the x extremes are tracked for the wall.
                pos += new Vector3(Random.Range(-60 - difficulty, 60 + difficulty), Random.Range(35, 55), 0) / 10f;
                CreatePlatform(pos);
                if (pos.x > maxX)
                {
                    maxX = pos.x;
                }
                if (pos.x < minX)
                {
                    minX = pos.x;
                }
                if (i == 14)
                {
                    // On the last step one wall is placed behind the column, spanning the x range
                    // seen and the height from the first step (bottomY) to the top, with 4 and 2
                    // units of margin.
                    Instantiate(verticalWall, new Vector3((maxX + minX) / 2, (bottomY + pos.y) / 2, pos.z + 3), Quaternion.identity, transform).transform.localScale = new Vector3(4 + (maxX - minX), 2 + (pos.y - bottomY), 3);
                    // Reset
                    minX = 1000;
                    maxX = -1000;
                }
                else if (i == 0)
                {
                    // bottomY holds the height of the first platform, used as the wall's
                    // lower edge.
                    bottomY = pos.y;
                }
            }
            // 奖励泳池
            else if (currentType == ParkourType.Water)
            {
                // Water stages drift sideways less and change height by at most ±3 units; the
                // final piece is a solid platform instead of water.
                pos += new Vector3(Random.Range(-10 - difficulty, 10 + difficulty), Mathf.Clamp(Random.Range(-difficulty, difficulty), -30, 30), Random.Range(50 + difficulty, 100 + difficulty)) / 10f;
                if (i == 14)
                {
                    CreatePlatform(pos);
                }
                else
                {
                    Instantiate(waterBlock, pos, Quaternion.identity, transform);
                }
            }
            // 滑滑板
            else if (currentType == ParkourType.Ice)
            {
                pos += new Vector3(Random.Range(-40 - difficulty, 40 + difficulty), Mathf.Clamp(Random.Range(-difficulty, difficulty), -30, 30), Random.Range(50 + difficulty, 100 + difficulty)) / 10f;
                Quaternion slopiness = Quaternion.Euler(Mathf.Clamp(Random.Range(-difficulty, difficulty), -200, 200) / 10f, 0, Mathf.Clamp(Random.Range(-difficulty, difficulty), -200, 200) / 10f);
                Instantiate(iceBlock, pos, slopiness, transform);
            }

            // 生成硬币s
            // 如果小于一个硬币生成几率数量为1
            if (coinChance < 1)
            {
                // 0.333 rounds to a step of 3 (i = 0, 3, 6, 9, 12, so five coins), and 0.5 rounds
                // to a step of 2 (eight coins).
                if (i % Mathf.RoundToInt(1 / coinChance) == 0)
                {
                    Instantiate(coinsHolder.GetChild(0).gameObject, pos + new Vector3(0, 2, 0), Quaternion.identity, coinsHolder);
                }
            }
            // 如果大于一个硬币生成几率数量为重复
            else
            {
                // 1, 2 or 3 coins per piece, stacked 1.5 units apart above the 2-unit offset.
                for (int j = 0; j < coinChance; j++)
                {
                    Instantiate(coinsHolder.GetChild(0).gameObject, pos + new Vector3(0, 2 + j * 1.5f, 0), Quaternion.identity, coinsHolder);
                }
            }
        }
        // A jump pad ends each stage at its last piece. pos then moves 12 up and 2 forward, so the
        // next stage starts from there.
        Instantiate(jumpPadsHolder.GetChild(0).gameObject, pos + new Vector3(0, 0.75f, 0), Quaternion.identity, jumpPadsHolder);
        pos += new Vector3(0, 12, 2);
        coinsHolder.GetComponent<CoinsAnimation>().UpdateCoins();
    }

    public void Reset()
    {
        Debug.Log("组件InfiniteParkour--------Reset()");
        // 删除生成所有的平台
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        // Destroy is deferred to frame end, so child counts stay fixed while looping. Index 0 of
        // each holder survives as the template that GenerateNextPart clones.
        for (int i = 1; i < jumpPadsHolder.childCount; i++)
        {
            Destroy(jumpPadsHolder.GetChild(i).gameObject);
        }
        for (int i = 1; i < coinsHolder.childCount; i++)
        {
            Destroy(coinsHolder.GetChild(i).gameObject);
        }
        coinsHolder.GetComponent<CoinsAnimation>().UpdateCoins();
        pos = transform.position;
        difficulty = 0;
        // 生成两次
        currentType = ParkourType.Normal;
        GenerateNextPart();
        GenerateNextPart();
    }
}
