/*
 * Drives this button's animator from the shared menu index: the button is selected when the index
 * equals thisIndex, and pressed while Submit reads fully on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuButton : MonoBehaviour
{
    [SerializeField]
    private MenuButtonController menuButtonController;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private AnimatorFunctions animatorFunctions;
    [SerializeField]
    private int thisIndex;

    // Update is called once per frame
    void Update()
    {
        if(menuButtonController.index == thisIndex)
        {
            animator.SetBool("selected", true);
            // The axis must read exactly 1, so a partly applied Submit axis does not count as a
            // press.
            if(Input.GetAxis("Submit") == 1)
            {
                animator.SetBool("pressed", true);
            }
            else if(animator.GetBool("pressed") == true)
            {
                // When Submit is released, the pressed flag clears and the next PlaySound call is
                // skipped through disableOnce.
                animator.SetBool("pressed", false);
                animatorFunctions.disableOnce = true;
            }
        }
        else
        {
            animator.SetBool("selected", false);
        }
    }
}
