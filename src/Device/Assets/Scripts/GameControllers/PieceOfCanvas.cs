/*
 * After the game clock passes leadTime, shortens this object's spring joint faster each frame,
 * drawing it toward the joint's connected body.
 */
using UnityEngine;

public class PieceOfCanvas : MonoBehaviour
{
    private Rigidbody2D rbody;
    private SpringJoint2D joint;

    private float stringVelocity;
    public float leadTime;

    // Start is called before the first frame update
    void Start()
    {
        rbody = GetComponent<Rigidbody2D>();
        joint = GetComponent<SpringJoint2D>();

        stringVelocity = 0;
    }

    void Update()
    {
        if (Time.time > leadTime)
        {
            // The shrink per frame grows by 0.0001, so three frames remove 0.0006 in total; the
            // distance never drops below 0.005.
            stringVelocity += 0.0001f;
            joint.distance = Mathf.Max(joint.distance - stringVelocity, 0.005f);
        }
    }
}
