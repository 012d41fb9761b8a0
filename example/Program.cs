// Does the host's part: connects the device ids given as arguments, builds the container, loads the
// package, then reads +ID (device ID arrives) or -ID (it leaves) a line at a time.
using System;
using Common.DeviceDetection;
using Common.Internal;
using Contract.AudioLib;
using Contract.Common;
using Resolver;
using SimpleInjector;

HostDeviceDetection detection = new HostDeviceDetection();
foreach (string arg in args)
{
	detection.Arrive(int.Parse(arg));
}
Container container = new Container();
container.RegisterInstance<IDeviceDetection>(detection);
container.RegisterInstance<IThreadSafeList<ConnectedDevice>>(detection);
container.Collection.Register<IDataSpatialApplicationsResolver>(new Type[0]);
CAudioSpatialApplicationsPackage package = new CAudioSpatialApplicationsPackage();
package.RegisterServices(container);
foreach (IDeviceSpatialApplicationsResolver resolver in container.GetAllInstances<IDeviceSpatialApplicationsResolver>())
{
	Console.WriteLine("resolver id: " + resolver.Id);
}
Console.WriteLine("module devices: " + string.Join(",", NativeMethods.Devices));
string line;
while ((line = Console.ReadLine()) != null)
{
	int id = int.Parse(line.Substring(1));
	if (line.StartsWith("+"))
	{
		detection.Arrive(id);
	}
	else
	{
		detection.Leave(id);
	}
	Console.WriteLine("module devices: " + string.Join(",", NativeMethods.Devices));
}
container.Dispose();
package.Dispose();
Console.WriteLine("module running: " + NativeMethods.Running);
