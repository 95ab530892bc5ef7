/*
 * Holds the assembly's error-string resources and the binding names used for three service
 * endpoints.
 */
using System.Resources;

namespace Cyretix.As.Oib.Monitoring.Proxy
{
	internal class Globals
	{
		/// <summary>
		/// Resources are looked up by this base name in the executing assembly.
		/// </summary>
		internal static readonly ResourceManager Strings =
			new ResourceManager("Cyretix.As.Oib.Monitoring.Proxy.Properties.ErrorStrings",
				System.Reflection.Assembly.GetExecutingAssembly());

		internal static string NotificationManagerBindingName = "netTcpBinding_INotificationManager";
		internal static string ObjectArchiveBindingName = "netTcpBinding__IObjectArchive";
		internal static string SubscriptionManagerBindingName = "netTcpBinding_ISubscriptionManager";
	}
}
