/*
 * Hides its GameObject every frame once a set age is under thirteen.
 */
using UnityEngine;

public class AgeGatedElement : MonoBehaviour
{
    void Update()
    {
        if (CoppaCompliance.ageSet && CoppaCompliance.underThirteen) 
        {
            gameObject.SetActive(false);
        }
    }
}
