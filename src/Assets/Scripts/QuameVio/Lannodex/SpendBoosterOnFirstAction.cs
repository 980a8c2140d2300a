/*
 * Declares a MonoBehaviour whose Start and Update bodies are empty, so it runs nothing at runtime.
 */
using UnityEngine;

public class SpendBoosterOnFirstAction : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
