/*
 * Handles every scene change through one persistent instance. It plays the outgoing animation,
 * waits, loads the scene and plays "End". It also tells the speedrun timer when a run begins or
 * ends, and Escape returns to the menu from playable levels.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    [SerializeField]
    Canvas transitionCanvas;
    [SerializeField]
    Animator animator;
    bool isInTransition;
    public static LevelManager Instance { get; private set; }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            transitionCanvas.gameObject.SetActive(true);
            DontDestroyOnLoad(gameObject);
        }

        else
            Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Ignore main menu
            if (SceneManager.GetActiveScene().buildIndex >= 1)
            {
                // Ignore last level
                if (SceneManager.GetActiveScene().buildIndex < SceneManager.sceneCountInBuildSettings - 1)
                    LoadLevel(0);
            }
        }
    }

    public async void LoadLevel(int index)
    {
        // Requests made during a transition are dropped, so repeated collisions or key presses
        // cause only one load.
        if (isInTransition)
            return;

        isInTransition = true;

        animator.SetTrigger("Start");

        // The 1.5 second delay lets the "Start" animation play before the scene is replaced.
        await Task.Delay(1500);

        // Don't count timer on ending screen
        if (index == SceneManager.sceneCountInBuildSettings - 1)
            SpeedrunManager.Instance.EndTimer();

        SceneManager.LoadScene(index);

        // Entering scene 1 restarts the timer; StartTimer does nothing outside speedrun mode.
        if (index == 1)
            SpeedrunManager.Instance.StartTimer();

        animator.ResetTrigger("Start");
        animator.Play("End");

        isInTransition = false;
    }
}
