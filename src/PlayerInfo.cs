using UnityEngine;

/// <summary>
/// One row of a player roster.
/// </summary>
public class PlayerInfo : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel killLabel;
    public UILabel deathLabel;
}
