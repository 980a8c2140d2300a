/*
 * Declares an empty HUD model class with no fields or methods.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class CollectionHudModel
    {
    }
}
