/*
 * Moves a shared menu index one step per vertical press, wrapping from maxIndex to 0 and from 0 to
 * maxIndex. MenuButton instances compare their own index against this value.
 */
using UnityEngine;

public class MenuButtonController : MonoBehaviour
{
    public int index;
    [SerializeField]
    private bool keyDown;
    [SerializeField]
    private int maxIndex;

    public AudioSource audioSource;
    
    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetAxis("Vertical") != 0)
        {
            // keyDown allows only one step per press; it clears only when the axis returns to
            // exactly 0.
            if (!keyDown)
            {
                // Negative vertical input raises the index: with maxIndex 2, repeated presses give
                // 0, 1, 2, 0.
                if (Input.GetAxis("Vertical") < 0)
                {
                    if (index < maxIndex)
                    {
                        index++;
                    }
                    else
                    {
                        index = 0;
                    }
                }
                else if (Input.GetAxis("Vertical") > 0)
                {
                    if (index > 0)
                    {
                        index--;
                    }
                    else
                    {
                        index = maxIndex;
                    }
                }
                keyDown = true;
            }
        }
        else
        {
            keyDown = false;
        }
    }
}
