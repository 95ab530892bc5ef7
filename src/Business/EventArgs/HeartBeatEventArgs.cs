using System;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Carries the heart beat of a monitoring service.
	/// </summary>
	public class HeartBeatEventArgs : System.EventArgs
	{
		public HeartBeatEventArgs ( string hostName, DateTime timeStamp )
		{
			HostName = hostName;
			TimeStamp = timeStamp;
		}

		public string HostName { get; private set; }

		public DateTime TimeStamp { get; private set; }
	}
}
