/*
 * Draws the in-room HUD: remaining time, a player count that includes players viewing ads, the
 * localized game mode and a round-end banner. Every 0.4 seconds, and once on entering the Result
 * phase, the pre-existing rows of the grid are filled with the room's players plus ad viewers,
 * sorted by kills in descending order. The ads toggle is mirrored into GameManager and the local
 * player's properties.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PlayerInfoList : MonoBehaviour
{
    public UILabel gameMode;
    public UILabel roomMessage;

    public UIGrid grid;
    public PlayerInfo playerinfoPrefab;

    public UIToggle adsToggle;
    public UILabel PlayerCount;
    public UILabel RoundEnd;
    bool isRoundEnd = false;

    float elapsedTime;
    string AdViewerName;

    // key, translation
    Dictionary<string, string> localizationDict = new Dictionary<string, string>();

    /// <summary>
    /// Each key is passed to Localization.Get once and then served from localizationDict.
    /// </summary>
    string GetGameMode(string key)
    {
        if (!localizationDict.ContainsKey(key))
            localizationDict.Add(key, Localization.Get(key));

        return localizationDict[key];
    }

    void ChangeAdsToggle()
    {
        // UIToggle.current is the toggle whose onChange is firing, registered in Start.
        GameManager.singleton.canShowAds = UIToggle.current.value;
        PlayerCustomProp.singleton.canShowAds = UIToggle.current.value;
    }

    void Start()
    {
        if (adsToggle)
        {
            EventDelegate.Add(adsToggle.onChange, ChangeAdsToggle);

            // Pushes the toggle's initial state once, before any change event.
            GameManager.singleton.canShowAds = adsToggle.value;
            PlayerCustomProp.singleton.canShowAds = adsToggle.value;
        }
    }

    void Update()
    {
        if (!PhotonNetwork.inRoom)
        {
            return;
        }
        
        if (roomMessage)
        {
            roomMessage.text = RoomCustomProp.singleton.remainingTime.ToString();
        }

        if (PlayerCount)
        {
            // With 5 players in the room, 1 viewing ads and a maximum of 8, this shows "6 / 8".
            PlayerCount.text = (PhotonNetwork.playerList.Length + RoomCustomProp.singleton.viewingAdsPlayerList.Count) + " / " + RoomCustomProp.singleton.maxPlayerCount;
        }

        if (gameMode)
        {
            gameMode.text = GetGameMode(RoomCustomProp.singleton.gameMode.ToString());
        }

        if (RoundEnd)
        {
            if (RoomCustomProp.singleton.currentGameProgress == RoomCustomProp.GameProgress.Result)
            {
                // isRoundEnd makes this immediate refresh happen once on entering Result; leaving
                // Result clears it for the next round.
                if (isRoundEnd == false)
                {
                    UpdatePlayerList();
                    isRoundEnd = true;
                }

                RoundEnd.text = Localization.Get("RoundEnd");
            }
            else
            {
                isRoundEnd = false;
                RoundEnd.text = string.Empty;
            }
        }


        // change custom properties from async
        elapsedTime += Time.deltaTime;

        if (elapsedTime > 0.4f)
        {
            UpdatePlayerList();

            elapsedTime = 0f;
            // AdViewerName starts as null, and null + "." is ".". It then grows by one dot per
            // tick, and on reaching 7 characters it restarts at ".", so the suffix cycles through
            // 1 to 6 dots.
            AdViewerName += ".";
            if (AdViewerName.Length > 6)
                AdViewerName = ".";
        }
    }

    void UpdatePlayerList()
    {
        // Rows are reused grid children, not created here. Players beyond the row count are not
        // shown, and rows beyond the player count are blanked.
        List<Transform> children = new List<Transform>();

        foreach (Transform iObject in grid.transform)
        {
            children.Add(iObject);
        }

        List<PhotonPlayer> list = PhotonNetwork.playerList.ToList();

        list.AddRange(RoomCustomProp.singleton.viewingAdsPlayerList);
        // List.Sort is not stable, so players with equal kills may swap places between refreshes.
        list.Sort(KillSort);

        for (int i = 0; i < children.Count; i++)
        {
            children[i].gameObject.SetActive(true);
            PlayerInfo pInfo = children[i].GetComponentInChildren<PlayerInfo>();

            if (i < list.Count)
            {
                pInfo.gameObject.SetActive(true);
                PhotonPlayer pItem = list[i];
                // A fresh wrapper reads this particular player's properties rather than the local
                // player's.
                PlayerCustomProp ppc = new PlayerCustomProp(pItem);

                if (pInfo.nameLabel)
                {
                    if (ppc.viewingAds)
                    {
                        pInfo.nameLabel.text = pItem.name + AdViewerName;
                    }
                    else
                    {
                        pInfo.nameLabel.text = pItem.name;
                    }
                }

                if (pInfo.killLabel)
                {
                    pInfo.killLabel.text = ppc.killCount.ToString();
                }

                if (pInfo.deathLabel)
                {
                    pInfo.deathLabel.text = ppc.deathCount.ToString();
                }
            }
            else
            {
                if (pInfo.nameLabel)
                    pInfo.nameLabel.text = string.Empty;
                if (pInfo.killLabel)
                    pInfo.killLabel.text = string.Empty;
                if (pInfo.deathLabel)
                    pInfo.deathLabel.text = string.Empty;
            }
        }
    }

    void PlayerSort()
    {
        foreach (PhotonPlayer item in PhotonNetwork.playerList)
        {
            // Creates one new row per player under the grid, unlike UpdatePlayerList, which reuses
            // existing rows.
            PlayerInfo playerInfo = (PlayerInfo)Instantiate(this.playerinfoPrefab);
            PlayerCustomProp ppc = new PlayerCustomProp(item);

            if (playerInfo.nameLabel)
            {
                playerInfo.nameLabel.text = item.name;
            }

            if (playerInfo.killLabel)
            {
                playerInfo.killLabel.text = ppc.killCount.ToString();
            }

            if (playerInfo.deathLabel)
            {
                playerInfo.deathLabel.text = ppc.deathCount.ToString();
            }

            playerInfo.transform.parent = this.grid.transform;
            playerInfo.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// player ppc 기반 kill count desc
    /// </summary>
    public static int KillSort(PhotonPlayer a, PhotonPlayer b)
    {
        var aPlayerCC = new PlayerCustomProp(a);
        var bPlayerCC = new PlayerCustomProp(b);

        // Negating CompareTo gives descending order: kills of 5 and 3 give CompareTo 1, which
        // becomes -1, so a sorts first.
        return -aPlayerCC.killCount.CompareTo(bPlayerCC.killCount);
    }

    /// <summary>
    /// transform grid children 기반 kill count desc
    /// </summary>
    public static int KillSort(Transform a, Transform b)
    {
        if (a.GetComponent<PlayerInfo>().killLabel && b.GetComponent<PlayerInfo>().killLabel)
        {
            var aLabel = a.GetComponent<PlayerInfo>().killLabel;
            var bLabel = b.GetComponent<PlayerInfo>().killLabel;

            // Reads kill counts back from the label text as ints; if either row lacks a kill
            // label, rows are ordered by name instead.
            var aKillCount = int.Parse(aLabel.text);
            var bKillCount = int.Parse(bLabel.text);
            return -aKillCount.CompareTo(bKillCount);
        }

        return a.GetComponent<PlayerInfo>().nameLabel.text.CompareTo(b.GetComponent<PlayerInfo>().nameLabel.text);
    }
}
