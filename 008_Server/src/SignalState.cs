/// <summary>
/// SetPendingValue stores a value that Retval does not return until Commit copies it into the
/// visible value.
/// </summary>
class SignalState
{
	private float retval_;
	private float cur_retval_;

	public SignalState( float param_retval )
	{
		retval_ = param_retval;
		cur_retval_ = param_retval;
	}

	public float Retval
	{
		get
		{
			return cur_retval_;
		}
	}

	public void SetPendingValue( float param_retval )
	{
		retval_ = param_retval;
	}

	public void Commit()
	{
		cur_retval_ = retval_;
	}
}
