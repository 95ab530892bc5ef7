// The stand-in monitoring service (stubs/MonitoringService): a plain stand-in for the monitoring server,
// which talks to the production machines. It answers from a plant file and publishes data files on command.
using System;
using System.Linq;

using Cyretix.As.Oib.Common.Utilities;

namespace MonitoringService
{
    public static class Program
    {
        private const string Commands = "Commands: publish FILE..., quit";

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: mono MonitoringService.exe PLANT-FILE");
                return 2;
            }

            Plant plant = Plant.Load(args[0]);
            using (var service = new StandInService(
                plant,
                EndpointHelper.GetAppSettingString("MonitoringEndpoint", "net.tcp://localhost:8730/Monitoring"),
                EndpointHelper.GetAppSettingString("SubscriptionManagerEndpoint", "net.tcp://localhost:8731/SubscriptionManager")))
            {
                Console.WriteLine("Stand-in monitoring service of host '{0}'", plant.HostName);
                Console.WriteLine("Monitoring:           {0}", service.MonitoringEndpoint);
                Console.WriteLine("Subscription manager: {0}", service.SubscriptionManagerEndpoint);
                Console.WriteLine(Commands);

                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 1 && words[0] == "quit")
                    {
                        break;
                    }

                    if (words.Length > 1 && words[0] == "publish")
                    {
                        try
                        {
                            if (Publisher.Publish(plant, service.SubscriptionManager, words.Skip(1).Select(Publisher.Read).ToList(), Console.Out) == 0)
                            {
                                Console.WriteLine("No live subscription took the data");
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("publish failed: " + ex.Message);
                        }
                    }
                    else if (words.Length > 0)
                    {
                        Console.WriteLine(Commands);
                    }
                }
            }

            return 0;
        }
    }
}
