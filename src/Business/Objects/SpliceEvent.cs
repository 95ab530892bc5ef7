/*
 * Wraps an Ois SpliceEvent contract and gives it value semantics. The five public properties read
 * and write the wrapped contract directly, so a change made through this object also changes the
 * contract it holds. Equality compares those same five fields, and the hash combines them, so
 * equal events hash alike. ToString renders the fields for logging.
 */
using System;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Cyretix.As.Oib.Monitoring.Contracts.Data.Ois;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;
using Logger = Cyretix.As.Oib.Common.Proxy.Logging.Logger;
using LogLevel = Cyretix.As.Oib.Common.Proxy.Logging.Logger.LogLevel;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// This class represents SpliceEvent
	/// </summary>
	[Serializable]
	public class SpliceEvent : BaseClasses.MonitoringBase, IEquatable <SpliceEvent>
	{
		#region Public constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		public SpliceEvent ()
		{
			_data = new Contracts.Data.Ois.SpliceEvent ();
		}

		/// <summary>
		/// The contract is stored as passed; if it is null, every property access, Equals and
		/// ToString hit a NullReferenceException, unlike the internal constructor below.
		/// </summary>
		public SpliceEvent ( Contracts.Data.Ois.SpliceEvent data )
		{
			_data = data;
		}

		internal SpliceEvent ( Contracts.Data.Ois.SpliceEvent data, Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects.Monitoring owningInstance )
			:
				base ( owningInstance )
		{
			_data = data;

			// A null contract from the service is replaced by an empty one, so properties read
			// defaults instead of throwing.
			if ( DataContract == null )
				_data = new Contracts.Data.Ois.SpliceEvent ();
		}
		#endregion Public constructors

		#region Internal constructors

		#endregion Internal constructors

		#region Public properties
		/// <summary>
		/// Each accessor forwards to DataContract without copying, so setters mutate the shared
		/// contract instance.
		/// </summary>
		public byte TableLocation { get { return DataContract.TableLocation; } set { DataContract.TableLocation = value; } }
		public short Track { get { return DataContract.Track; } set { DataContract.Track = value; } }
        public short Division { get { return DataContract.Division; } set { DataContract.Division = value; } }
        public string ComponentName { get { return DataContract.ComponentName; } set { DataContract.ComponentName = value; } }
        public DateTime SpliceTime { get { return DataContract.SpliceTime; } set { DataContract.SpliceTime = value; } }
        #endregion Public properties

        #region DataContract
		internal Contracts.Data.Ois.SpliceEvent DataContract
		{
			get { return _data; }
			private set { _data = value; }
		}
		#endregion DataContract

		#region Protected functions

		protected override void OnInitialize ( object data )
		{
			_data = (Contracts.Data.Ois.SpliceEvent)data;
		}
		#endregion protected functions

		#region Private members
		private Contracts.Data.Ois.SpliceEvent _data;
		#endregion Private members

		#region Public functions
		/// <summary>
		/// Equality is by field values, and GetHashCode hashes the same values, so equal events
		/// hash alike.
		/// </summary>
		public override bool Equals ( object obj )
		{
			if ( obj == null ) return false;
			if ( ReferenceEquals ( this, obj ) ) return true;
			// The exact type check means an instance of a derived class never equals a
			// SpliceEvent.
			if ( obj.GetType () != typeof ( SpliceEvent ) ) return false;
			return Equals ( (SpliceEvent)obj );
		}

		public override int GetHashCode ()
		{
			// A null contract hashes to 0 rather than throwing.
			if ( DataContract == null ) return 0;
			// unchecked lets the repeated multiply-by-397 wrap on overflow instead of throwing in
			// a checked build; e.g. TableLocation 1 starts hash at 1, and the next step gives 397
			// XOR Track's hash.
			unchecked {
				int hash = TableLocation.GetHashCode ();
				hash = ( hash * 397 ) ^ Track.GetHashCode ();
				hash = ( hash * 397 ) ^ Division.GetHashCode ();
				// A null ComponentName contributes 0, matching string.Equals, which treats two
				// nulls as equal.
				hash = ( hash * 397 ) ^ ( ComponentName != null ? ComponentName.GetHashCode () : 0 );
				return ( hash * 397 ) ^ SpliceTime.GetHashCode ();
			}
		}

		public static bool operator == ( SpliceEvent left, SpliceEvent right )
		{
			// Inside this class, the two-argument Equals is the static object.Equals, which
			// handles null operands before calling the virtual Equals(object).
			return Equals ( left, right );
		}

		public static bool operator != ( SpliceEvent left, SpliceEvent right )
		{
			return !Equals ( left, right );
		}

		public bool Equals ( SpliceEvent other )
		{
			if ( ReferenceEquals ( other, null ) ) return false;
			if ( ReferenceEquals ( this, other ) ) return true;
			if ( !TableLocation.Equals ( other.TableLocation ) ) return false;
			if ( !Track.Equals ( other.Track ) ) return false;
            if ( !Division.Equals ( other.Division ) ) return false;
			// string.Equals compares ordinally and case-sensitively, so names differing only in
			// case are unequal.
			if ( !string.Equals ( ComponentName, other.ComponentName ) ) return false;
			if ( !SpliceTime.Equals ( other.SpliceTime ) ) return false;

			return true;
		}

        /// <summary>
        /// Stringified SpliceEvent suitable for use in printing straight to the console etc.
        /// </summary>
        /// <returns></returns>
        public override string ToString ()
        {
            StringBuilder sb = new StringBuilder ();
            try {
                sb.Append ( "[SpliceEvent]: " );
                sb.AppendFormatSafe ( "SpliceTime: {0}, ", SpliceTime );
                sb.AppendFormatSafe ( "ComponentName: {0}, ", ComponentName );
                sb.AppendFormatSafe ( "TableLocation: {0}, ", TableLocation );
                sb.AppendFormatSafe ( "Track: {0}, ", Track );
                sb.AppendFormatSafe ( "Division: {0}, ", Division );
                // Base output comes last; any exception is swallowed, so a partial string may be
                // returned.
                sb.AppendFormatSafe ( base.ToString () );
            }
            catch ( Exception ) {
                // swallow exceptions within tostring (so that debugging info is unchanged)
            }
            return sb.ToString ();
        }
		#endregion Public functions
	}
}
