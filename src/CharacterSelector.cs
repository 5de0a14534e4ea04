using UnityEngine;

/// <summary>
/// Sits beside GameManager; UIMethodCall looks it up.
/// </summary>
public class CharacterSelector : MonoBehaviour
{
}
