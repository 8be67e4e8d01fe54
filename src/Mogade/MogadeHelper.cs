/*
 * Creates the Mogade leaderboard client and maps level keys to leaderboard ids. CreateInstance
 * first tells Mogade to identify players by user id, then initializes a client with the game key
 * and secret held in the constants. LeaderboardId resolves a key of the form "level" plus a number
 * from 1 to 23 to its leaderboard id. Both members are static, so callers need no instance of the
 * class.
 */
using System.Collections.Generic;
using Labyrinth.Model;
using Mogade.WindowsPhone;

namespace Labyrinth.Mogade
{
    public enum Leaderboards
    {
        Main = 1
    }

    public class MogadeHelper
    {
        private const string _gameKey = "YOUR_MOGADE_GAME_KEY";
        private const string _secret = "YOUR_MOGADE_SECRET";

        /// <summary>
        /// Keys run from level1 to level23 and are case-sensitive; any other key, such as
        /// "level24", makes LeaderboardId throw KeyNotFoundException from the dictionary indexer.
        /// </summary>
        private static readonly IDictionary<string, string> _leaderboardLookup = new Dictionary<string, string>
               {                   
					{"level1", "LEADERBOARD_ID_LEVEL1"},
	       			{"level2", "LEADERBOARD_ID_LEVEL2"},
	       			{"level3", "LEADERBOARD_ID_LEVEL3"},
	       			{"level4", "LEADERBOARD_ID_LEVEL4"},
	       			{"level5", "LEADERBOARD_ID_LEVEL5"},
	       			{"level6", "LEADERBOARD_ID_LEVEL6"},
	       			{"level7", "LEADERBOARD_ID_LEVEL7"},
	       			{"level8", "LEADERBOARD_ID_LEVEL8"},
	       			{"level9", "LEADERBOARD_ID_LEVEL9"},
	       			{"level10", "LEADERBOARD_ID_LEVEL10"},
	       			{"level11", "LEADERBOARD_ID_LEVEL11"},
	       			{"level12", "LEADERBOARD_ID_LEVEL12"},
	       			{"level13", "LEADERBOARD_ID_LEVEL13"},
	       			{"level14", "LEADERBOARD_ID_LEVEL14"},
	       			{"level15", "LEADERBOARD_ID_LEVEL15"},
	       			{"level16", "LEADERBOARD_ID_LEVEL16"},
	       			{"level17", "LEADERBOARD_ID_LEVEL17"},
	       			{"level18", "LEADERBOARD_ID_LEVEL18"},
	       			{"level19", "LEADERBOARD_ID_LEVEL19"},
	       			{"level20", "LEADERBOARD_ID_LEVEL20"},
	       			{"level21", "LEADERBOARD_ID_LEVEL21"},
	       			{"level22", "LEADERBOARD_ID_LEVEL22"},
	       			{"level23", "LEADERBOARD_ID_LEVEL23"},
					};                                  

        public static string LeaderboardId(string key)
        {
            return _leaderboardLookup[key];
        }

        public static IMogadeClient CreateInstance()
        {
            // The unique-id strategy is configured before the client is created, so the client is
            // built with it already set.
            MogadeConfiguration.Configuration(c => c.UsingUniqueIdStrategy(UniqueIdStrategy.UserId));            
            return MogadeClient.Initialize(_gameKey, _secret);
        }
    }
}
