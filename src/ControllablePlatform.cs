/*
 * Moves an object from its starting position toward a second point, with the curve turning elapsed
 * seconds into progress along that line. The second point is either a typed-in vector or another
 * object's position, read once at Start.
 */
using UnityEngine;

public class ControllablePlatform : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve curve;
    [HideInInspector]
    public GameObject obj;

    [HideInInspector]
    public Vector3 point2;
    Vector3 point1;

    [HideInInspector]
    public SecondPositionFrom secondPositionFrom;
    public bool isWorking = true;
    private float time;

    void Start()
    {
        point1 = transform.position;

        if (secondPositionFrom == SecondPositionFrom.Object)
            point2 = obj.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isWorking)
            return;
        // time is never reset here, and clearing isWorking freezes it. Vector3.Lerp clamps the
        // curve value, so 1.3 lands on point2 and -0.2 on point1.
        time += Time.deltaTime;
        var t = curve.Evaluate(time);
        transform.position = Vector3.Lerp(point1, point2, t);
    }

    private void OnDrawGizmos()
    {
        // In the editor the line follows the live target; in play mode it shows the fixed
        // endpoints.
        if (!Application.isPlaying)
        {
            if (secondPositionFrom == SecondPositionFrom.Vector)
                Gizmos.DrawLine(transform.position, point2);
            else
                Gizmos.DrawLine(transform.position, obj.transform.position);
        }
        else
        {
            Gizmos.DrawLine(point1, point2);
        }
    }

    public enum SecondPositionFrom
    {
        Vector,
        Object
    }
}
