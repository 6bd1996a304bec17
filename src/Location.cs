/*
 * A clickable map point that stores its foe, dialog file, backdrop and encounter chance, and hands
 * itself to MapControl for travel when clicked.
 */
using UnityEngine;

public class Location : MonoBehaviour {

    public string Foe;
    public string Name;
    public string DialogFile;
    public string Params;

    public bool isOpened;
    public MapControl ParentMap;

    public Sprite Back;

    public int REprob;
    public int CR;

    public Location() { }
    
    // Use this for initialization
    void Awake ()
    {
        ParentMap = (MapControl) FindObjectOfType(typeof(MapControl));
    }

    void Start()
    {
        // A location already active in the scene counts as opened even if the flag was unset.
        if (isOpened)
        {
            gameObject.SetActive(true);
        }
        else
        {
            if (gameObject.activeSelf)
            {
                isOpened = true;
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
		
	}

    public void Activate(bool isA)
    {
        isOpened = isA;
        gameObject.SetActive(isA);
    }
   
    public void SelectMe()
    {
        ParentMap.SelectedFoe = Foe;
    }

    void OnMouseDown()
    {       
        // The foe is recorded before GoTo, which may overwrite it when it rolls an encounter.
        ParentMap.SelectedFoe = Foe;      
        ParentMap.GoTo(this);  
    }
}
