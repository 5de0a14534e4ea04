/*
 * Shows the saved money and the local player's kill and death counts in a HUD. The counts are
 * refreshed whenever Photon reports changed player properties, the money label is animated each
 * frame through GameData, and short tweened popups announce a bonus or combo bonus.
 */
using UnityEngine;
using System.Collections;

public class Parameter_Info : MonoBehaviour
{
    public UILabel moneyLabel;
    public UILabel timeLabel;
    public UILabel killLabel;
    public UILabel deathLabel;
    public UILabel bonusLabel;
    public UILabel comboBonusLabel;
    bool canSmoothChange = false;

    void Start()
    {
        // The "n0" format adds group separators and no decimals, so 12345 shows as "12,345" in an
        // English culture.
        moneyLabel.text = GameData.savedMoney.ToString("n0");
        killLabel.text = PlayerCustomProp.singleton.killCount.ToString();
        deathLabel.text = PlayerCustomProp.singleton.deathCount.ToString();
    }

    void Update()
    {
        if (moneyLabel)
        {
            GameData.SmoothChangeMoney(moneyLabel);
        }
    }

    void OnPhotonPlayerPropertiesChanged(object[] objs)
    {
        killLabel.text = PlayerCustomProp.singleton.killCount.ToString();
        deathLabel.text = PlayerCustomProp.singleton.deathCount.ToString();
    }

    public void SetBonus(int bonus)
    {
        bonusLabel.text = "+ " + bonus.ToString("n0");
        // Resetting each tween before playing it makes a repeated bonus replay its fade and move
        // from the start.
        bonusLabel.GetComponent<TweenAlpha>().ResetToBeginning();
        bonusLabel.GetComponent<TweenAlpha>().PlayForward();
        bonusLabel.GetComponent<TweenPosition>().ResetToBeginning();
        bonusLabel.GetComponent<TweenPosition>().PlayForward();
    }

    public void SetComboBonus(int bonus)
    {
        comboBonusLabel.text = "Combo + " + bonus.ToString("n0");
        comboBonusLabel.GetComponent<TweenAlpha>().ResetToBeginning();
        comboBonusLabel.GetComponent<TweenAlpha>().PlayForward();
        comboBonusLabel.GetComponent<TweenPosition>().ResetToBeginning();
        comboBonusLabel.GetComponent<TweenPosition>().PlayForward();
    }
}
