/*
 * Runs the title screen: it makes sure the saves folder under the persistent data path exists,
 * shows the Continue button only when both save files are present, and starts either a new game or
 * a loaded one.
 */
using System.IO;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartClick : MonoBehaviour
{
    public Button cont;

    private bool isSavesExists;

    // Use this for initialization
    void Start ()
    {
        // Seeds Unity's random generator with a fixed value, so later random rolls, such as
        // MapControl's encounters, follow the same sequence from here in each run.
        Random.InitState(42);

        isSavesExists = false;

        Debug.Log("Checking saves dir " + Application.persistentDataPath + "/saves/");

        if (!Directory.Exists(Application.persistentDataPath + "/saves/"))
        {
            Debug.Log("no saves, creating dir");
            Directory.CreateDirectory(Application.persistentDataPath + "/saves/");
        }
        else
        {
            if ((File.Exists(Application.persistentDataPath + "/saves/save_data.json")) && (File.Exists(Application.persistentDataPath + "/saves/save_units.json")))
            {
                isSavesExists = true;
            }
        }

        cont.gameObject.SetActive(isSavesExists);
    }

    public void SelectStart(int N)
    {
        switch (N)
        {
            case 1:
                SceneManager.LoadScene("JTestMap1");
            break;

            case 2:
                // Saved data and units are loaded into the objects found in this scene before
                // switching; the next scene is the map name stored in DS.Map.
                DataSaver DS = FindObjectOfType<DataSaver>();
                if (DS != null)
                {
                    DS.LoadFromJson("save_data");
                }

                UnitManager UM = FindObjectOfType<UnitManager>();
                if (UM != null)
                {
                    UM.LoadFromJson("save_units");
                }

                SceneManager.LoadScene(DS.Map);
            break;
        }
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
