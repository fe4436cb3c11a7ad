// Plain stand-in for the RAID driver, which these machines lack: fed from Storage.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SSI_Managed;
using Guid = SSI_Managed.Guid;

namespace SSI_Managed
{
	public record struct Guid(string Id);

	public enum ssi_volume_state
	{
		SSI_VOL_STATE_NORMAL, SSI_VOL_STATE_DEGRADED
	}

	public enum ssi_raid_level
	{
		SSI_R0, SSI_R1, SSI_R5
	}
}

namespace Components
{
	public class Controller
	{
	}

	public record Volume(Guid ControllerId, ssi_volume_state State, ssi_raid_level RaidLevel, bool Initialized);

	public class StorageManagementBase
	{
		public Dictionary<string, Controller> Controllers { get; } = new();
		public Dictionary<Guid, string> ControllerGuidToDeviceId { get; } = new();
		public Dictionary<Guid, Volume> Volumes { get; } = new();

		public void SetAllControllersInfo()
		{
			foreach (string[] item in Read("controller"))
			{
				Controllers[item[2]] = new Controller();
				ControllerGuidToDeviceId[new Guid(item[1])] = item[2];
			}
		}

		public void SetAllVolumesInfo()
		{
			foreach (string[] item in Read("volume"))
			{
				Volumes[new Guid(item[1])] = new Volume(new Guid(item[2]), Enum.Parse<ssi_volume_state>(item[3]), Enum.Parse<ssi_raid_level>(item[4]), bool.Parse(item[5]));
			}
		}

		public void VerifyVolume(ref Controller controller, ref Guid volumeId, bool repair)
		{
			Console.WriteLine($"verify {volumeId.Id} repair={repair}");
		}

		public void InitializeVolume(ref Controller controller, ref Guid volumeId)
		{
			Console.WriteLine($"initialize {volumeId.Id}");
		}

		private static IEnumerable<string[]> Read(string kind)
		{
			return File.ReadAllLines("Storage.txt").Select(line => line.Split(' ')).Where(item => item[0] == kind);
		}
	}
}
