/*
 * Holds a built-in table of opponent names with their country codes and parses it once into the
 * shared items array; each entry also carries per-match fields for the player flag, kills and last
 * kill time.
 */
using UnityEngine;

[System.Serializable]
public class CarInfoItem
{
    private static string jsonContent = @"[{""Name"":""Jack"",""Country"":1},{""Name"":""Ivan"",""Country"":7},{""Name"":""Louis"",""Country"":33},{""Name"":""Pablo"",""Country"":34},{""Name"":""Marco"",""Country"":39},{""Name"":""Oliver"",""Country"":44},{""Name"":""Lukas"",""Country"":49},{""Name"":""Lucas"",""Country"":55},{""Name"":""Mia"",""Country"":61},{""Name"":""Haruto"",""Country"":81},{""Name"":""Minjun"",""Country"":82},{""Name"":""Wei"",""Country"":86},{""Name"":""Arjun"",""Country"":91},{""Name"":""Sofia"",""Country"":52},{""Name"":""Budi"",""Country"":62},{""Name"":""Emre"",""Country"":90}]";

    public static CarInfoItem[] items = null;

    [SerializeField]
    public string Name;

    [SerializeField]
    public int Country;

    [HideInInspector]
    public bool isPlayer;

    [HideInInspector]
    public int killed;

    [HideInInspector]
    public float lastUpdateKillTime;

    public static void LoadJson()
    {
        // Later calls keep the first parsed array, so any changes made to its entries stay in
        // place.
        if (items != null)
        {
            return;
        }

        // The JSON array is wrapped as an object under Items before it is handed to
        // CarLevelItem.FromJson.
        items = CarLevelItem.FromJson<CarInfoItem>(@"{""Items"":" + jsonContent + "}");
    }
}
