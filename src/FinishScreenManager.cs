/*
 * Chooses the finish panel each time the end screen starts: speedrun results with run and best
 * times, an unlock notice on the third finish, or the default panel.
 */
using TMPro;
using UnityEngine;

public class FinishScreenManager : MonoBehaviour
{
    [SerializeField]
    GameObject defaultMode;
    [SerializeField]
    GameObject speedrunMode;
    [SerializeField]
    GameObject unlockedSpeedrunMode;
    [SerializeField]
    TMP_Text timesText;

    /// <summary>
    /// Static and never saved, so it counts finishes only for the current session.
    /// </summary>
    public static int winCounter;

    private void Start()
    {
        winCounter++;
        if (SpeedrunManager.IsSpeedrunMode)
        {
            speedrunMode.SetActive(true);
            timesText.SetText(SpeedrunManager.FormatTimeString(SpeedrunManager.Instance.fullTime) + "\n" + 
                SpeedrunManager.FormatTimeString(SpeedrunManager.Instance.recordTime));
        }

        else if (winCounter == 3)
        {
            unlockedSpeedrunMode.SetActive(true);
            // IsSpeedrunMode is now true, so later finishes take the first branch.
            SpeedrunManager.SetAsSpeedrunner();
        }
        else
        {
            defaultMode.SetActive(true);
        }
    }
}
