/*
 * Keeps the next run date of a recurring check in UserSettings.json in the working directory,
 * which UserSettings reads and SchedulerSupport rewrites after working the date out; RetryUtility
 * reruns a failing action after a pause.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace Components
{
	public static class WindowsHelpers
	{
		/// <summary>
		/// Starts nothing and ignores the name; only reports whether this process already runs
		/// elevated.
		/// </summary>
		public static bool RunApplicationAsAdministrator(string applicationName)
		{
			return Environment.IsPrivilegedProcess;
		}
	}

	public enum SchedulerRecurrence
	{
		Monthly = 3
	}

	public class UserSettings
	{
		public bool AutoRepair { get; set; }
		public bool IsEnabled { get; set; }
		public int Recurrence { get; set; }
		public int Frequency { get; set; }
		public int MonthDayFrequency { get; set; }
		public DateTime NextSchedule { get; set; }

		public static UserSettings? Load()
		{
			try
			{
				return JsonSerializer.Deserialize<UserSettings>(File.ReadAllText("UserSettings.json"));
			}
			catch
			{
				return null;
			}
		}
	}

	public static class SchedulerSupport
	{
		public static DateTime FindNextDate(DateTime start, SchedulerRecurrence recurrence, int frequency, int monthDay)
		{
			DateTime next = start.AddMonths(frequency);
			// Adds the months, then moves to monthDay clamped to that month's length: 15 January
			// plus 3 months, day 31, gives 30 April.
			return next.AddDays(Math.Min(monthDay, DateTime.DaysInMonth(next.Year, next.Month)) - next.Day);
		}

		// The Windows task scheduler is the host's and not here: the next run reads NextSchedule.
		public static void ApplySchedule(SchedulerRecurrence recurrence, int frequency, DateTime next, DayOfWeek[] days)
		{
			UserSettings settings = UserSettings.Load() ?? new UserSettings();
			settings.NextSchedule = next;
			File.WriteAllText("UserSettings.json", JsonSerializer.Serialize(settings));
		}
	}

	public static class RetryUtility
	{
		public static void Execute(Action action, TimeSpan interval, int retryCount)
		{
			// Failures before attempt retryCount sleep and retry; the failure on that attempt, or
			// the first one when retryCount is 1 or less, propagates.
			for (int attempt = 1; ; attempt++)
			{
				try
				{
					action();
					return;
				}
				catch when (attempt < retryCount)
				{
					Thread.Sleep(interval);
				}
			}
		}
	}
}
