/*
 * Pairs a signal id with its profile and orders such pairs by id alone, so sorting and searching
 * ignore the profile.
 */
using System;

namespace qualelia.Server.Archiver
{
	[Serializable]
	public class ArchiverSignal : System.IComparable, IComparable<ArchiverSignal>
	{
		public SignalId SignalId;					// id signals
		public Profile Profile;							// profile of signals

		public ArchiverSignal(SignalId signalId, Profile profile)
		{
			SignalId = signalId;
			Profile = profile;
		}

		#region IComparable Members

		/// <summary>
		/// Non-generic comparison for untyped sorting; any object that is not an ArchiverSignal,
		/// null included, raises InvalidOperationException instead of being ordered.
		/// </summary>
		public int CompareTo(object obj)
		{
			ArchiverSignal other = obj as ArchiverSignal;
			if (other != null)
			{
				return SignalId.CompareTo(other.SignalId);
			}
			throw new InvalidOperationException("Can only compare to ArchiverSignal");
		}

		#endregion

		#region IComparable<ArchiverSignal> Members

		public int CompareTo(ArchiverSignal signal)
		{
			return SignalId.CompareTo(signal.SignalId);
		}
		public int CompareTo(SignalId id)
		{
			return SignalId.CompareTo(id);
		}
		#endregion


	}
}
