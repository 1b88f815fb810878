using UnityEngine;

/// <summary>
/// Keeps the camera at its starting offset from Spincent and eases toward it rather than snapping.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public GameObject Spincent;

    private Vector3 relativePosition;
    private Vector3 targetPosition;

    // Start is called before the first frame update
    void Start()
    {
        relativePosition = transform.position - Spincent.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        targetPosition = Spincent.transform.position + relativePosition;
        // Closes 1% of the remaining gap each frame, so a 10 unit gap moves 0.1 this frame. The
        // catch-up speed therefore depends on frame rate.
        transform.position = transform.position + (targetPosition - transform.position) * 0.01f;
    }
}
