using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Reads stick and mouse input each frame to walk, shoot a strand and retract it, and plays the
/// matching animation and sounds.
/// </summary>
public class Spincent : MonoBehaviour
{
    // Movement Variables
    private float horizontalAxis;
    private float verticalAxis;
    private Vector3 velocity;

    // Web Generation Variables
    private SpringJoint2D activeThread;
    private float threadVelocity;
    public GameObject strand;
    private GameObject activeStrand;
    public GameObject strandCap;

    // Sound Variables
    public AudioClip shot1;
    public AudioClip shot2;
    public AudioClip shot3;
    public AudioClip shot4;
    private AudioClip[] shots;
    private int currentShot;

    // Steps
    public AudioClip step1;
    public AudioClip step2;
    public AudioClip step3;
    public AudioClip step4;
    public AudioClip step5;
    public AudioClip step6;
    public AudioClip step7;
    private AudioClip[] steps;
    private int currentStep;
    private float timeBetweenSteps;
    private float timeSinceStep;

    // Other
    public AudioClip webFill;
    public AudioClip webRetract;
    public AudioClip webSplat;
    public AudioClip ambience;
    private AudioSource soundbox;

    // Animation
    private Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        // Movement Variables
        velocity = Vector3.zero;

        // Web Generation Variables
        activeThread = null;

        // Sound Variables
        soundbox = GetComponent<AudioSource>();
        steps = new AudioClip[] { step1, step2, step3, step4, step5, step6, step7 };
        shots = new AudioClip[] { shot1, shot2, shot3, shot4 };

        // Steps
        timeBetweenSteps = 0.12f;
        // Starting at the full interval makes the first step sound play on the first walking
        // frame.
        timeSinceStep = timeBetweenSteps;

        // Animation
        anim = GetComponentInChildren<Animator>();
        anim.SetBool("Idle", true);
        anim.SetBool("Walk", false);
        anim.SetBool("Happy", false);
    }

    // Update is called once per frame
    void Update()
    {
        horizontalAxis = Input.GetAxis("Horizontal");
        verticalAxis = Input.GetAxis("Vertical");

        Vector2 movement = new Vector2(horizontalAxis, verticalAxis);

        // Caps the diagonal input at length 1 so diagonal walking is no faster than straight
        // walking.
        if (movement.magnitude > 1)
        {
            movement = movement.normalized;
        }

        // Change sprite rotation based on movement direction
        if (movement.magnitude > 0.01f)
        {
            // Facing only changes above a small dead zone, so releasing the stick keeps the last
            // direction.
            transform.up = new Vector3(movement.x, movement.y, 0);
        }
        // Keeps only the z angle, because setting transform.up can leave x or y rotation behind.
        transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z);

        // Raycast that simulates looking one long step forward to see
        // if the next step would hit the canvas. If not,
        // we just turn around and don't move.
        // Adjust the 0.2f number if the collision object is big or small
        if (Physics2D.CircleCast(transform.position, this.GetComponent<CircleCollider2D>().radius, new Vector3(movement.x, movement.y, 0), 0.2f, layerMask: ~(1 << 8)).transform != null && movement.magnitude > 0.6f && !Input.GetButtonDown("Fire1"))
        {
            // Apply movement to transform if walking around on canvas
            velocity = new Vector3(movement.x, movement.y, 0) * Time.deltaTime * 1.5f;
            // The walk branch runs only on canvas, with input above 0.6, and not on the frame
            // Fire1 is pressed.
            anim.SetBool("Idle", false);
            anim.SetBool("Walk", true);
            anim.SetBool("Happy", false);

            // Sound effects
            timeSinceStep += Time.deltaTime;
            // A step sound plays at most every 0.12 s while walking.
            if (timeSinceStep > timeBetweenSteps)
            {
                PlayNextStep();
                timeSinceStep = 0;
            }
        }
        else
        {
            // Halting the movement free
            velocity /= 2;
            // Resetting to the full interval makes the next walk start with a step sound at once.
            timeSinceStep = timeBetweenSteps;
            anim.SetBool("Idle", true);
            anim.SetBool("Walk", false);
            anim.SetBool("Happy", false);
        }

        // In the idle branch velocity is halved each frame, so leftover movement fades out over a
        // few frames.
        transform.position += velocity;

        // On left click, initiate a thread attach
        if (activeThread == null && Input.GetButtonDown("Fire1"))
        {
            // Raycast forward to see what the thread will attach to
            // Use 50 as the maximum distance, 50 is arbitrarily high, just means you can jump from
            // the very furhest onscreen part of the canvas back to Spincent's original position 
            RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.up, 50, ~((1 << 8) | (1 << 10) | (1 << 11)));

            // The raycast ignores layers 8, 10 and 11, so the canvas piece currently stood on
            // (switched to 10) can't be targeted.
            if (hit.transform != null)
            {
                // Create the new strand
                Vector3 strandScale = new Vector3(hit.point.x - transform.position.x, hit.point.y - transform.position.y, 0);
                // The strand is centred halfway between Spincent and the hit point.
                Vector3 spawnPoint = transform.position + (strandScale / 2);
                activeStrand = Instantiate(strand, spawnPoint, transform.rotation);
                // The y scale equals the hit distance, so the local y anchors at -0.5 and +0.5
                // below land on the two ends.
                activeStrand.transform.localScale = new Vector3(1, hit.distance, 1);

                // Move the active strand's pivot to the base of the strand asset
                // So that it only scales in length, not inward and outward
                SpringJoint2D spincentJoint = activeStrand.AddComponent<SpringJoint2D>();
                spincentJoint.autoConfigureConnectedAnchor = false;
                spincentJoint.anchor = new Vector2(0, -0.5f);

                // Connect to the parent of Spincent because Spincent will soon de-parent itself from the canvas (see OnTriggerEnter2D())
                spincentJoint.connectedBody = transform.parent.transform.GetComponent<Rigidbody2D>();
                // This is in the parent's local space, so Spincent must have a parent with a
                // Rigidbody2D when firing.
                spincentJoint.connectedAnchor = new Vector2(transform.localPosition.x, transform.localPosition.y);

                // Decrease the max distance for the joint otherwise there will be a momentary pop frame
                spincentJoint.autoConfigureDistance = false;
                // A near-zero target length makes the spring pull the strand ends together.
                spincentJoint.distance = 0.00001f;

                // Increase the dampening ratio for the joint to remove any bounce after the spring finishes contracting
                spincentJoint.dampingRatio = 2;

                // The cap is parented to the canvas piece so it moves with it.
                Instantiate(strandCap, transform.position, transform.rotation).transform.parent = transform.parent;

                // Attach the far end of the strand to what was hit
                SpringJoint2D strandJoint = activeStrand.AddComponent<SpringJoint2D>();
                strandJoint.autoConfigureConnectedAnchor = false;
                strandJoint.anchor = new Vector2(0, 0.5f);
                strandJoint.connectedBody = hit.transform.GetComponent<Rigidbody2D>();
                // Converts the hit point into the hit body's local space. This holds only for an
                // unrotated hit object with equal x and y scale.
                strandJoint.connectedAnchor = (hit.point - (Vector2)hit.transform.position) / hit.transform.lossyScale.x;

                // Decrease the max distance for the joint otherwise there will be a momentary pop frame
                strandJoint.autoConfigureDistance = false;
                strandJoint.distance = 0.00001f;

                strandJoint.dampingRatio = 2;

                // Turned 180 degrees so this cap faces back along the strand, and parented to the
                // hit object.
                Instantiate(strandCap, hit.point, transform.rotation * Quaternion.Euler(0, 0, 180)).transform.parent = hit.transform;
                // Several one-shots may overlap on the same AudioSource.
                playNextShot();
                soundbox.PlayOneShot(webSplat);
                soundbox.PlayOneShot(webRetract);
            }
            else
            {
                Debug.Log("Raycast hit nothing!?!");
            }
        }

        // Deal with any generated strands
        if (activeStrand != null)
        {
            // While the left mouse is held down, retract the active thread
            if (Input.GetButton("Fire1"))
            {
                // Increase the thread velocity until it reaches a max acceleration
                threadVelocity = Mathf.Min(threadVelocity + 0.0003f, 0.01f);

                // Shorten the strand by the thread velocity, don't let the scale of the strand go below 0.4, otherwise it might glitch
                // Retracting the strand will automatically pull Spincent toward the end point of the strand since it's connected with Spring Joints
                activeStrand.transform.localScale = new Vector3(1, Mathf.Max(0.4f, activeStrand.transform.localScale.y - threadVelocity), 1);
            }
            else
            {
                // If mouse is unheld, end the strand and reset the thread velocity
                activeStrand = null;
                // Reset so the next strand starts retracting slowly again.
                threadVelocity = 0;
                soundbox.clip = ambience;
                soundbox.Play();
            }
        }

        // Troubleshooting code to restart level and quit game
        if(Input.GetButtonDown("Fire2"))
        {
            // Reloads the current scene by name, which restarts all object state.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            Debug.Log("Did something");
        }
        if(Input.GetButtonDown("Fire3"))
        {
            // Application.Quit has no effect inside the editor.
            Application.Quit();
        }

    }

    
    // Adjust collision to be active when attaching threads to canvas, disable it otherwise
    void OnTriggerEnter2D(Collider2D collision)
    {
        // Layer 9 pieces are attachable. Switching the piece to 10 hides it from the thread
        // raycast while Spincent is inside it.
        if (collision.transform.gameObject.layer == 9)
        {
            // Attach to the trigger's canvas piece so that you and any strands you have
            // will glide smoothly with the canvas
            transform.parent = collision.transform;

            // Turn the collider for the attchable part of the canvas off while attached
            collision.transform.gameObject.layer = 10;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        // Only layer 10 is restored, so pieces on other layers keep their layer.
        if (collision.transform.gameObject.layer == 10)
        {
            collision.transform.gameObject.layer = 9;
        }
    }

    void PlayNextStep()
    {
        soundbox.volume = 0.4f;
        // The step clip is chosen at random each time, so repeats are possible.
        soundbox.PlayOneShot(steps[Random.Range(0, steps.Length)]);
    }

    void playNextShot()
    {
        soundbox.volume = 0.8f;
        soundbox.PlayOneShot(shots[currentShot]);
        currentShot++;
        // Wraps after four clips, which must match the length of shots.
        if (currentShot > 3)
        {
            currentShot = 0;
        }
    }
}
