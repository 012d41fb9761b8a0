/*
 * Keeps a native feature module told which audio devices are present. The package starts the
 * module when it is built, registers AudioSpatialAppsResolver as a singleton in the container's
 * collection of spatial-application resolvers, and stops the module in Dispose(true). The resolver
 * adds every device already connected when it is built, then passes detection add and remove
 * events on to the module. Each device is wrapped in a short-lived CDeviceInstM whose native
 * pointer is handed over. The resolver's spatial-mode, state and item methods all return false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Common.AudioLib;
using Common.DeviceDetection;
using Contract.AudioLib;
using Contract.Common;
using RSy3_ManagedCommon;
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;
using Common.Internal;

namespace Resolver
{
	public class CAudioSpatialApplicationsPackage : IPackage, IDisposable
	{
		public CAudioSpatialApplicationsPackage()
		{
			// The module starts here, so it is running before the container can resolve the
			// resolver that adds devices to it.
			NativeMethods.Feature_Init();
		}

		public virtual void RegisterServices(Container container)
		{
			// AppendToCollection lets other resolvers of this interface sit beside this one. As a
			// singleton, the resolver subscribes to detection events and lists devices only once.
			container.AppendToCollection(typeof(IDeviceSpatialApplicationsResolver), Lifestyle.Singleton.CreateRegistration<AudioSpatialAppsResolver>(container));
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Feature_DeInit runs only through Dispose(), never when disposing is false.
				NativeMethods.Feature_DeInit();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class AudioSpatialAppsResolver : IDeviceSpatialApplicationsResolver, IDisposable
	{
		private int m_Id;

		private IDeviceDetection m_Detection;

		private IDataSpatialApplicationsResolver m_pWsSpAppDataResolver;

		public unsafe AudioSpatialAppsResolver(IDeviceDetection detection, IThreadSafeList<ConnectedDevice> devices, IEnumerable<IDataSpatialApplicationsResolver> pWsSpAppDataResolvers)
		{
			m_Detection = detection;
			// With a null detection, the resolver knows only the devices present at construction.
			if (detection != null)
			{
				detection.DeviceAdded += DeviceAdded;
				detection.DeviceRemoved += DeviceRemoved;
			}
			foreach (ConnectedDevice connectedDevice in devices.List)
			{
				CDeviceInstM cDeviceInstM = null;
				CDeviceInstM cDeviceInstM2 = new CDeviceInstM(connectedDevice.Device);
				bool flag = false;
				// If Feature_AddDevice throws, flag stays false, the finally disposes the wrapper
				// and the exception leaves the constructor. Otherwise the wrapper is disposed
				// after the try, so each wrapper is disposed once.
				try
				{
					cDeviceInstM = cDeviceInstM2;
					NativeMethods.Feature_AddDevice((sDeviceInst*)((void*)cDeviceInstM.DeviceInst()));
					flag = true;
				}
				finally
				{
					if (!flag && cDeviceInstM2 != null)
					{
						cDeviceInstM2.Dispose();
					}
				}
				cDeviceInstM.Dispose();
			}
			foreach (IDataSpatialApplicationsResolver resolver in pWsSpAppDataResolvers)
			{
				// If several resolvers report Id 0, the last one in the sequence is kept.
				if (resolver.Id == 0)
				{
					m_pWsSpAppDataResolver = resolver;
				}
			}
			// Setting through the virtual property lets a subclass setter see the module's id.
			Id = (int)NativeMethods.Feature_GetModulePid();
		}

		public virtual unsafe void DeviceAdded(DeviceDetection_EventArgs args)
		{
			CDeviceInstM cDeviceInstM = null;
			CDeviceInstM cDeviceInstM2 = new CDeviceInstM(args.Device);
			bool flag = false;
			try
			{
				cDeviceInstM = cDeviceInstM2;
				NativeMethods.Feature_AddDevice((sDeviceInst*)((void*)cDeviceInstM.DeviceInst()));
				flag = true;
			}
			finally
			{
				if (!flag && cDeviceInstM2 != null)
				{
					cDeviceInstM2.Dispose();
				}
			}
			cDeviceInstM.Dispose();
		}

		public virtual unsafe void DeviceRemoved(DeviceDetection_EventArgs args)
		{
			CDeviceInstM cDeviceInstM = null;
			CDeviceInstM cDeviceInstM2 = new CDeviceInstM(args.Device);
			bool flag = false;
			try
			{
				cDeviceInstM = cDeviceInstM2;
				NativeMethods.Feature_RemoveDevice((sDeviceInst*)((void*)cDeviceInstM.DeviceInst()));
				flag = true;
			}
			finally
			{
				if (!flag && cDeviceInstM2 != null)
				{
					cDeviceInstM2.Dispose();
				}
			}
			cDeviceInstM.Dispose();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SetSpatialMode(Device pDevice, string Mode)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SetSpatialState(Device pDevice, uint State)
		{
			return false;
		}

		public virtual int Id
		{
			get
			{
				return m_Id;
			}
			set
			{
				m_Id = value;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Add(ref SpatialApplications rpItem)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Delete(SpatialApplications pItem)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Get(ref SpatialApplications rpItem)
		{
			return false;
		}

		/// <summary>
		/// Unsubscribes from device events; the package stops the native module.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// This checks for null just as the constructor does, so it unsubscribes only where it
			// subscribed.
			if (disposing && m_Detection != null)
			{
				m_Detection.DeviceAdded -= DeviceAdded;
				m_Detection.DeviceRemoved -= DeviceRemoved;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
