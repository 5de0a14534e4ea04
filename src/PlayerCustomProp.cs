/*
 * Gives typed access to one PhotonPlayer's custom properties through single-letter keys. Getters
 * read the player's customProperties and return a fixed default when a key is absent. Setters send
 * a one-entry Hashtable through SetCustomProperties. The singleton wraps PhotonNetwork.player as
 * it was on first access, and other players are wrapped by constructing an instance per use.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public class PlayerCustomProp
{
    public const string KILL_COUNT = "a";
    public const string DEATH_COUNT = "b";
    public const string IS_CHEAT_USER = "c"; // Bool
    public const string GAME_MONEY = "d";
    public const string BONUS = "e"; // Number
    public const string SHOW_ADS = "f"; // Bool
    public const string VIEWING_ADS = "g"; // Bool
    public const string HASH_ID = "h";

    private static PlayerCustomProp _singleton;
    private PhotonPlayer _pp;

    public PlayerCustomProp(PhotonPlayer player)
    {
        _pp = player;
    }

    public static PlayerCustomProp singleton
    {
        get
        {
            if (_singleton == null)
            {
                // Created on first access and reused afterwards.
                _singleton = new PlayerCustomProp(PhotonNetwork.player);
            }
            return _singleton;
        }
    }

    public PhotonPlayer pp
    {
        get { return _pp; }
    }

    private Hashtable ppc
    {
        get
        {
            return pp.customProperties;
        }
    }

    private T GetProp<T>(string key, T defaultvalue)
    {
        if (!ppc.ContainsKey(key))
        {
            return defaultvalue;
        }

        // The cast unboxes, so the stored value must have exactly type T: a killCount stored as an
        // int instead of a short would throw InvalidCastException.
        return (T)ppc[key];
    }

    private void SetProp(string key, object value)
    {
        pp.SetCustomProperties(new Hashtable { { key, value } });
    }

    #region CustomProperties

    public short killCount
    {
        get
        {
            return GetProp(KILL_COUNT, (short)0);
        }
        set
        {
            SetProp(KILL_COUNT, value);
        }
    }

    public short deathCount
    {
        get
        {
            return GetProp(DEATH_COUNT, (short)0);
        }
        set
        {
            SetProp(DEATH_COUNT, value);
        }
    }

    public bool isCheatUser
    {
        get
        {
            return GetProp(IS_CHEAT_USER, false);
        }
        set
        {
            SetProp(IS_CHEAT_USER, value);
        }
    }

    public int gameMoney
    {
        get
        {
            // A player without this key reads as 100000.
            return GetProp(GAME_MONEY, 100000);
        }
        set
        {
            SetProp(GAME_MONEY, value);
        }
    }

    public bool canShowAds
    {
        get
        {
            return GetProp(SHOW_ADS, true);
        }
        set
        {
            SetProp(SHOW_ADS, value);
        }
    }

    public bool viewingAds
    {
        get
        {
            return GetProp(VIEWING_ADS, false);
        }
        set
        {
            SetProp(VIEWING_ADS, value);
        }
    }

    public string hashID
    {
        get
        {
            return GetProp(HASH_ID, string.Empty);
        }
        set
        {
            SetProp(HASH_ID, value);
        }
    }

    public int Bonus
    {
        get
        {
            return GetProp(BONUS, 0);
        }
        set
        {
            SetProp(BONUS, value);
        }
    }

    #endregion

    public void KillDeathReset()
    {
        // Sends two separate property updates, one per key.
        killCount = 0;
        deathCount = 0;
    }
}
