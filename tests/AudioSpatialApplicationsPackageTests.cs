/*
 * Tests the package against the host-side stubs. Each test gets a fresh detection holding devices
 * 1 and 2, a container that holds it, and the package's registrations. The module's device list
 * and Running flag are static, so each check reads the state left by this test's setup. Dispose
 * releases the container before the package.
 */
using System;
using System.Linq;
using Common.DeviceDetection;
using Common.Internal;
using Contract.AudioLib;
using Contract.Common;
using Resolver;
using SimpleInjector;
using Xunit;

/// <summary>
/// Joins the package as the host does. The tests share the module, so they stay in this one class.
/// </summary>
public class AudioSpatialApplicationsPackageTests : IDisposable
{
	private readonly HostDeviceDetection m_Detection = new HostDeviceDetection();

	private readonly Container m_Container = new Container();

	private readonly CAudioSpatialApplicationsPackage m_Package = new CAudioSpatialApplicationsPackage();

	public AudioSpatialApplicationsPackageTests()
	{
		// The devices arrive before the package registers, so the resolver must take them from the
		// list rather than from DeviceAdded events.
		m_Detection.Arrive(1);
		m_Detection.Arrive(2);
		m_Container.RegisterInstance<IDeviceDetection>(m_Detection);
		m_Container.RegisterInstance<IThreadSafeList<ConnectedDevice>>(m_Detection);
		m_Container.Collection.Register<IDataSpatialApplicationsResolver>(new Type[0]);
		m_Package.RegisterServices(m_Container);
	}

	private IDeviceSpatialApplicationsResolver Resolve()
	{
		return m_Container.GetAllInstances<IDeviceSpatialApplicationsResolver>().Single();
	}

	[Fact]
	public void PackageStartsModuleRegistersOneResolverAndStopsModule()
	{
		Assert.True(NativeMethods.Running);
		IDeviceSpatialApplicationsResolver resolver = Resolve();
		Assert.IsType<AudioSpatialAppsResolver>(resolver);
		Assert.Same(resolver, Resolve());
		m_Package.Dispose();
		Assert.False(NativeMethods.Running);
	}

	[Fact]
	public void ResolvingHandsConnectedDevicesAndTakesModulePid()
	{
		// The resolver's Id is the module pid, which the stub reports as this process's id.
		Assert.Equal(Environment.ProcessId, Resolve().Id);
		Assert.Equal(new[] { 1, 2 }, NativeMethods.Devices);
	}

	[Fact]
	public void ArrivalAndRemovalReachModule()
	{
		Resolve();
		m_Detection.Arrive(3);
		m_Detection.Leave(1);
		// Device 1 left and 3 was added after 2, so the module's list reads 2, 3.
		Assert.Equal(new[] { 2, 3 }, NativeMethods.Devices);
		m_Container.Dispose();
		m_Detection.Arrive(4);
		// Once the container is disposed, new arrivals no longer reach the module.
		Assert.Equal(new[] { 2, 3 }, NativeMethods.Devices);
	}

	[Fact]
	public void ResolverWithoutDetectionStillHandsConnectedDevices()
	{
		new AudioSpatialAppsResolver(null, m_Detection, new IDataSpatialApplicationsResolver[0]);
		Assert.Equal(new[] { 1, 2 }, NativeMethods.Devices);
	}

	public void Dispose()
	{
		m_Container.Dispose();
		m_Package.Dispose();
	}
}
