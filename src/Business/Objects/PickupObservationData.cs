using System;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// The result of a pickup observation, which never worked: it is always empty.
	/// </summary>
	[Serializable]
	public class PickupObservationData
	{
	}
}
