/*
 * Detects unclean exits by keeping a marker file in save storage for the current app phase and
 * deleting it when that phase ends normally. At start-up, markers left by earlier runs are counted
 * per phase and removed, and those counts are what crashCount, failedStarts and RegularShutdown
 * report. StartUp must run first, since it sets enabled and allocates counters. The lifecycle
 * hooks then move between Startup, GamePlay and Sleep through StartPhase.
 */
using System.IO;
using System.Linq;

namespace RPG
{
	public static class ShutDownDetect
	{
		public static int failedStarts { get { return counters[(int)CrashPhase.Startup]; } }
		public static int crashCount(CrashPhase phase) { return counters[(int)phase]; }
		private static int crashCount() { return counters.Sum(); }

		private static int[] counters;

		private static CrashPhase currentPhase;
		private static CrashPhase lastPhase;

		public static bool enabled;

		public static void StartUp()
		{
			enabled = Constants.FileAccessPermitted;
			if (!enabled) return;
			readCounters();
			StartPhase(CrashPhase.Startup);
		}

		/// <summary>
		/// For each phase, deletes markers from index 00 upward until one is missing. Leftover
		/// GamePlay_00 and GamePlay_01 give a GamePlay count of 2, and the next GamePlay marker is
		/// then GamePlay_02.
		/// </summary>
		private static void readCounters()
		{
			if (!enabled) return;
			if (counters != null)
				return;
			counters = new int[6];
			CrashPhase[] phases = new CrashPhase[] { CrashPhase.None, CrashPhase.Startup, CrashPhase.GamePlay, CrashPhase.Sleep };
			foreach (var phase in phases)
			{
				try
				{
					var marker = markerPath(phase, counters[(int)phase]);
					while (FileTools.Saves.FileExists(marker))
					{
						FileTools.Saves.DeleteFile(marker);
						counters[(int)phase]++;
						marker = markerPath(phase, counters[(int)phase]);
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Leaves a marker behind and raises the count, as a phase that never ended would.
		/// </summary>
		public static void EmulateCrash(CrashPhase phase)
		{
			if (!enabled) return;
			try
			{
				CreateMarker(phase, counters[(int)phase]);
			}
			catch { }
			counters[(int)phase]++;
		}

		public static void LoadingCompleted()
		{
			StartPhase(CrashPhase.GamePlay);
		}

		public static bool RegularShutdown
		{
			get
			{
				return crashCount(CrashPhase.GamePlay) + crashCount(CrashPhase.Startup) == 0;
			}
		}

		/// <summary>
		/// Markers are kept while still in Startup, so quitting during start-up is counted as a
		/// failed start on the next run.
		/// </summary>
		public static void Exiting()
		{
			if (currentPhase != CrashPhase.Startup)
				DeleteMarkers(currentPhase);
		}

		/// <summary>
		/// Returns to the phase that was active before Deactivating switched to Sleep.
		/// </summary>
		public static void Activating()
		{
			if (lastPhase != CrashPhase.None)
				StartPhase(lastPhase);
		}

		public static void Deactivating()
		{
			if (currentPhase != CrashPhase.Startup)
				StartPhase(CrashPhase.Sleep);
		}

		/// <summary>
		/// Ending the previous phase deletes its markers before the new phase's marker is created
		/// at that phase's current count.
		/// </summary>
		private static void StartPhase(CrashPhase phase)
		{
			if (!enabled) return;
			if (currentPhase == phase)
				return;
			lastPhase = currentPhase;
			if (lastPhase != CrashPhase.None)
				DeleteMarkers(lastPhase);
			currentPhase = phase;
			CreateMarker(phase, counters[(int)phase]);
		}

		private static void CreateMarker(CrashPhase phase, int counter)
		{
			if (!enabled) return;
			try { FileTools.Saves.CreateFile(markerPath(phase, counter)).Dispose(); }
			catch (System.Exception ex) { InsightsPool.AddMessage(new System.Exception("INFORMATION : Catched the inner exception from a method aimed at pinpointning the System.IO.DirectoryNotFoundException: Could not find a part of the path \"/sdcard/Data/Doom and Destiny Advanced/Saves/GamePlay_00.mrk\". error", ex)); }
		}

		private static string markerPath(CrashPhase phase, int counter)
		{
			return string.Format("{0}_{1:00}.mrk", phase, counter);
		}

		private static void DeleteMarkers(CrashPhase phase)
		{
			if (!enabled) return;
			int counter = 0;
			try
			{
				// The phase's marker was made at its counter, so deletion runs up to there.
				while (counter <= counters[(int)phase])
				{
					FileTools.Saves.DeleteFile(markerPath(phase, counter));
					counter++;
				}
			}
			catch { }
		}
	}
}
