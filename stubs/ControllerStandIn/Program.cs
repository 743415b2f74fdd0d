// Starts the stand-in of the server's management controller:
// dotnet run --project stubs/ControllerStandIn -- ADDRESS USER PASSWORD
using System;
using Microsoft.Extensions.Hosting;

Console.WriteLine("Controller stand-in at https://{0}/wsman", args[0]);
ControllerStandIn.Controller.Start(args[0], args[1], args[2]).WaitForShutdown();
