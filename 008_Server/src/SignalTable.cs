using System.Collections.Generic;

class SignalTable
{
    // ===================================
    // protect the dictionary from multiple access

    private object lock_object_=null;

	// ===================================
	// mapping between signal id and the state of its value
	private Dictionary<qualelia.SignalId, SignalState> signalnr_to_value_;


	public SignalTable()
	{
        lock_object_ = new object();
        signalnr_to_value_ = new Dictionary<qualelia.SignalId, SignalState>();
	}

	public void Clear()
	{
		using( new LockScope( lock_object_ ) )
		{
			signalnr_to_value_.Clear();
		}
	}

	public void CommitAll()
	{
		using( new LockScope( lock_object_ ) )
		{
			foreach( SignalState _local_signal_info in signalnr_to_value_.Values )
				_local_signal_info.Commit();
		}
	}
}
