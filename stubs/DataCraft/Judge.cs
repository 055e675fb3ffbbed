// Stand-in for the DataCraft server's teacher side (the game has no screen for it): a teacher judges a user's latest
// round on the server stand-in's folder (the same DATACRAFT_DATA_PATH / ENGINE_DATA_PATH settings as the Player), while
// the Player runs or between runs:
//   dotnet run --project stubs/DataCraft -- judge USER SCORE [LESSON]
using System;
using Telrevia.DataCraft.Unity.Api;

namespace Telrevia.DataCraft.StandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3 || args[0] != "judge" || !int.TryParse(args[2], out int score))
            {
                Console.Error.WriteLine("usage: judge USER SCORE [LESSON]");
                return 1;
            }
            try
            {
                string round = DataCraftServer.Do_JudgeLatestRound(args[1], score, args.Length > 3 ? args[3] : null);
                Console.WriteLine($"[DataCraft] {args[1]}'s round {round} judged: {score}");
                return 0;
            }
            catch (Exception e) when (e is DataCraftRefusedException || e is DataCraftConnectionException)
            {
                Console.Error.WriteLine("[DataCraft] " + e.Message);
                return 1;
            }
        }
    }
}
