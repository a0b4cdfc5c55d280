/*
 * Keeps one persistent sound player that other scripts reach through FindObjectOfType and address
 * by sound name. Awake gives each configured Sound its own AudioSource on this object and copies
 * clip, volume, pitch and loop into it once. Play and Stop then look the entry up by name and
 * drive that source.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public Sound[] sounds;
    public static AudioManager Instance;

    void Awake()
    {
        // A copy that arrives with a newly loaded scene destroys itself and returns before adding
        // sources, so only the first instance ever owns AudioSources.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        foreach (var sound in sounds)
        {
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.clip = sound.clip;
            sound.source.volume = sound.volume;
            sound.source.pitch = sound.pitch;
            sound.source.loop = sound.loop;
        }
    }


    public void Play(string name)
    {
        // Linear search that returns the first entry whose name matches exactly; an unknown name
        // gives null, which only logs a warning.
        var s = System.Array.Find(sounds, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound " + name + " not found!");
            return;
        }
        s.source.Play();
    }

    public void Stop(string name)
    {
        var s = System.Array.Find(sounds, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound " + name + " not found!");
            return;
        }
        s.source.Stop();
    }

    [System.Serializable]
    public class Sound
    {
        public string name;
        public AudioClip clip;

        [Range(0f, 1f)]
        public float volume;

        [Range(.1f, 2f)]
        public float pitch;

        public bool loop;
        [HideInInspector]
        public AudioSource source;
    }
}
