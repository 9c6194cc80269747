using System.Collections.Concurrent;
using System.Diagnostics;

namespace NorleZo.Common.Diagnostics
{
	/// <summary>
	/// Static timing registry keyed by counter id. A run goes Start, then Set/Add counts per label,
	/// then Stop, then Clear, which folds the run into running averages. Every stored value is in
	/// Stopwatch ticks, not milliseconds.
	/// </summary>
	public static class PerformanceCounter
	{
		#region Fields

		/// <summary>
		/// Stores Stopwatches per performance counter identifier.
		/// </summary>
		static readonly ConcurrentDictionary<string, Stopwatch> Stopwatches = new ConcurrentDictionary<string, Stopwatch>();

		/// <summary>
		/// Stores overall Stopwatches per performance counter identifier.
		/// </summary>
		static readonly ConcurrentDictionary<string, Stopwatch> OverallWatches = new ConcurrentDictionary<string, Stopwatch>();

		/// <summary>
		/// Stores performance counts per label and milliseconds
		/// </summary>
		static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, long>> PerformanceCounters = new ConcurrentDictionary<string, ConcurrentDictionary<string, long>>();

		/// <summary>
		/// Stores optional group keys
		/// </summary>
		static readonly ConcurrentDictionary<string, string> GroupKeys = new ConcurrentDictionary<string, string>();

		/// <summary>
		/// Per-counter running averages. This holds the label averages plus the reserved keys
		/// COUNTER, OVERALL and STARTTIME. It outlives Clear and is only dropped by
		/// ClearAverageData or RemovePerformanceCounter.
		/// </summary>
		static readonly ConcurrentDictionary<
				string,
				ConcurrentDictionary<string, long>
			> AverageDataDictionary = new ConcurrentDictionary<string, ConcurrentDictionary<string, long>>();

		/// <summary>
		/// Reserved keys share a namespace with user labels, so a label spelled the same would
		/// collide with them.
		/// </summary>
		private const string COUNTER = "#counter#";
		private const string OVERALL = "#overall";
		private const string STARTTIME = "#startTimeUtcUnix#";

		#endregion Fields

		#region Events

		public delegate void AverageDataUpdateEventHandler(string performanceCounterId, ConcurrentDictionary<string, long> data);

		/// <summary>
		/// Event for when the average data is updated for a specific counter.
		/// </summary>
		public static event AverageDataUpdateEventHandler AverageDataUpdateEvent;

		#endregion Events

		#region Methods

		/// <summary>
		/// Starts or restarts a performance counter
		/// </summary>
		/// <param name="performanceCounterId"></param>
		public static void StartPerformanceCounter(string performanceCounterId, string groupKey = "")
		{
			// A null or empty id is ignored everywhere instead of throwing.
			if (string.IsNullOrEmpty(performanceCounterId)) { return; }

			//If exists, clear the performance counter and start a new one
			if (Stopwatches.ContainsKey(performanceCounterId)) { ClearPerformanceCounter(performanceCounterId, true); }

			//Create performance structures
			Stopwatches.GetOrAdd(performanceCounterId, new Stopwatch());
			OverallWatches.GetOrAdd(performanceCounterId, new Stopwatch());

			//Apply group key if found in input
			if (!string.IsNullOrEmpty(groupKey)) { GroupKeys.GetOrAdd(performanceCounterId, groupKey); }

			//Add blank dictionary
			PerformanceCounters.GetOrAdd(performanceCounterId, new ConcurrentDictionary<string, long>());

			//Add average data dictionary if it has not been logged before
			var averageData = AverageDataDictionary.GetOrAdd(performanceCounterId, new ConcurrentDictionary<string, long>());
			// The start time is recorded once per average series, in local-clock Unix seconds.
			// Restarting a counter does not reset it.
			if (!averageData.ContainsKey(STARTTIME)) { averageData.GetOrAdd(STARTTIME, DateTimeOffset.Now.ToUnixTimeSeconds()); }

			//Start performance counter
			Stopwatches[performanceCounterId].Start();
			// Both watches start together, so the overall time covers all per-label segments.
			OverallWatches[performanceCounterId].Start();
		}

		/// <summary>
		/// Clears a performance counter
		/// </summary>
		/// <param name="performanceCounterId"></param>
		public static void ClearPerformanceCounter(string performanceCounterId, bool createNoAverageData = false)
		{
			if (string.IsNullOrEmpty(performanceCounterId)) { return; }

			//Clear performance structures
			if (Stopwatches.ContainsKey(performanceCounterId)) { Stopwatches.TryRemove(performanceCounterId, out _); }

			// The removed overall watch and counters are captured because the average update below
			// needs them after they leave the live dictionaries.
			Stopwatch? overallWatch = null;
			if (OverallWatches.ContainsKey(performanceCounterId)) { OverallWatches.TryRemove(performanceCounterId, out overallWatch); }

			ConcurrentDictionary<string, long>? counters = null;
			if (PerformanceCounters.ContainsKey(performanceCounterId)) { PerformanceCounters.TryRemove(performanceCounterId, out counters); }

			if (GroupKeys.ContainsKey(performanceCounterId)) { GroupKeys.TryRemove(performanceCounterId, out _); }

			#region Average
			// Averages are only updated for a counter that was actually started. Clearing an
			// unknown id just removes nothing.
			if (!createNoAverageData
				&& AverageDataDictionary.ContainsKey(performanceCounterId)
				&& overallWatch is not null
				&& counters is not null)
			{
				var averageData = AverageDataDictionary[performanceCounterId];

				//Update counter
				long counter = 1;
				// The stored value is the number of runs before this one. The first fold seeds
				// every value directly and stores 1.
				if (averageData.ContainsKey(COUNTER))
				{
					counter = averageData[COUNTER];
					averageData[COUNTER] = counter + 1;
				}
				else
				{
					_ = averageData.GetOrAdd(COUNTER, counter);
				}

				//Update Overall
				if (averageData.ContainsKey(OVERALL))
				{
					// This is an incremental mean. With a stored average of 100 after 2 runs and a
					// new value of 130, the result is (100*2+130)/3 = 110. Integer division
					// truncates.
					averageData[OVERALL] = ((averageData[OVERALL] * counter) + overallWatch.ElapsedTicks) / (counter + 1);
				}
				else
				{
					_ = averageData.GetOrAdd(OVERALL, overallWatch.ElapsedTicks);
				}

				//Update other keys (keys that do not exist any more count as zero)
				foreach (var key in averageData.Keys.Where(w => w != OVERALL && w != COUNTER && w != STARTTIME))
				{
					// A label missing from this run counts as 0 and pulls its average down.
					averageData[key] = ((averageData[key] * counter) + (counters.ContainsKey(key) ? counters[key] : 0)) / (counter + 1);
				}

				//Add new performance counters to average data
				foreach (var key in counters.Keys)
				{
					// A label first seen in a later run is stored as its raw value, not averaged
					// over earlier runs.
					if (!averageData.ContainsKey(key))
					{
						_ = averageData.GetOrAdd(key, counters[key]);
					}
				}

				// The handler receives the live dictionary, not a copy.
				AverageDataUpdateEvent?.Invoke(performanceCounterId, averageData);
			}
			#endregion
		}

		/// <summary>
		/// Sets a performance count and resets counter
		/// </summary>
		/// <param name="performanceCounterId">The name of the performance counter</param>
		/// <param name="label">The label of the performance count (i.e. Execution)</param>
		public static void SetPerformanceCount(string performanceCounterId, string label)
		{
			if (string.IsNullOrEmpty(performanceCounterId)) { return; }
			if (string.IsNullOrEmpty(label)) { return; }

			if (!Stopwatches.ContainsKey(performanceCounterId)) { return; }

			var elapsedTicks = Stopwatches[performanceCounterId].ElapsedTicks;

			//If the performance counter id does not exist, only restart the counter
			if (!PerformanceCounters.ContainsKey(performanceCounterId))
			{
				Stopwatches[performanceCounterId].Restart();
				return;
			}

			//If the label does not exist, add the label and the performance counter
			PerformanceCounters[performanceCounterId].TryAdd(label, elapsedTicks);

			//Restart performance counter
			Stopwatches[performanceCounterId].Restart();
		}

		/// <summary>
		/// Adds to a performance count and resets counter
		/// </summary>
		/// <param name="performanceCounterId">The name of the performance counter</param>
		/// <param name="label">The label of the performance count (i.e. Execution)</param>
		public static void AddPerformanceCount(string performanceCounterId, string label)
		{
			if (string.IsNullOrEmpty(performanceCounterId)) { return; }
			if (string.IsNullOrEmpty(label)) { return; }

			if (!Stopwatches.ContainsKey(performanceCounterId)) { return; }

			var elapsedTicks = Stopwatches[performanceCounterId].ElapsedTicks;

			//If the performance counter id does not exist, only restart the counter
			if (!PerformanceCounters.ContainsKey(performanceCounterId))
			{
				Stopwatches[performanceCounterId].Restart();
				return;
			}

			//If the label exists, add to its value, otherwise add the label and the performance counter
			if (PerformanceCounters[performanceCounterId].ContainsKey(label))
			{
				// This read-modify-write is not atomic, so concurrent Adds on the same label can
				// lose time.
				var value = PerformanceCounters[performanceCounterId][label];
				PerformanceCounters[performanceCounterId][label] = value + (elapsedTicks);
			}
			else
			{
				PerformanceCounters[performanceCounterId].TryAdd(label, elapsedTicks);
			}

			//Restart performance counter
			Stopwatches[performanceCounterId].Restart();
		}

		/// <summary>
		/// Stops a performance counter
		/// </summary>
		/// <param name="performanceCounterId"></param>
		public static void StopPerformanceCounter(string performanceCounterId)
		{
			if (string.IsNullOrEmpty(performanceCounterId)) { return; }

			//Stop performance structures
			if (Stopwatches.ContainsKey(performanceCounterId)) { Stopwatches[performanceCounterId].Stop(); }
			if (OverallWatches.ContainsKey(performanceCounterId)) { OverallWatches[performanceCounterId].Stop(); }
		}

		/// <summary>
		/// Gets the trace log for a performance counter
		/// </summary>
		/// <param name="performanceCounterId"></param>
		/// <returns></returns>
		public static string GetTraceLog(string performanceCounterId)
		{
			if (string.IsNullOrEmpty(performanceCounterId)) { return string.Empty; }

			if (PerformanceCounters.ContainsKey(performanceCounterId))
			{
				var counts = PerformanceCounters[performanceCounterId].ToArray();

				var overall = string.Empty;
				if (OverallWatches.ContainsKey(performanceCounterId))
				{
					// Ticks are converted to whole milliseconds: ticks*1000/Frequency. At
					// 10,000,000 Hz, 25,000,000 ticks gives 2500ms. Fractions are truncated.
					overall = $"Overall:{(OverallWatches[performanceCounterId].ElapsedTicks * 1000) / Stopwatch.Frequency}ms,";
				}

				var groupKey = "";
				if (GroupKeys.ContainsKey(performanceCounterId)) { groupKey = GroupKeys[performanceCounterId] + ";"; }

				return $"{groupKey}{performanceCounterId};{overall}{string.Join(",", counts.OrderBy(o => o.Key).Select(s => $"{s.Key}:{(s.Value * 1000) / Stopwatch.Frequency}ms"))}";
			}

			return string.Empty;
		}

		/// <summary>
		/// With a null or empty id, this wipes the averages of every counter.
		/// </summary>
		public static void ClearAverageData(string? performanceCounterId = null)
		{
			if (string.IsNullOrEmpty(performanceCounterId))
			{
				AverageDataDictionary.Clear();
				return;
			}

			if (AverageDataDictionary.ContainsKey(performanceCounterId))
			{
				AverageDataDictionary.TryRemove(performanceCounterId, out _);
			}
		}

		/// <summary>
		/// Gets the average trace log for a performance counter
		/// </summary>
		/// <param name="performanceCounterId"></param>
		/// <returns></returns>
		public static string GetAverageTraceLog(string performanceCounterId)
		{
			if (string.IsNullOrEmpty(performanceCounterId)) { return string.Empty; }

			if (AverageDataDictionary.ContainsKey(performanceCounterId))
			{
				var counts = AverageDataDictionary[performanceCounterId]
					.Where(w => w.Key != OVERALL && w.Key != COUNTER && w.Key != STARTTIME).ToArray();

				var overall = string.Empty;
				if (AverageDataDictionary[performanceCounterId].ContainsKey(OVERALL))
				{
					overall = $"Overall:{(AverageDataDictionary[performanceCounterId][OVERALL] * 1000) / Stopwatch.Frequency}ms,";
				}

				var counter = string.Empty;
				if (AverageDataDictionary[performanceCounterId].ContainsKey(COUNTER))
				{
					counter = $"Counter:{AverageDataDictionary[performanceCounterId][COUNTER]},";
				}

				// Unlike GetTraceLog, this omits the group key and leaves labels unsorted.
				return $"{performanceCounterId};{overall}{counter}{string.Join(",",
					counts.Select(s => $"{s.Key}:{(s.Value * 1000) / Stopwatch.Frequency}ms"))}";
			}

			return string.Empty;
		}

		/// <summary>
		/// Gets a list of all performance counters stored in the tracking.
		/// </summary>
		public static List<string> GetPerformanceCounterIds()
		{
			// The ids listed come from average data, so they include counters that are cleared but
			// still have averages.
			return AverageDataDictionary.Keys.ToList();
		}

		/// <summary>
		/// Checks if a performance counter exists.
		/// </summary>
		public static bool PerformanceCounterExists(string performanceCounterId)
		{
			if (string.IsNullOrEmpty(performanceCounterId)) { return false; }

			return AverageDataDictionary.ContainsKey(performanceCounterId);
		}

		/// <summary>
		/// Removes a performance counter from the tracking.
		/// </summary>
		/// <param name="performanceCounterId">The identifier of the performance counter to remove.</param>
		public static void RemovePerformanceCounter(string performanceCounterId)
		{
			if (string.IsNullOrEmpty(performanceCounterId)) { return; }

			if (AverageDataDictionary.ContainsKey(performanceCounterId))
			{
				AverageDataDictionary.TryRemove(performanceCounterId, out _);
			}
		}

		/// <summary>
		/// Gets the average data for a performance counter.
		/// </summary>
		public static AverageData? GetAverageData(string performanceCounterId)
		{
			if (string.IsNullOrEmpty(performanceCounterId)) { return null; }

			if (!AverageDataDictionary.ContainsKey(performanceCounterId)) { return null; }

			// Values are converted to milliseconds. A missing reserved key yields -1, or MinValue
			// for the start time.
			return new AverageData
			{
				Data = AverageDataDictionary[performanceCounterId].Where(w => w.Key != COUNTER && w.Key != OVERALL && w.Key != STARTTIME)
					.ToDictionary(f => f.Key, x => (x.Value * 1000) / Stopwatch.Frequency),
				OverallTime = AverageDataDictionary[performanceCounterId].ContainsKey(OVERALL)
					? AverageDataDictionary[performanceCounterId][OVERALL] * 1000 / Stopwatch.Frequency
							: -1,
				PerformanceCounterId = performanceCounterId,
				PerformancePoints = AverageDataDictionary[performanceCounterId].ContainsKey(COUNTER)
					? AverageDataDictionary[performanceCounterId][COUNTER]
					: -1,
				StartTimeUnix = AverageDataDictionary[performanceCounterId].ContainsKey(STARTTIME)
					? AverageDataDictionary[performanceCounterId][STARTTIME]
					: -1,
				StartTimeUtc = AverageDataDictionary[performanceCounterId].ContainsKey(STARTTIME)
					? DateTimeOffset.FromUnixTimeSeconds(AverageDataDictionary[performanceCounterId][STARTTIME])
					: DateTimeOffset.MinValue
			};
		}

		public class AverageData
		{
			public string PerformanceCounterId { get; set; }
			public DateTimeOffset StartTimeUtc { get; set; }
			public long StartTimeUnix { get; set; }
			public long OverallTime { get; set; }
			public long PerformancePoints { get; set; }
			public Dictionary<string, long> Data { get; set; }
		}
		#endregion Methods
	}
}
