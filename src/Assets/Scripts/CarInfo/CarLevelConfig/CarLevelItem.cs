/*
 * Holds a fixed table of 35 rank levels as embedded JSON and turns it into a shared static array
 * of CarLevelItem records. LoadJson must run before GetCarLevel, which otherwise returns null;
 * once the table is loaded, lookups scan the array by id. Each record can also derive a score from
 * its id through LevelScore. The generic FromJson helper and the private Wrapper exist because
 * JsonUtility cannot read a bare top-level array, so the table is parsed as an object with an
 * Items field.
 */
using UnityEngine;

[System.Serializable]
public class CarLevelItem
{
    /// <summary>
    /// Ids run 1 to 35 in groups of five per icon value 1 to 7. Aiprobability rises by 0.02 per id,
    /// from 0.1 at id 1 to 0.78 at id 35. Upgrade is 1 only at ids 6, 11, 16, 21, 26 and 31, the
    /// first id of each icon group after the first. Keys must match the field names below, since
    /// JsonUtility maps by name.
    /// </summary>
    private static string jsonContent = @"[{""id"":1,""grade"":""Copper 5"",""icon"":1,""aiprobability"":0.1,""upgrade"":0,""font"":""233,117,37"",""outline"":""138,80,48""},{""id"":2,""grade"":""Copper 4"",""icon"":1,""aiprobability"":0.12,""upgrade"":0,""font"":""233,117,37"",""outline"":""138,80,48""},{""id"":3,""grade"":""Copper 3"",""icon"":1,""aiprobability"":0.14,""upgrade"":0,""font"":""233,117,37"",""outline"":""138,80,48""},{""id"":4,""grade"":""Copper 2"",""icon"":1,""aiprobability"":0.16,""upgrade"":0,""font"":""233,117,37"",""outline"":""138,80,48""},{""id"":5,""grade"":""Copper 1"",""icon"":1,""aiprobability"":0.18,""upgrade"":0,""font"":""233,117,37"",""outline"":""138,80,48""},{""id"":6,""grade"":""Silver 5"",""icon"":2,""aiprobability"":0.2,""upgrade"":1,""font"":""127,172,204"",""outline"":""48,90,138""},{""id"":7,""grade"":""Silver 4"",""icon"":2,""aiprobability"":0.22,""upgrade"":0,""font"":""127,172,204"",""outline"":""48,90,138""},{""id"":8,""grade"":""Silver 3"",""icon"":2,""aiprobability"":0.24,""upgrade"":0,""font"":""127,172,204"",""outline"":""48,90,138""},{""id"":9,""grade"":""Silver 2"",""icon"":2,""aiprobability"":0.26,""upgrade"":0,""font"":""127,172,204"",""outline"":""48,90,138""},{""id"":10,""grade"":""Silver 1"",""icon"":2,""aiprobability"":0.28,""upgrade"":0,""font"":""127,172,204"",""outline"":""48,90,138""},{""id"":11,""grade"":""Gold 5"",""icon"":3,""aiprobability"":0.30,""upgrade"":1,""font"":""248,183,3"",""outline"":""160,74,11""},{""id"":12,""grade"":""Gold 4"",""icon"":3,""aiprobability"":0.32,""upgrade"":0,""font"":""248,183,3"",""outline"":""160,74,11""},{""id"":13,""grade"":""Gold 3"",""icon"":3,""aiprobability"":0.34,""upgrade"":0,""font"":""248,183,3"",""outline"":""160,74,11""},{""id"":14,""grade"":""Gold 2"",""icon"":3,""aiprobability"":0.36,""upgrade"":0,""font"":""248,183,3"",""outline"":""160,74,11""},{""id"":15,""grade"":""Gold 1"",""icon"":3,""aiprobability"":0.38,""upgrade"":0,""font"":""248,183,3"",""outline"":""160,74,11""},{""id"":16,""grade"":""Platinum5"",""icon"":4,""aiprobability"":0.40,""upgrade"":1,""font"":""237,245,255"",""outline"":""79,92,160""},{""id"":17,""grade"":""Platinum4"",""icon"":4,""aiprobability"":0.42,""upgrade"":0,""font"":""237,245,255"",""outline"":""79,92,160""},{""id"":18,""grade"":""Platinum3"",""icon"":4,""aiprobability"":0.44,""upgrade"":0,""font"":""237,245,255"",""outline"":""79,92,160""},{""id"":19,""grade"":""Platinum2"",""icon"":4,""aiprobability"":0.46,""upgrade"":0,""font"":""237,245,255"",""outline"":""79,92,160""},{""id"":20,""grade"":""Platinum1"",""icon"":4,""aiprobability"":0.48,""upgrade"":0,""font"":""237,245,255"",""outline"":""79,92,160""},{""id"":21,""grade"":""Diamond 5"",""icon"":5,""aiprobability"":0.50,""upgrade"":1,""font"":""1,196,252"",""outline"":""79,92,160""},{""id"":22,""grade"":""Diamond 4"",""icon"":5,""aiprobability"":0.52,""upgrade"":0,""font"":""1,196,252"",""outline"":""79,92,160""},{""id"":23,""grade"":""Diamond 3"",""icon"":5,""aiprobability"":0.54,""upgrade"":0,""font"":""1,196,252"",""outline"":""79,92,160""},{""id"":24,""grade"":""Diamond 2"",""icon"":5,""aiprobability"":0.56,""upgrade"":0,""font"":""1,196,252"",""outline"":""79,92,160""},{""id"":25,""grade"":""Diamond 1"",""icon"":5,""aiprobability"":0.58,""upgrade"":0,""font"":""1,196,252"",""outline"":""79,92,160""},{""id"":26,""grade"":""Master 5"",""icon"":6,""aiprobability"":0.60,""upgrade"":1,""font"":""253,244,81"",""outline"":""229,102,18""},{""id"":27,""grade"":""Master 4"",""icon"":6,""aiprobability"":0.62,""upgrade"":0,""font"":""253,244,81"",""outline"":""229,102,18""},{""id"":28,""grade"":""Master 3"",""icon"":6,""aiprobability"":0.64,""upgrade"":0,""font"":""253,244,81"",""outline"":""229,102,18""},{""id"":29,""grade"":""Master 2"",""icon"":6,""aiprobability"":0.66,""upgrade"":0,""font"":""253,244,81"",""outline"":""229,102,18""},{""id"":30,""grade"":""Master 1"",""icon"":6,""aiprobability"":0.68,""upgrade"":0,""font"":""253,244,81"",""outline"":""229,102,18""},{""id"":31,""grade"":""Challenger5"",""icon"":7,""aiprobability"":0.70,""upgrade"":1,""font"":""220,81,255"",""outline"":""133,35,170""},{""id"":32,""grade"":""Challenger4"",""icon"":7,""aiprobability"":0.72,""upgrade"":0,""font"":""220,81,255"",""outline"":""133,35,170""},{""id"":33,""grade"":""Challenger3"",""icon"":7,""aiprobability"":0.74,""upgrade"":0,""font"":""220,81,255"",""outline"":""133,35,170""},{""id"":34,""grade"":""Challenger2"",""icon"":7,""aiprobability"":0.76,""upgrade"":0,""font"":""220,81,255"",""outline"":""133,35,170""},{""id"":35,""grade"":""Challenger1"",""icon"":7,""aiprobability"":0.78,""upgrade"":0,""font"":""220,81,255"",""outline"":""133,35,170""}]";

    /// <summary>
    /// Stays null until LoadJson runs, and every lookup shares it.
    /// </summary>
    public static CarLevelItem[] items = null;

    [SerializeField]
    public string grade;

    [SerializeField]
    public int id;

    [SerializeField]
    public int icon;

    [SerializeField]
    public float aiprobability;

    [SerializeField]
    public int upgrade;

    /// <summary>
    /// Font and outline are kept as raw comma-separated text; nothing in this class parses them.
    /// </summary>
    [SerializeField]
    public string font;

    [SerializeField]
    public string outline;

    public static void LoadJson()
    {
        // Later calls return at once and keep the array parsed the first time.
        if (items != null)
        {
            return;
        }

        // Wraps the array text as {"Items":[...]} so it parses into Wrapper<CarLevelItem>; the key
        // must match Wrapper's field name.
        items = FromJson<CarLevelItem>(@"{""Items"":" + jsonContent + "}");
    }

    public static T[] FromJson<T>(string json)
    {
        Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }

    public static CarLevelItem GetCarLevel(int id)
    {
        // Before LoadJson, or when no id matches, callers get null and must check it before
        // calling LevelScore.
        if (items == null)
        {
            return null;
        }

        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            if (item.id == id)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// The score is linear in id: 30 at id 1 plus 15 per step, so id 6 gives 30 + 5 * 15 = 105 and
    /// id 35 gives 540.
    /// </summary>
    public int LevelScore()
    {
        return 30 + (id - 1) * 15;
    }

    /// <summary>
    /// The field name Items must match the key added in LoadJson; with a mismatch, JsonUtility
    /// leaves Items unset.
    /// </summary>
    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }
}
