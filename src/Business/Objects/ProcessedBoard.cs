/*
 * Wraps a processed-board contract object and exposes its barcode and its status cast to
 * BoardStatusType. The field starts as an empty contract object, so reads before OnInitialize give
 * default values instead of throwing.
 */
using System;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Types;
using Ois = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// A board that a station processed.
	/// </summary>
	[Serializable]
	public class ProcessedBoard : BaseClasses.MonitoringBase
	{
		#region Private members
		private Ois.ProcessedBoard _data = new Ois.ProcessedBoard ();
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			// Only replaces the contract object. Unlike the MonitoringData classes, there is no
			// InitializeBase call here.
			_data = (Ois.ProcessedBoard)data;
		}
		#endregion

		#region Business properties
		public string Barcode { get { return _data.Barcode; } }

		/// <summary>
		/// The status is cast directly, so an unnamed value shows as a number in ToString.
		/// </summary>
		public BoardStatusType BoardStatus { get { return (BoardStatusType)_data.BoardStatus; } }

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[ProcessedBoard]: " );
				sb.AppendFormatSafe ( "Barcode: {0}, ", Barcode );
				sb.AppendFormatSafe ( "BoardStatus: {0}", BoardStatus );
			}
			catch ( Exception ) {
				// swallow exceptions within tostring (so that debugging info is unchanged)
			}
			return sb.ToString ();
		}
		#endregion
	}
}
