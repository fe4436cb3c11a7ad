/*
 * Runs Program.Main end to end on files written to a fresh temporary directory, checks its console
 * text, exit code and rewritten schedule, and checks FindNextDate's month-end rule directly.
 */
using System;
using System.IO;
using System.Text.Json;
using Components;
using Xunit;

namespace ConsistencyCheck
{
	public class Tests
	{
		private static (int, string) Run(string storage, UserSettings? settings)
		{
			// Working directory and console are process-wide; xUnit runs one class's tests one at
			// a time.
			Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
			File.WriteAllText("Storage.txt", storage);
			if (settings != null)
			{
				File.WriteAllText("UserSettings.json", JsonSerializer.Serialize(settings));
			}
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			return (Program.Main(), output.ToString());
		}

		[Fact]
		public void ChecksNormalVolumesWithRepairWhenNoSettings()
		{
			(int code, string output) = Run("controller c1 d1\nvolume v1 c1 SSI_VOL_STATE_NORMAL SSI_R5 True\nvolume v2 c1 SSI_VOL_STATE_NORMAL SSI_R1 True\nvolume v3 c1 SSI_VOL_STATE_NORMAL SSI_R0 False\nvolume v4 c1 SSI_VOL_STATE_DEGRADED SSI_R5 True", null);
			// With no settings file, RAID 5 is verified with repair and RAID 1 without,
			// uninitialized v3 is initialized and degraded v4 is skipped.
			Assert.Equal("verify v1 repair=True\nverify v2 repair=False\ninitialize v3\n", output);
			Assert.Equal(0, code);
		}

		[Fact]
		public void MovesDueScheduleOnAndFailsOnUnknownController()
		{
			DateTime today = DateTime.Today;
			(int code, string output) = Run("controller c1 d1\nvolume v1 c9 SSI_VOL_STATE_NORMAL SSI_R5 True\nvolume v2 c1 SSI_VOL_STATE_NORMAL SSI_R5 True", new UserSettings { IsEnabled = true, Recurrence = 3, Frequency = 1, MonthDayFrequency = today.Day, NextSchedule = today });
			// v1 names controller c9, which has no controller line: it is skipped, v2 is still
			// verified, and the exit code is -1.
			Assert.Equal("verify v2 repair=False\n", output);
			Assert.Equal(-1, code);
			Assert.Equal(today.AddMonths(1), UserSettings.Load()!.NextSchedule);
		}

		[Fact]
		public void FindNextDateFallsBackToMonthEnd()
		{
			Assert.Equal(new DateTime(2027, 4, 30, 9, 30, 0), SchedulerSupport.FindNextDate(new DateTime(2027, 1, 15, 9, 30, 0), SchedulerRecurrence.Monthly, 3, 31));
		}
	}
}
