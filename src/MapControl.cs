/*
 * Moves the traveler icon across the map toward a clicked location and reports arrival through
 * Destination, which JGlobal polls. GoTo works out a per-second velocity and the travel time, and
 * may roll a random encounter. Update advances the icon each frame; when the time runs out or the
 * encounter point is reached, it sets Destination to the target or to the location named "REC".
 * Location open states move to and from a DataSaver by location name.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapControl : MonoBehaviour
{
    public string MapName;
    public string LastLoc;

    public bool isReady;
    public Location Selected, Destination;
    private Location REC;
    public string SelectedFoe;

    public List<Location> Locs;
    public GameObject TravelerIco;

    private Vector3 StartCoord, DestCoord, Delta;
    private float time, deltaT, recT;
    private bool isTraveling, isREC;
    private float DT;

    public MapControl() { }

    void Awake ()
    {
       
    }

    // Use this for initialization
    void Start ()
    {
        isTraveling = false;

        Selected = null;
        Destination = null;
        isReady = true;
        
        deltaT = 0.01f;

        Delta = new Vector3();

        time = 0;
        DT = 0;

        // Collects every Location under the map, inactive ones included, and finds the one named
        // "REC" that serves as the encounter destination.
        transform.GetComponentsInChildren(true, Locs);

        LastLoc = "none";

        foreach (Location L in Locs)
        {
            L.ParentMap = this;

            if (L.Name.Equals("REC"))
            {
                REC = L;
            }
        }
    }

    public void UpdateLocsToDS(DataSaver DS)
    {
        foreach (Location L in Locs)
        {
            // Nothing is written while DS.LocationSaver is null.
            if (DS.LocationSaver != null)
            {
                DS.SaveLoc(L.Name, L.isOpened);
            }
        }
    }

    /// <summary>
    /// Resets travel state as Start does, then applies the saved open state to each location whose
    /// name is in DS.LocationSaver; the others keep their scene state.
    /// </summary>
    public void UpdateLocsFromDS(DataSaver DS)
    {
        isTraveling = false;

        Selected = null;
        Destination = null;
        isReady = true;

        deltaT = 0.01f;

        Delta = new Vector3();

        time = 0;
        DT = 0;

        transform.GetComponentsInChildren(true, Locs);

        foreach (Location L in Locs)
        {
            L.ParentMap = this;

            if (L.Name.Equals("REC"))
            {
                REC = L;
            }
        }

        foreach (Location L in Locs)
        {
            if (DS.LocationSaver != null)
            {
                if (DS.LocationSaver.ContainsKey(L.Name))
                {
                    L.Activate(DS.LocationSaver[L.Name]);
                    Debug.Log(L.Name + " activated");
                }
            }
        }
    }

    public void GoToInstant(string L, bool isOpenDialog = true)
    {
        foreach (Location LL in Locs)
        {
            LL.ParentMap = this;

            if (LL.Name.Equals(L))
            {
                GoToInstant(LL, isOpenDialog);
                break;
            }
        }
    }

    /// <summary>
    /// With isOpenDialog true, arrival sets Destination and the foe; with false, the icon is only
    /// placed at the location.
    /// </summary>
    public void GoToInstant(Location L, bool isOpenDialog = true)
    {
        LastLoc = L.Name;
        Debug.Log("Arrived");
        Destination = null;
        Selected = null;
        
        if (isOpenDialog)
        {
            Destination = L;
            isTraveling = false;
            SelectedFoe = L.Foe;
        }
        else
        {
            TravelerIco.transform.localPosition = L.transform.localPosition;
        }
    }

    public void GoTo(Location L, bool isOpenDialog = true)
    {
        if (L != null)
        {
            isTraveling = true;
            StartCoord = TravelerIco.transform.localPosition;
            DestCoord = L.transform.localPosition;
            Delta = DestCoord - StartCoord;
            Delta.z = 0;
            // Travel runs at 100 units per second: a distance of 250 gives 2.5 seconds, and Delta
            // becomes the per-second velocity.
            time = Delta.magnitude / 100f;
            Delta = Delta / time;

            Selected = L;
           
            // Any pending encounter from an earlier trip is cancelled before rolling again.
            if (isREC)
            {
                isREC = false;
            }

            // REprob is the chance in percent that an encounter with the location's foe stops
            // the travel, when the time left falls to recT.
            if (L.REprob > 0 && Random.Range(0, 100) < L.REprob)
            {
                isREC = true;
                recT = Random.Range(0f, time);
                SelectedFoe = L.Foe;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Locs == null)
        {
            transform.GetChild(0).GetComponentsInChildren(true, Locs);
        }

        DT = Time.deltaTime;

        if (isTraveling)
        {
            // When the time runs out, the trip ends through GoToInstant, which sets Destination
            // and stops travel.
            if (time <= 0)
            {
                GoToInstant(Selected);
            }

            if (time > 0)
            {
                isTraveling = true;
                
                if (isREC)
                {
                    // Destination becomes the REC location instead of the target, and zeroing time
                    // with isTraveling false ends the trip without GoToInstant.
                    if (time <= recT)
                    {
                        Destination = REC;
                        isTraveling = false;
                        time = 0;
                    }
                }

                time -= DT;
                // Position moves by velocity times frame time, so speed does not depend on frame
                // rate.
                TravelerIco.transform.localPosition += Delta * DT; 
            }
        }
    }
}
