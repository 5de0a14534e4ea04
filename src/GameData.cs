using UnityEngine;

/// <summary>
/// The player's own data, kept in PlayerPrefs between starts.
/// </summary>
public static class GameData
{
    public const string MONEY = "Money";
    public const string TRAINED = "Trained";

    /// <summary>
    /// With none saved it reads 100000, the figure PlayerCustomProp.gameMoney reads for a player with
    /// none.
    /// </summary>
    public static int savedMoney
    {
        get { return PlayerPrefs.GetInt(MONEY, 100000); }
    }

    public static bool isTrained
    {
        get { return PlayerPrefs.GetInt(TRAINED, 0) == 1; }
    }

    public static void Training()
    {
        PlayerPrefs.SetInt(TRAINED, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Called each frame: moves the number the label shows ("n0") a tenth of the way, at least 1,
    /// towards savedMoney.
    /// </summary>
    public static void SmoothChangeMoney(UILabel label)
    {
        int shown = int.Parse(label.text, System.Globalization.NumberStyles.Number);
        int step = (savedMoney - shown) / 10;
        if (step == 0)
            step = System.Math.Sign(savedMoney - shown);

        label.text = (shown + step).ToString("n0");
    }
}
