// Stand-in for the host program's contract assemblies and its device detection, which are not to be
// had: only the members that the package, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Common.AudioLib;
using Contract.Common;
using SimpleInjector;

namespace SimpleInjector.Packaging
{
	public interface IPackage
	{
		void RegisterServices(Container container);
	}
}

namespace Contract.Common
{
	public class Device
	{
		public int Id;
	}

	public interface IThreadSafeList<T>
	{
		IEnumerable<T> List { get; }
	}
}

namespace Contract.AudioLib
{
	public class SpatialApplications
	{
	}

	public interface IDataSpatialApplicationsResolver
	{
		int Id { get; }
	}

	public interface IDeviceSpatialApplicationsResolver : IDataSpatialApplicationsResolver
	{
	}
}

namespace Common.AudioLib
{
	public struct sDeviceInst
	{
		public int Id;
	}
}

namespace RSy3_ManagedCommon
{
	/// <summary>
	/// Copies a device into an sDeviceInst in unmanaged memory, valid until Dispose frees it.
	/// </summary>
	public class CDeviceInstM : IDisposable
	{
		private IntPtr m_pDeviceInst;

		public CDeviceInstM(Device device)
		{
			m_pDeviceInst = Marshal.AllocHGlobal(Marshal.SizeOf<sDeviceInst>());
			Marshal.StructureToPtr(new sDeviceInst { Id = device.Id }, m_pDeviceInst, false);
		}

		public IntPtr DeviceInst()
		{
			return m_pDeviceInst;
		}

		public void Dispose()
		{
			Marshal.FreeHGlobal(m_pDeviceInst);
			m_pDeviceInst = IntPtr.Zero;
		}
	}
}

namespace Common.DeviceDetection
{
	public class DeviceDetection_EventArgs
	{
		public Device Device;
	}

	public class ConnectedDevice
	{
		public Device Device;
	}

	public interface IDeviceDetection
	{
		event Action<DeviceDetection_EventArgs> DeviceAdded;

		event Action<DeviceDetection_EventArgs> DeviceRemoved;
	}

	/// <summary>
	/// The host's device detection: told that a device arrives or leaves, it updates its list of
	/// connected devices and raises the event.
	/// </summary>
	public class HostDeviceDetection : IDeviceDetection, IThreadSafeList<ConnectedDevice>
	{
		private readonly List<ConnectedDevice> m_Devices = new List<ConnectedDevice>();

		public event Action<DeviceDetection_EventArgs> DeviceAdded;

		public event Action<DeviceDetection_EventArgs> DeviceRemoved;

		public IEnumerable<ConnectedDevice> List
		{
			get
			{
				return m_Devices;
			}
		}

		public void Arrive(int id)
		{
			Device device = new Device { Id = id };
			m_Devices.Add(new ConnectedDevice { Device = device });
			DeviceAdded?.Invoke(new DeviceDetection_EventArgs { Device = device });
		}

		public void Leave(int id)
		{
			if (m_Devices.RemoveAll(c => c.Device.Id == id) > 0)
			{
				DeviceRemoved?.Invoke(new DeviceDetection_EventArgs { Device = new Device { Id = id } });
			}
		}
	}
}
