// Part of the plain stand-in for the game's server: reads the few config rows the server side needs
// from the client's own config tables (StreamingAssets/ConfigFiles/<ConfigClass name>.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace SolriVio.GameServer
{
    public class GameConfigs
    {
        private readonly string dir;

        public GameConfigs(string dir)
        {
            this.dir = dir ?? find(Directory.GetCurrentDirectory()) ?? find(AppContext.BaseDirectory);
            Console.WriteLine("Config tables: {0}", this.dir ?? "(none found)");
        }

        private static string find(string from)
        {
            for (DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "StreamingAssets", "ConfigFiles");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        /// <summary>The rows of a config table, read fresh each time; none when the file is absent.</summary>
        public IEnumerable<JsonElement> Rows(string name)
        {
            string file = dir == null ? null : Path.Combine(dir, name + ".json");
            if (file == null || !File.Exists(file)) yield break;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                JsonElement root = doc.RootElement;
                if (root.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement row in root.EnumerateArray()) yield return row.Clone();
                }
                else
                {
                    yield return root.Clone();
                }
            }
        }

        public static int Int(JsonElement row, string property, int fallback)
        {
            JsonElement v;
            return row.TryGetProperty(property, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : fallback;
        }

        public static string Str(JsonElement row, string property)
        {
            JsonElement v;
            return row.TryGetProperty(property, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        /// <summary>A value of the first row of a table (Chat, Common, ... are one object), or the fallback.</summary>
        public int Value(string table, string property, int fallback)
        {
            foreach (JsonElement row in Rows(table))
            {
                return Int(row, property, fallback);
            }
            return fallback;
        }

        /// <summary>The Missions row whose Stage is the given one (MissionCore keys missions by Stage).</summary>
        public JsonElement? Mission(int stage)
        {
            foreach (JsonElement row in Rows("Missions"))
            {
                if (Int(row, "Stage", -1) == stage) return row;
            }
            return null;
        }

        /// <summary>The item ids of the mission's Drop, none for an unknown mission.</summary>
        public int[] Drops(int stage)
        {
            JsonElement? mission = Mission(stage);
            return mission.HasValue ? mission.Value.GetProperty("Drop").EnumerateArray().Select(d => d.GetInt32()).ToArray() : new int[0];
        }

        /// <summary>FirstStep of the mission's map (MissionCore.GetFirstStep), -1 for an unknown mission.</summary>
        public int FirstStep(int stage)
        {
            JsonElement? map = MissionMap(stage);
            return map.HasValue ? Int(map.Value, "FirstStep", -1) : -1;
        }

        /// <summary>FinalStep of the mission, else of its map; -1 for an unknown mission.</summary>
        public int FinalStep(int stage)
        {
            JsonElement? mission = Mission(stage);
            JsonElement? map = MissionMap(stage);
            int final = mission.HasValue ? Int(mission.Value, "FinalStep", -1) : -1;
            return final >= 0 || !map.HasValue ? final : Int(map.Value, "FinalStep", -1);
        }

        /// <summary>BossStep of the mission's map, -1 for an unknown mission.</summary>
        public int BossStep(int stage)
        {
            JsonElement? map = MissionMap(stage);
            return map.HasValue ? Int(map.Value, "BossStep", -1) : -1;
        }

        /// <summary>The mission's monster steps but the boss's (the count CleanUp asks for).</summary>
        public int NormalMonsterSteps(int stage)
        {
            return MonsterSteps(stage).Count(step => step != BossStep(stage));
        }

        /// <summary>MonsterSteps of the mission's map, none for an unknown mission.</summary>
        public List<int> MonsterSteps(int stage)
        {
            JsonElement? map = MissionMap(stage);
            if (!map.HasValue || !map.Value.TryGetProperty("MonsterSteps", out JsonElement steps)) return new List<int>();
            return steps.EnumerateArray().Select(step => step.GetInt32()).ToList();
        }

        private JsonElement? MissionMap(int stage)
        {
            JsonElement? mission = Mission(stage);
            string mapName = mission.HasValue ? Str(mission.Value, "MapName") : null;
            foreach (JsonElement row in Rows("MissionMaps"))
            {
                if (mapName != null && Str(row, "MapName") == mapName) return row;
            }
            return null;
        }
    }
}
