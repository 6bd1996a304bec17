/*
 * Places a marker at X along its row, then either stretches the bar by Time and shows the marker
 * icon at index type, or hides the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeMarker : MonoBehaviour {

    public Transform Bar;
    public Image[] Markers;

	// Use this for initialization
	void Start () {}

    public void SetBar(float X, float Time, int type, bool isWithBar = true)
    {
        transform.localPosition = new Vector3(X, 0, 0);
        if (isWithBar)
        {
            Bar.localScale = new Vector3(Time, 1, 1);
            Markers[type].gameObject.SetActive(true);
        }
        else
        {
            Bar.gameObject.SetActive(false);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
