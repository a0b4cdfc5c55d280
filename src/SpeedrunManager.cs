/*
 * Keeps the speedrun timer and best time in one persistent instance. Awake reads the mode flag and
 * the record from PlayerPrefs. LevelManager calls StartTimer on entering the first level and
 * EndTimer before the ending screen, and Update draws the running time. A recordTime of 0 means no
 * record exists yet.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpeedrunManager : MonoBehaviour
{
    public static SpeedrunManager Instance;
    public static bool IsSpeedrunMode { get; private set; }

    [SerializeField]
    TMP_Text text;

    [HideInInspector]
    public float startTime { get; private set; }
    [HideInInspector]
    public float fullTime { get; private set; }
    [HideInInspector]
    public float recordTime { get; private set; }

    bool isStarted = false;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);

        if (PlayerPrefs.HasKey("is_speedrunner"))
            IsSpeedrunMode = PlayerPrefs.GetInt("is_speedrunner") == 1;

        if (PlayerPrefs.HasKey("record"))
            recordTime = PlayerPrefs.GetFloat("record");
    }

    private void Update()
    {
        // Outside a running speedrun, the on-screen text is blanked every frame.
        if (IsSpeedrunMode && isStarted)
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                // R restarts at scene 1 at once, with no transition, and the current run is
                // discarded rather than compared with the record.
                EndUnsaved();
                SceneManager.LoadScene(1);
                StartTimer();
                return;
            }
            // Elapsed time is recomputed from Time.time each frame instead of being accumulated.
            float elapsedTime = Time.time - startTime;
            text.SetText(FormatTimeString(elapsedTime));
        }
        else
            text.SetText("");
    }

    public void StartTimer()
    {
        if (!IsSpeedrunMode)
            return;

        isStarted = true;
        startTime = Time.time;
        fullTime = 0;
    }

    public void EndUnsaved()
    {
        isStarted = false;
    }

    public void EndTimer()
    {
        if (!IsSpeedrunMode)
            return;

        isStarted = false;

        fullTime = Time.time - startTime;

        // A run is saved only if it is faster or no record exists; 95.2 against a record of 88.0
        // is not saved.
        if (fullTime < recordTime || recordTime == 0)
        {
            PlayerPrefs.SetFloat("record", fullTime);
            PlayerPrefs.Save();
            recordTime = fullTime;
        }
    }

    public static string FormatTimeString(float time)
    {
        // Trace: 75.456 rounds to 75.46, hundredths become ".46", and 75 seconds split into 1
        // minute 15, giving "1:15.46".
        time = System.MathF.Round(time, 2);
        string hundredths = (time % 1).ToString(".00");
        int seconds = (int)time;
        int minutes = seconds / 60;
        seconds %= 60;
        return string.Format("{0}:{1}{2}", minutes, seconds.ToString("00"), hundredths);
    }

    public static void ClearTimes()
    {
        // Zero counts as no record, so the next finished run becomes the record.
        PlayerPrefs.SetFloat("record", 0);
        PlayerPrefs.Save();
        Instance.recordTime = 0;
    }

    public static void SetAsSpeedrunner()
    {
        IsSpeedrunMode = true;
        PlayerPrefs.SetInt("is_speedrunner", 1);
    }

    public static void UnregisterAsSpeedrunner()
    {
        IsSpeedrunMode = false;
        PlayerPrefs.SetInt("is_speedrunner", 0);
    }
}
