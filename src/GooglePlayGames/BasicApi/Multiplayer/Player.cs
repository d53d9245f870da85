/*
 * Multiplayer player profile whose constructor only passes the display name, id and avatar URL on
 * to PlayGamesUserProfile.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Player : PlayGamesUserProfile
    {
        
        internal Player(string displayName, string playerId, string avatarUrl)
            : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
