/*
 * Declares an empty HUD view component that defines no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class CollectionHudView : MonoBehaviour
    {
    }
}
