// Stand-in for Game Center behind UnityEngine.Social: keeps each leaderboard's best score in
// memory and prints the boards instead of showing them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        static readonly Dictionary<string, long> boards = new Dictionary<string, long>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            boards[board] = Math.Max(score, boards.GetValueOrDefault(board));
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            foreach (KeyValuePair<string, long> board in boards)
                Console.WriteLine("Leaderboard " + board.Key + ": best " + board.Value);
        }
    }
}
