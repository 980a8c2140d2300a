using UnityEngine;
using System.Collections;

public class BounceArrow : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Endless ping-pong: moves 0.6 units up local Y over 0.5 s and back at constant speed.
        Hashtable hash = new Hashtable();
        hash.Add("amount", new Vector3(0, 0.6f, 0));
        hash.Add("space", Space.Self);
        hash.Add("time", 0.5f);
        hash.Add("loopType", iTween.LoopType.pingPong);
        hash.Add("easeType", iTween.EaseType.linear);

        iTween.MoveBy(gameObject, hash);
    }

    // Update is called once per frame
    void Update()
    {
       
    }
}
