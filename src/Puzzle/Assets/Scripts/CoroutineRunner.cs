/*
 * Keeps the first awake instance in Instance; later copies remove only their own component.
 */
using UnityEngine;

public class CoroutineRunner : MonoBehaviour
{
    // This class is a singleton.
    public static CoroutineRunner Instance { get; private set; }

    private void Awake() {
        if(Instance != null) {
            Destroy(this);
        } else {
            Instance = this;
        }
    }
}
