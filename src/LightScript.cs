/*
 * Rotates the attached Light's hue once every secondsPerCycle seconds, keeping saturation and
 * brightness, and exposes the color through a static instance.
 */
using UnityEngine;

public class LightScript : MonoBehaviour {
    [SerializeField] private float secondsPerCycle = 1;
    private Light l;
    public static LightScript Instance { get; private set; }
    /// <summary>
    /// Reading this before Start runs fails, because the light reference is still unset.
    /// </summary>
    public Color color => l.color;

    void Awake() {
        Instance = this;
    }
    void Start() {
        l = GetComponent<Light>();
    }

    void Update() {
        Color.RGBToHSV(l.color, out var h,out var s,out var v);
        h += Time.deltaTime / secondsPerCycle;
        // Wraps the hue back into 0..1, so 0.98 plus 0.05 gives 0.03.
        h %= 1;
        l.color = Color.HSVToRGB(h, s, v);
    }
}
