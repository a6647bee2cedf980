internal partial class ServiceException : ServerException
{
	public ServiceException(string message, object arg0, object arg1)
		: base(message, arg0, arg1)
	{
		// Each constructor calls Log after the base constructor, so creating the exception already
		// logs it.
		Log();
	}

	public ServiceException(string message, object arg0)
		: base(message, arg0)
	{
		Log();
	}

	public ServiceException(string message)
		: base(message)
	{
		Log();
	}
}
