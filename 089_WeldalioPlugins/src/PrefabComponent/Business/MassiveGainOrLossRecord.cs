using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace PrefabComponent.Business
{
    /// <summary>One minute's 大肉/大面 counts.</summary>
    public class MassiveGainOrLossPoint
    {
        /// <summary>HH:mm</summary>
        public string Time { get; set; }
        public int Gain { get; set; }
        public int Loss { get; set; }
    }

    /// <summary>
    /// The 大肉大面 counts the plug-in took, by trading day (yyyy-MM-dd) and minute: today's line, yesterday's
    /// line and the history are drawn from it. The last DayCount days are kept, in a JSON file.
    /// </summary>
    public class MassiveGainOrLossRecord
    {
        /// <summary>Days kept (the 20 trading days the market components' calendar offers).</summary>
        public const int DayCount = 20;

        public SortedDictionary<string, List<MassiveGainOrLossPoint>> Days { get; set; } = new SortedDictionary<string, List<MassiveGainOrLossPoint>>(StringComparer.Ordinal);

        /// <summary>Sets the counts of the time's minute (a later count of the same minute replaces it); the oldest days beyond DayCount go.</summary>
        public void Add(DateTime time, int gain, int loss)
        {
            string day = time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            string minute = time.ToString("HH:mm", CultureInfo.InvariantCulture);
            if (!Days.TryGetValue(day, out var points))
            {
                Days[day] = points = new List<MassiveGainOrLossPoint>();
            }
            points.RemoveAll(point => point.Time == minute);
            points.Add(new MassiveGainOrLossPoint { Time = minute, Gain = gain, Loss = loss });
            points.Sort((a, b) => string.CompareOrdinal(a.Time, b.Time));
            while (Days.Count > DayCount)
            {
                Days.Remove(Days.Keys.First());
            }
        }

        /// <summary>The latest day's points (today's, "the latest trading day"), or none.</summary>
        public IReadOnlyList<MassiveGainOrLossPoint> Latest => Days.Count > 0 ? Days.Values.Last() : new List<MassiveGainOrLossPoint>();

        /// <summary>The points of the day before the latest, or none.</summary>
        public IReadOnlyList<MassiveGainOrLossPoint> Previous => Days.Count > 1 ? Days.Values.Reverse().Skip(1).First() : new List<MassiveGainOrLossPoint>();

        public static MassiveGainOrLossRecord Load(string path)
        {
            try
            {
                return File.Exists(path) ? JsonConvert.DeserializeObject<MassiveGainOrLossRecord>(File.ReadAllText(path)) ?? new MassiveGainOrLossRecord() : new MassiveGainOrLossRecord();
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
            {
                return new MassiveGainOrLossRecord();
            }
        }

        public void Save(string path)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(this));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Weldalio.Core.Protocols.Logger.Error("MassiveGainOrLossRecord.Save: " + ex.Message);
            }
        }
    }
}
