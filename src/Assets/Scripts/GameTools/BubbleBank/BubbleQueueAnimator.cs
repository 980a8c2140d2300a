/*
 * Component whose two public methods have empty bodies and change nothing.
 */
using UnityEngine;

public class BubbleQueueAnimator : MonoBehaviour
{

    public void AddThirdBubble()
    {

    }

    public void AddFourthBubble()
    {

    }
}
