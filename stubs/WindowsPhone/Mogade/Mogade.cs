// Stand-in for the Mogade leaderboard service and its Windows Phone client: an in-process store of the
// scores a leaderboard, fewest seconds first; what the client logs is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsPhone;

namespace Mogade
{
    public class Score
    {
        internal DateTime Day;

        public string UserName { get; set; }

        public int Points { get; set; }

        public string Data { get; set; }
    }

    public class Response<T>
    {
        public bool Success { get; internal set; }

        public T Data { get; internal set; }
    }

    public class Ranks
    {
        public int Daily { get; internal set; }

        public int Overall { get; internal set; }
    }

    public class Highs
    {
        public bool Daily { get; internal set; }

        public bool Overall { get; internal set; }
    }

    public class SavedScore
    {
        public Ranks Ranks { get; internal set; }

        public Highs Highs { get; internal set; }
    }
}

namespace Mogade.WindowsPhone
{
    public enum UniqueIdStrategy
    {
        UserId
    }

    public class MogadeConfiguration
    {
        public static void Configuration(Action<MogadeConfiguration> configure)
        {
            configure(new MogadeConfiguration());
        }

        /// <summary>
        /// Chooses how the service tells users apart; the store here keeps them by user name.
        /// </summary>
        public void UsingUniqueIdStrategy(UniqueIdStrategy strategy)
        {
        }
    }

    public interface IMogadeClient
    {
        void LogApplicationStart();

        void LogError(string subject, string details);

        void SaveScore(string leaderboardId, Score score, Action<Response<SavedScore>> callback);

        void GetLeaderboard(string leaderboardId, Action<Response<List<Score>>> callback);
    }

    public class MogadeClient : IMogadeClient
    {
        private static readonly Dictionary<string, List<Score>> Leaderboards = new Dictionary<string, List<Score>>();

        public static IMogadeClient Initialize(string gameKey, string secret)
        {
            return new MogadeClient();
        }

        public void LogApplicationStart()
        {
            Engine.Print("Mogade: application start");
        }

        public void LogError(string subject, string details)
        {
            Engine.Print(String.Format("Mogade: error {0}: {1}", subject, details));
        }

        /// <summary>
        /// Keeps the score and answers the user's daily and overall rank, and whether it is the
        /// user's best of today and of all time.
        /// </summary>
        public void SaveScore(string leaderboardId, Score score, Action<Response<SavedScore>> callback)
        {
            var scores = Scores(leaderboardId);
            var mine = scores.Where(s => s.UserName == score.UserName).ToList();
            var highs = new Highs { Overall = mine.All(s => score.Points < s.Points), Daily = mine.Where(s => s.Day == DateTime.Today).All(s => score.Points < s.Points) };
            score.Day = DateTime.Today;
            scores.Add(score);
            var ranks = new Ranks { Daily = Best(scores.Where(s => s.Day == score.Day)).FindIndex(s => s.UserName == score.UserName) + 1, Overall = Best(scores).FindIndex(s => s.UserName == score.UserName) + 1 };
            callback(new Response<SavedScore> { Success = true, Data = new SavedScore { Ranks = ranks, Highs = highs } });
        }

        /// <summary>
        /// Each user's best score on the leaderboard, the best first.
        /// </summary>
        public void GetLeaderboard(string leaderboardId, Action<Response<List<Score>>> callback)
        {
            callback(new Response<List<Score>> { Success = true, Data = Best(Scores(leaderboardId)) });
        }

        private static List<Score> Scores(string leaderboardId)
        {
            List<Score> scores;
            if (!Leaderboards.TryGetValue(leaderboardId, out scores))
            {
                Leaderboards[leaderboardId] = scores = new List<Score>();
            }
            return scores;
        }

        private static List<Score> Best(IEnumerable<Score> scores)
        {
            return scores.GroupBy(s => s.UserName).Select(g => g.OrderBy(s => s.Points).First()).OrderBy(s => s.Points).ToList();
        }
    }
}
