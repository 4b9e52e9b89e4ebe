/*
 * Parses an embedded JSON table of 23 car unlock rules into a shared static array and looks rules
 * up by id. LoadJson fills items once, using the same Items-wrapper approach as CarLevelItem,
 * because JsonUtility cannot read a top-level array. GetCarUnlockItem relies on
 * GetCarUnlockItemIndex, which reports a missing id or an unloaded table with int.MaxValue rather
 * than -1.
 */
using UnityEngine;

[System.Serializable]
public class CarUnlockItem
{
    /// <summary>
    /// In this table, rows with unlocktype 2 name a rank whose CarLevelItem id equals condition,
    /// e.g. condition 14 with Gold 2 and 35 with Challenger 1. Unlocktype 1 rows state a coin
    /// price, 3 rows a video, and 0 rows carry an empty statement. The sort values 1 to 23 each
    /// appear once.
    /// </summary>
    private static string jsonContent = @"[{""id"":1,""unlocktype"":0,""condition"":null,""statement"":"""",""sort"":1,""gold"":0},{""id"":2,""unlocktype"":3,""condition"":null,""statement"":""Watch a Video to Unlock"",""sort"":5,""gold"":0},{""id"":3,""unlocktype"":2,""condition"":14,""statement"":""Reach Ranking Gold 2 to Unlock"",""sort"":8,""gold"":0},{""id"":4,""unlocktype"":1,""condition"":5000,""statement"":""5000 Coins to Unlock"",""sort"":12,""gold"":0},{""id"":5,""unlocktype"":1,""condition"":1000,""statement"":""1000 Coins to Unlock"",""sort"":6,""gold"":0},{""id"":6,""unlocktype"":3,""condition"":null,""statement"":""Watch a Video to Unlock"",""sort"":9,""gold"":0},{""id"":7,""unlocktype"":3,""condition"":null,""statement"":""Watch a Video to Unlock"",""sort"":11,""gold"":0},{""id"":8,""unlocktype"":1,""condition"":2000,""statement"":""2000 Coins to Unlock"",""sort"":10,""gold"":0},{""id"":9,""unlocktype"":2,""condition"":6,""statement"":""Reach Ranking Silver 5 to Unlock"",""sort"":7,""gold"":0},{""id"":10,""unlocktype"":2,""condition"":10,""statement"":""Reach Ranking Silver 1 to Unlock"",""sort"":13,""gold"":0},{""id"":11,""unlocktype"":0,""condition"":null,""statement"":"""",""sort"":2,""gold"":0},{""id"":12,""unlocktype"":0,""condition"":null,""statement"":"""",""sort"":3,""gold"":0},{""id"":13,""unlocktype"":0,""condition"":null,""statement"":"""",""sort"":4,""gold"":0},{""id"":14,""unlocktype"":1,""condition"":12000,""statement"":""12000 Coins to Unlock"",""sort"":15,""gold"":1},{""id"":15,""unlocktype"":1,""condition"":25000,""statement"":""25000 Coins to Unlock"",""sort"":18,""gold"":1},{""id"":16,""unlocktype"":1,""condition"":17500,""statement"":""17500 Coins to Unlock"",""sort"":16,""gold"":1},{""id"":17,""unlocktype"":2,""condition"":35,""statement"":""Reach Ranking Challenger 1 to Unlock"",""sort"":23,""gold"":1},{""id"":18,""unlocktype"":1,""condition"":45000,""statement"":""45000 Coins to Unlock"",""sort"":21,""gold"":1},{""id"":19,""unlocktype"":3,""condition"":null,""statement"":""Watch a Video to Unlock"",""sort"":19,""gold"":1},{""id"":20,""unlocktype"":2,""condition"":20,""statement"":""Reach Ranking Platinum 1 to Unlock"",""sort"":17,""gold"":1},{""id"":21,""unlocktype"":1,""condition"":10000,""statement"":""100000 Coins to Unlock"",""sort"":14,""gold"":1},{""id"":22,""unlocktype"":2,""condition"":30,""statement"":""Reach Ranking Master 1 to Unlock"",""sort"":22,""gold"":1},{""id"":23,""unlocktype"":2,""condition"":25,""statement"":""Reach Ranking Diamond 1 to Unlock"",""sort"":20,""gold"":1}]";

    /// <summary>
    /// Null until LoadJson runs; both lookups treat that as not found.
    /// </summary>
    public static CarUnlockItem[] items = null;

    [SerializeField]
    public int id;

    [SerializeField]
    public int unlocktype;

    [SerializeField]
    public int condition;

    [SerializeField]
    public string statement;

    [SerializeField]
    public int sort;

    [SerializeField]
    public int gold;

    public static void LoadJson()
    {
        if (items != null)
        {
            return;
        }

        // The field names above must match the JSON keys for JsonUtility to fill them.
        items = FromJson<CarUnlockItem>(@"{""Items"":" + jsonContent + "}");
    }

    public static T[] FromJson<T>(string json)
    {
        Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }

    public static CarUnlockItem GetCarUnlockItem(int id)
    {
        int index = GetCarUnlockItemIndex(id);
        // int.MaxValue is the not-found sentinel; checking for it first keeps the array index in
        // range.
        if (index == int.MaxValue)
        {
            return null;
        }
        return items[index];
    }

    /// <summary>
    /// Returns the array position, not the id; in the current table ids 1 to 23 are stored in
    /// order, so id 11 sits at index 10.
    /// </summary>
    public static int GetCarUnlockItemIndex(int id)
    {
        if (items == null)
        {
            return int.MaxValue;
        }

        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            if (item.id == id)
            {
                return i;
            }
        }

        return int.MaxValue;
    }

    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }
}
