/*
 * Keeps game progress in one object that persists across scenes: location flags, a quest list, the
 * current map and the last location. Awake makes the first instance the shared DSREf, keeps it
 * across scene loads and loads quests from a resource, while later instances destroy themselves.
 * Saving writes only the true location flags into a name list inside a JSON file under the
 * persistent data path. Loading reads that list back into the dictionary, because JsonUtility does
 * not serialize dictionaries.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class QuestMemo
{
    public string name;
    public string Memo;
    public int status;

    public QuestMemo(string n, string Mem)
    { name = n; Memo = Mem; status = 0; }
  
    public QuestMemo() { name = string.Empty; Memo = string.Empty; status = 0;  }
}

[System.Serializable]
public class DataSaver : MonoBehaviour
{
    public static DataSaver DSREf = null;
    public Dictionary<string, bool> LocationSaver;
    public List<QuestMemo> Quests;
    [SerializeField] private List<string> Locs;
    public string Map;
    public string LastLoc;

    public DataSaver()
    {
        Debug.LogWarning("created ds");
     }


    public void LoadFromJson(string name)
    {
        StreamReader sr = new StreamReader(Application.persistentDataPath + "/saves/" + name + ".json");
        string txt = sr.ReadToEnd();
        sr.Close();

        // Overwrites this object's serialized fields in place, including Quests, Map and LastLoc.
        JsonUtility.FromJsonOverwrite(txt, this);

        // Each listed location is set to true; entries absent from the file keep their current
        // values, since the dictionary is not cleared.
        foreach (string s in Locs)
        {
            if (LocationSaver != null)
            {
                if (LocationSaver.ContainsKey(s)) { LocationSaver[s] = true; }
                else { LocationSaver.Add(s, true); }
            }
        }
    }

    public void SaveToJson(string name)
    {
        Locs = new List<string>();
        // Stores the active scene name as the saved map.
        Map = SceneManager.GetActiveScene().name;
        foreach (KeyValuePair<string, bool> E in LocationSaver) { if (E.Value) { Locs.Add(E.Key); } }

        string j = JsonUtility.ToJson(this, true);
        File.WriteAllText(Application.persistentDataPath + "/saves/" + name + ".json", j);
        Locs.Clear();
    }


    public void LoadQuestsFromjson()
    {
        TextAsset js = (TextAsset)Resources.Load("quests", typeof(TextAsset));
        if (!js) { Debug.Log("Could not load text asset "); return; }
        Quests = new List<QuestMemo>();
        JsonUtility.FromJsonOverwrite(js.ToString(), this);
    }

    public void SaveQuestsTojson()
    {
        string j = JsonUtility.ToJson(this, true);
        File.WriteAllText("Assets//Resources//quests.json", j);
    }

    public void ModQuest(string name, int status) 
    {
        // Sets the status on every quest with a matching name; an unknown name changes nothing.
        foreach (QuestMemo m in Quests) { if (m.name.Equals(name)) { m.status = status; } } }

    public void AddQuest(QuestMemo qm)
    {
        if (Quests == null) { Quests = new List<QuestMemo>(); }
        Quests.Add(qm);
    }
    

    private void Awake()
    {
        Debug.LogWarning("awake ds");
        if (!DSREf) { DSREf = this; 
            DontDestroyOnLoad(this);
            LocationSaver = new Dictionary<string, bool>();
            Quests = new List<QuestMemo>();
            // LoadQuestsFromjson replaces Quests with a new list before reading, so the empty list
            // above remains only if the resource is missing.
            LoadQuestsFromjson();
           }
        else { DestroyImmediate(gameObject); }
    }

    /// <summary>
    /// Adds or updates one location flag, creating the dictionary first if it is null.
    /// </summary>
    public void SaveLoc(string N, bool B)
    {
        if (LocationSaver != null)
        {
            if (LocationSaver.ContainsKey(N)) { LocationSaver[N] = B; }
            else { LocationSaver.Add(N, B); }

        }
        else { LocationSaver = new Dictionary<string, bool>(); LocationSaver.Add(N, B); }
        Debug.Log(N + " set " + B);
    }

    // Start is called before the first frame update
    void Start()
    {
        LastLoc = "none";
    }

    // Update is called once per frame
    void Update()
    {
        // Any extra copy that still exists after DSREf is set removes its own game object during
        // its first update.
        if (DSREf != null)
        {
            if (DSREf != this)
            {
                DestroyImmediate(this.gameObject);
            }
        }
    }
}
