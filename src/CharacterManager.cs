using UnityEngine;

/// <summary>
/// Marks a character in a map; SpawnPoints keeps spawns away from them.
/// </summary>
public class CharacterManager : MonoBehaviour
{
}
