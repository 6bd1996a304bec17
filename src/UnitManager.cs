using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One unit's state in a save: items as "name#count", worn items by name, and the memories that
/// are true.
/// </summary>
[System.Serializable]
public class UnitSave
{
    public string Name;
    public int HP;
    public int Gold;
    public List<string> PocketItems;
    public List<string> WearedItems;
    public List<string> KnownOptions;
}

[System.Serializable]
public class UnitSaves
{
    public List<UnitSave> Units = new List<UnitSave>();
}

/// <summary>
/// Holds the units, its children, and the item catalogue. Like DataSaver, the first instance
/// survives scene loads and any later copy destroys itself.
/// </summary>
public class UnitManager : MonoBehaviour
{
    public static UnitManager UMRef = null;
    public List<Unit> Units;
    public ItemCollection IW;

    private void Awake()
    {
        if (!UMRef)
        {
            UMRef = this;
            DontDestroyOnLoad(this);
            IW = ItemCollection.Instance;
            IW.LoadFromJson("items");
            GetComponentsInChildren(true, Units);
        }
        else { DestroyImmediate(gameObject); }
    }

    /// <summary>
    /// Null when no unit has that name.
    /// </summary>
    public Unit GetUnitByName(string N)
    {
        return Units.Find(u => u.Name.Equals(N));
    }

    public void SaveToJson(string name)
    {
        UnitSaves us = new UnitSaves();
        foreach (Unit U in Units)
        {
            UnitSave s = new UnitSave();
            s.Name = U.Name;
            s.HP = U.HP;
            s.Gold = U.GetGold();
            s.PocketItems = U.BackPack.ConvertAll(x => x.iName + "#" + x.Qnty);
            s.WearedItems = U.WearedSlots.ConvertAll(x => x.iName);
            s.KnownOptions = new List<string>();
            foreach (KeyValuePair<string, bool> E in U.OptionsMemory) { if (E.Value) { s.KnownOptions.Add(E.Key); } }
            us.Units.Add(s);
        }

        // Throws if the saves folder does not exist; StartClick creates it.
        File.WriteAllText(Application.persistentDataPath + "/saves/" + name + ".json", JsonUtility.ToJson(us, true));
    }

    /// <summary>
    /// Units missing from the save keep their state.
    /// </summary>
    public void LoadFromJson(string name)
    {
        UnitSaves us = JsonUtility.FromJson<UnitSaves>(File.ReadAllText(Application.persistentDataPath + "/saves/" + name + ".json"));
        foreach (UnitSave s in us.Units)
        {
            Unit U = GetUnitByName(s.Name);
            if (U != null)
            {
                U.Fill(s.HP, s.Gold, s.PocketItems, s.WearedItems, s.KnownOptions);
            }
        }
    }
}
