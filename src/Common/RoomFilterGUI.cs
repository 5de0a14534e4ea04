/*
 * Holds a room filter made of a player count and a game mode, defaulting to 12 players and
 * TeamDeathMatch. Each parameterless public method sets one field to a fixed value.
 */
using UnityEngine;

namespace Common
{
    public class RoomFilterGUI : MonoBehaviour
    {
        public enum GameMode
        {
             DeathMatch
            ,TeamDeathMatch
        }

        /// <summary>
        /// The methods below set only 4, 8 or 12, but the field is public, so other code can assign
        /// any value.
        /// </summary>
        public int PlayerCount = 12;
        public GameMode gameMode = GameMode.TeamDeathMatch;

        public void Player4()
        {
            PlayerCount = 4;
        }
        public void Player8()
        {
            PlayerCount = 8;
        }
        public void Player12()
        {
            PlayerCount = 12;
        }

        public void GameModeDeathMatch()
        {
            gameMode = GameMode.DeathMatch;
        }
        public void GameModeTeamDeathMatch()
        {
            gameMode = GameMode.TeamDeathMatch;
        }
    }
}
