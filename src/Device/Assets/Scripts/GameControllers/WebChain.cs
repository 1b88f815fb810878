/*
 * Builds a chain of randomly chosen segment prefabs from a start point toward an end point. Each
 * segment is hinged to the one before it, and the first segment is hinged to fromObject. A hinge
 * added to toObject then joins it to the last segment. Every segment is parented to this object
 * and recorded in segments, which Start resets to an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class WebChain : MonoBehaviour
{
    public Vector2 startPoint;
    public Vector2 endPoint;

    public GameObject startObject;
    public GameObject endObject;

    public GameObject[] segmentTypes;

    private const float segmentLength = 0.4f;

    public List<GameObject> segments;

    // Start is called before the first frame update
    void Start()
    {
        segments = new List<GameObject>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void CreateSegments(Vector3 startPoint, Vector3 endPoint, Quaternion rotation, GameObject fromObject, GameObject toObject)
    {
        // Calculate distance between the two points
        float distance = (endPoint - startPoint).magnitude;
        Vector2 direction = (endPoint - startPoint).normalized;

        // Ceil rounds up, so a gap of 1.0 gives 3 segments spawned at 0, 0.4 and 0.8 along the
        // direction.
        int numSegments = (int)Mathf.Ceil(distance / segmentLength);

        GameObject prevSegment = null;

        for (int i = 0; i < numSegments; i++)
        {
            Vector3 increment = new Vector3(segmentLength * direction.x, segmentLength * direction.y, 0);
            Vector2 spawnPoint = startPoint + increment * i;
            // The float range floored gives an index from 0 to 4, so segmentTypes needs at least
            // five entries.
            int index = (int)Mathf.Floor(Random.Range(0, 4.99f));

            GameObject currentSegment = Instantiate(segmentTypes[index], spawnPoint, Quaternion.identity);
            HingeJoint2D currentJoint = currentSegment.AddComponent<HingeJoint2D>();

            // Joins this segment's point 0.2 left of its origin to the previous segment's point
            // 0.2 right of its origin. That is half of segmentLength either way, so the segments
            // meet end to end.
            currentJoint.anchor = new Vector2(-0.2f, 0);
            currentJoint.autoConfigureConnectedAnchor = false;
            currentJoint.connectedAnchor = new Vector2(0.2f, 0);
            currentJoint.enableCollision = false;

            if (prevSegment != null)
            {
                currentJoint.connectedBody = prevSegment.GetComponent<Rigidbody2D>();
            }
            else
            {
                // The first segment hangs from startPoint, given as an offset from fromObject's
                // position.
                currentJoint.connectedBody = fromObject.GetComponent<Rigidbody2D>();
                currentJoint.connectedAnchor = startPoint - fromObject.transform.position;
            }

            segments.Add(currentSegment);
            currentSegment.transform.parent = this.transform;

            prevSegment = currentSegment;
        }

        HingeJoint2D endJoint = toObject.AddComponent<HingeJoint2D>();

        // Objects on layer 9 hold the chain where endPoint lies, and objects on layer 11 hold it
        // 0.2 along their x axis; other layers keep the joint's default anchor.
        if(toObject.layer == 9)
        {
            endJoint.anchor = endPoint - toObject.transform.position;
        }
        else if(toObject.layer == 11)
        {
            endJoint.anchor = new Vector2(0.2f, 0);
        }
        endJoint.autoConfigureConnectedAnchor = false;
        endJoint.connectedAnchor = new Vector2(0.2f, 0);
        // After the loop, prevSegment holds the last segment created.
        endJoint.connectedBody = prevSegment.GetComponent<Rigidbody2D>();
        endJoint.enableCollision = false;
    }

    public void Tick()
    {
    }
}
