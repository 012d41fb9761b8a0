// Stand-in for the native spatial-audio feature module, a device-side program that is not to be had.
// It runs in this process: it keeps the ids of the devices that it is given, and its pid is this
// process's id.
using System;
using System.Collections.Generic;
using Common.AudioLib;

namespace Common.Internal
{
	public static unsafe class NativeMethods
	{
		public static readonly List<int> Devices = new List<int>();

		public static bool Running { get; private set; }

		public static void Feature_Init()
		{
			Devices.Clear();
			Running = true;
		}

		public static void Feature_DeInit()
		{
			Running = false;
		}

		public static void Feature_AddDevice(sDeviceInst* pDevice)
		{
			Devices.Add(pDevice->Id);
		}

		public static void Feature_RemoveDevice(sDeviceInst* pDevice)
		{
			Devices.Remove(pDevice->Id);
		}

		public static uint Feature_GetModulePid()
		{
			return (uint)Environment.ProcessId;
		}
	}
}
