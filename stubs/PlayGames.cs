// Stand-in for the Google Play Games sign-in service: a local player that signs in at once, and
// leaderboards kept in memory that hold each board's best score.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>Success values are positive, failures zero or negative.</summary>
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        NotAuthorized = -3,
        Timeout = -5,
    }

    public struct PlayGamesClientConfiguration
    {
        public bool requestEmail;

        public class Builder
        {
            bool email;
            public Builder RequestEmail() { email = true; return this; }
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration { requestEmail = email };
        }
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class PlayGamesHelperObject
    {
        /// <summary>
        /// Runs the action at once on the calling thread, where the plug-in queues it for the game
        /// thread.
        /// </summary>
        public static void RunOnGameThread(Action action) => action();
    }
}

namespace GooglePlayGames
{
    public class PlayGamesUserProfile : IUserProfile
    {
        public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName;
            id = playerId;
            this.avatarUrl = avatarUrl;
        }

        public string userName { get; }
        public string id { get; }
        public string avatarUrl { get; }
    }

    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        public PlayGamesLocalUser() : base("Player", "local", "") { }
        public bool authenticated { get; private set; }
        public string Email => authenticated ? "player@localhost" : "";

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        public static bool DebugLogEnabled;
        readonly Dictionary<string, long> best = new Dictionary<string, long>();
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public ILocalUser localUser => user;

        /// <summary>
        /// Ignores the configuration, so requestEmail has no effect here.
        /// </summary>
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) => instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            instance ??= new PlayGamesPlatform();
            Social.Active = instance;
            return instance;
        }

        /// <summary>Keeps the board's best score.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            best[board] = best.TryGetValue(board, out var b) ? Math.Max(b, score) : score;
            if (DebugLogEnabled) Console.WriteLine($"leaderboard {board}: reported {score}");
            callback(true);
        }

        public void ShowLeaderboardUI()
        {
            Console.WriteLine("leaderboards:");
            foreach (var p in best) Console.WriteLine($"  {p.Key}: {p.Value}");
        }
    }
}
