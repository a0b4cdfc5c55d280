/*
 * Handles menu hotkeys. Home leaves speedrun mode, R clears the saved record, and typing the
 * phrase enables speedrun mode. Each action then reloads the menu so Start checks the panel again.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    [SerializeField]
    GameObject speedrunMode;

    string inputs = "";

    private void Start()
    {
        if (SpeedrunManager.IsSpeedrunMode)
            speedrunMode.SetActive(true);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Home))
        {
            SpeedrunManager.UnregisterAsSpeedrunner();
            FindObjectOfType<LevelManager>().LoadLevel(0);
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            SpeedrunManager.ClearTimes();
            FindObjectOfType<LevelManager>().LoadLevel(0);
        }

        // inputString holds only this frame's typed characters; appending them and testing the
        // tail catches the phrase even when it is typed across frames or after other keys.
        inputs += Input.inputString;
        if (inputs.EndsWith("skillissue"))
        {
            SpeedrunManager.SetAsSpeedrunner();
            FindObjectOfType<LevelManager>().LoadLevel(0);
        }
    }
}
