/*
 * Counts down a wait shown as hours, minutes and seconds, then gives each unit under 4 HP one
 * point back and reloads the last scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LooseWait : MonoBehaviour {

    private long TimeWait;
    public Text TimeLeft;

	// Use this for initialization
	void Start ()
    {       
        // Defaults of 1 minute and 10 hours give 601 minutes, or 36060 seconds.
        TimeWait = PlayerPrefs.GetInt("MinutesWait", 1) +  PlayerPrefs.GetInt("HoursWait", 10) * 60;
        TimeWait = TimeWait * 60;

        StartCoroutine(Waiter());        
    }

    IEnumerator Waiter()
    {
        while (TimeWait > 0)
        {
            yield return new WaitForSeconds(1f);
            TimeWait--;
            // With 3725 seconds left: H = 1, M = 62 - 60 = 2, S = 5, shown unpadded as 1:2:5.
            int H = (int)TimeWait / 3600;
            int M = (int)(TimeWait / 60 - H * 60);
            int S = (int)(TimeWait - M * 60 - H *3600);
            TimeLeft.text = "Time Left\n " + H + ":" + M + ":" + S;
        }
        string LastScene = PlayerPrefs.GetString("LastScene", "JTestMap1");
        
        UnitManager UM = (UnitManager)FindObjectOfType(typeof(UnitManager));
        foreach (Unit U in UM.Units)
        {
            if (U.HP < 4)
            {
                U.HP++;
            }
        }

        SceneManager.LoadScene(LastScene);
    }

    public void SpeedUp(int M)
    {
        TimeWait -= M * 60;
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
