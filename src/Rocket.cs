/*
 * Controls the player ship. While Alive, Space pushes it along its local up axis with engine sound
 * and exhaust, and A or D turn it about the z axis. Collisions and triggers move it once to Dead
 * or Transcending, which ends input handling. The next load goes through LevelManager, except a
 * death in speedrun mode, which reloads directly. The exhaust colour copies LightScript's colour
 * every frame.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Rocket : MonoBehaviour
{
    [SerializeField]
    float RotThrust = 100f;
    [SerializeField]
    float ThrustPower = 100f;
    [SerializeField]
    ParticleSystem particle;
    [SerializeField]
    ParticleSystem deathParticles;

    /// <summary>
    /// Starts as Alive, the first enum member.
    /// </summary>
    State state;
    Rigidbody rigidBody;

    private void Start()
    {
        rigidBody = GetComponent<Rigidbody>();
        particle.Play();
    }

    private void Update()
    {
        if (state == State.Alive)
        {
            RespondToThrustInput();
            RespondToRotateInput();
        }

        if (state == State.Dead)
        {
            var emission = particle.emission;
            emission.enabled = false;
        }

        var main = particle.main;
        main.startColor = LightScript.Instance.color;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only the first fatal or finishing contact counts; later contacts are ignored while the
        // scene changes.
        if (state != State.Alive)
            return;
        // "safe" is harmless, "Finish" wins, and any other tag, untagged included, kills.
        switch (collision.gameObject.tag)
        {
            case "safe":
                break;

            case "Finish":
                SuccessSeq();
                break;

            default:
                DeathSeq();
                break;
        }

    }

    private async void DeathSeq()
    {
        state = State.Dead;
        FindObjectOfType<AudioManager>().Stop("Engine");
        FindObjectOfType<AudioManager>().Play("Explosion");
        foreach (var child in GetComponentsInChildren<MeshRenderer>())
            child.enabled = false;
        deathParticles.Play();
        // The 200 ms pause lets the death particles show before the reload.
        await Task.Delay(200);

        // The speedrun reload skips LevelManager's transition and delay, and because StartTimer is
        // not called, the run timer keeps counting.
        if (SpeedrunManager.IsSpeedrunMode)
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        else
            FindObjectOfType<LevelManager>().LoadLevel(SceneManager.GetActiveScene().buildIndex);
    }

    private void SuccessSeq()
    {
        state = State.Transcending;
        FindObjectOfType<AudioManager>().Stop("Engine");
        FindObjectOfType<AudioManager>().Play("Finish");

        // The next build index wraps: from index 4 of 5 scenes it becomes 0, the menu.
        int index = SceneManager.GetActiveScene().buildIndex + 1;
        FindObjectOfType<LevelManager>().LoadLevel(index % SceneManager.sceneCountInBuildSettings);
    }

    private void RespondToRotateInput()
    {
        // Multiplying by frame time makes the rate per second: 100 at 50 fps turns 2 degrees per
        // frame.
        float rotationThisFrame = RotThrust * Time.deltaTime;
        if (Input.GetKey(KeyCode.A))
        {
            transform.Rotate(Vector3.forward * rotationThisFrame);
        }
        else if (Input.GetKey(KeyCode.D))
        {
            transform.Rotate(-Vector3.forward * rotationThisFrame);
        }
    }


    private void RespondToThrustInput()
    {
        // The down and up events start and stop the engine sound once per press, while GetKey
        // below applies thrust every held frame.
        if (Input.GetKeyDown(KeyCode.Space))
            FindObjectOfType<AudioManager>().Play("Engine");

        if (Input.GetKeyUp(KeyCode.Space))
            FindObjectOfType<AudioManager>().Stop("Engine");

        if (Input.GetKey(KeyCode.Space))
        {
            ApplyThrust();
        }
        else
        {
            var emission = particle.emission;
            emission.enabled = false;
        }
    }

    private void ApplyThrust()
    {

        float thrustThisFrame = ThrustPower * Time.deltaTime;
        // The force is also scaled by frame time, so the push per second stays the same across
        // frame rates.
        rigidBody.AddRelativeForce(Vector3.up * thrustThisFrame);
        var emission = particle.emission;
        emission.enabled = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("quit"))
        {
            Application.Quit();
        }

        // The finish trigger checks state, but the quit trigger fires in any state.
        if (other.gameObject.CompareTag("Finish") && state == State.Alive)
        {
            SuccessSeq();
        }
    }

    enum State
    {
        Alive,
        Dead,
        Transcending
    }
}
