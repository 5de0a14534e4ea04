/*
 * Attaches a price to a GameObject. It defaults to 10, and the Unity Inspector can change it per
 * object.
 */
using UnityEngine;

public class PriceTag : MonoBehaviour
{
    public int price = 10;
}
