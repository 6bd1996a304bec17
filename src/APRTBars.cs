/*
 * Shows four fill bars for foe and player rage and AP. UptData pushes the values in and sets
 * visibility, and Update redraws the bars each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class APRTBars : MonoBehaviour
{
    public Image RageFoeBar;
    public Image RagePlayerBar;
    public Image APPlayerBar;
    public Image APFoeBar;

    private float FRT;
    private float PRT;
    private float FAP;
    private float PAP;

    // Start is called before the first frame update
    void Start()
    {
        FRT = PRT = FAP = PAP = 0;
    }

    public void UptData(float fr, float pr, float fa, float pa, bool isVis = true)
    {
        // Hiding the object stops Update, so the bars keep their old fill until shown again,
        // though the new values are still stored.
        gameObject.SetActive(isVis);
        FRT = fr;
        PRT = pr;
        FAP = fa;
        PAP = pa;
    }

    // Update is called once per frame
    void Update()
    {
        // A value of 6 fills a bar; e.g. 3 gives 1/6 × 3 = 0.5, half full.
        RageFoeBar.fillAmount = (1.0f / 6) * FRT;
        RagePlayerBar.fillAmount = (1.0f / 6) * PRT;
        APFoeBar.fillAmount = (1.0f / 6) * FAP;
        APPlayerBar.fillAmount = (1.0f / 6) * PAP;
    }
}
