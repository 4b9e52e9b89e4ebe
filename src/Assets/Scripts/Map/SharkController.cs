/*
 * Moves the object around an ellipse centred on the world origin at a fixed height, carrying a
 * spawned tail child. a is the z radius and b the x radius; Update advances angle by angleSpeed
 * radians per second and eases toward the ellipse point.
 */
using UnityEngine;

public class SharkController : MonoBehaviour
{
    [Header("z轴半径")]
    public float a = 15;

    [Header("x轴半径")]
    public float b = 15;

    [Header("速度")]
    public float angleSpeed = 0.5f;
    public GameObject tailPrefab;
    private GameObject tarilObj;

    private float angle;

    private float z, x;

    private Vector3 _pos;
    // Start is called before the first frame update
    void Start()
    {
        tarilObj = GameObject.Instantiate(tailPrefab, transform);
        tarilObj.transform.localRotation = Quaternion.identity;
        tarilObj.transform.localPosition = Vector3.zero;
        angle = 0;
        // Angle 0 puts it at (0, -1.8, a); Update keeps this y.
        transform.position = new Vector3(b * Mathf.Sin(0), -1.8f, a * Mathf.Cos(0));
    }

    // Update is called once per frame
    void Update()
    {
        angle += (Time.deltaTime * angleSpeed);
        var oldPos = transform.position;
        z = a * Mathf.Cos(angle);
        x = b * Mathf.Sin(angle);
        _pos = new Vector3(x, transform.position.y, z);

        transform.position = Vector3.Lerp(transform.position, _pos, Time.deltaTime);
        var q = Quaternion.LookRotation(transform.position - oldPos);
        // Yaw comes from this frame's movement direction, offset by -90 degrees; pitch and roll
        // are dropped.
        transform.localRotation = Quaternion.Euler(0, q.eulerAngles.y - 90, 0);
    }
}
