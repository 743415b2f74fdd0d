// The console's part: deploy one package to one target.
// dotnet run --project examples/Deploy -- TARGET USER PASSWORD PACKAGE COMPONENT_INSTANCE_ID
using System;
using Torritix.OpenManage.Essentials.OOBPatch;

ExecutionObjects deployment = new ExecutionObjects();
bool deployed = deployment.DeployPackage(args[0], args[1], args[2], args[3], args[4]);
GeneralStatus status = deployment.GetStatus();
Console.WriteLine("Result: " + deployed);
Console.WriteLine("StateText: " + status.StateText);
Console.WriteLine("PercentComplete: " + status.PercentComplete);
Console.WriteLine("InstallJobID: " + deployment.InstallJobID);
Console.WriteLine("RebootJobID: " + deployment.RebootJobID);
Console.WriteLine("Log: " + WSManBase.GetLogString());
