/*
 * Drives an Animator by index; choosing the current index again fires "cancel" instead.
 */
using UnityEngine;

public class AnimationDemo : MonoBehaviour
{
    private Animator anim;
    private int current;

    private void Start()
    {
        anim = GetComponent<Animator>();
    }

    public void SetIndex(int index)
    {
        // current starts at 0, so a first call with 0 cancels.
        if (index == current){ 
            anim.SetTrigger("cancel");
        }
        else{
            anim.SetInteger("idx", index);
            current = index;
        }
    }
}
