/*
 * Declares an empty HUD presenter component with no fields, methods or callbacks.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class CollectionHudPresenter : MonoBehaviour
    {
    }
}
