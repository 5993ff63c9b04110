// Stands in for the game's online server: an in-process store of each user's saved items
// (account, rosters, achievements), leaderboard records and announcements. It answers with what
// was put in, nothing canned. JSON text in and out.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class GameServer
{
    private static readonly Dictionary<string, string> items = new Dictionary<string, string>();
    private static readonly Dictionary<string, Dictionary<string, JObject>> boards = new Dictionary<string, Dictionary<string, JObject>>();
    private static readonly List<string> announcements = new List<string>();

    /// <summary>
    /// The user's stored item, or null when there is none.
    /// </summary>
    public static string Load(string userId, string item)
    {
        string json;
        return items.TryGetValue(userId + "/" + item, out json) ? json : null;
    }

    public static void Save(string userId, string item, string json) { items[userId + "/" + item] = json; }

    /// <summary>
    /// A record replaces the one with the same UserID, Offense and PosID on that board.
    /// </summary>
    public static void PostRecord(string board, string json)
    {
        JObject record = JObject.Parse(json);
        if (!boards.ContainsKey(board))
            boards[board] = new Dictionary<string, JObject>();
        boards[board][record["UserID"] + "/" + record["Offense"] + "/" + record["PosID"]] = record;
    }

    /// <summary>
    /// The board's records as a JSON array, the highest value of field first.
    /// </summary>
    public static string GetLeaderboard(string board, string field)
    {
        IEnumerable<JObject> records = boards.ContainsKey(board) ? boards[board].Values : Enumerable.Empty<JObject>();
        return new JArray(records.OrderByDescending(r => (double)r[field])).ToString(Formatting.None);
    }

    public static void AddAnnouncement(string message) { announcements.Add(message); }

    /// <summary>
    /// The messages as a JSON array of { uID, Message }, or null when there are none.
    /// </summary>
    public static string GetAnnouncements()
    {
        if (announcements.Count == 0)
            return null;
        return JsonConvert.SerializeObject(announcements.Select((m, i) => new { uID = i + 1, Message = m }));
    }

    public static void Reset()
    {
        items.Clear();
        boards.Clear();
        announcements.Clear();
    }
}
