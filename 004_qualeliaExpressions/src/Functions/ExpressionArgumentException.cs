using System;
using System.Runtime.Serialization;

using qualelia.Expressions.Functions;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
	/// <summary>
	/// Summary description for ExpressionArgumentException.
	/// </summary>
	public class ExpressionArgumentException : ApplicationException
	{
		/// <summary>
		/// The expected function type.
		/// </summary>
		public FunctionType Function;

		/// <summary>
		/// The faulty argument.
		/// </summary>
		public int ArgumentIndex;

		private string message;

		/// <summary>
		/// Creates a new instance of the <see cref="ExpressionArgumentException"/>.
		/// </summary>
		/// <param name="f">The expected function type.</param>
		/// <param name="argIndex">The faulty argument.</param>
		public ExpressionArgumentException(FunctionType f,int argIndex)
		{
			Function=f;
			ArgumentIndex=argIndex;
			message=Localizer.Format("ExpressionArgumentError", argIndex, f.ToString());
		}

		public override string Message
		{
			get
			{
				return message;
			}
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("MyMessage",message);
			info.AddValue("FunctionType",(int)Function);
			info.AddValue("ArgumentIndex",ArgumentIndex);

			base.GetObjectData (info, context);
		}

		protected ExpressionArgumentException(SerializationInfo info, StreamingContext context) : base(info,context)
		{
			message=info.GetString("MyMessage");
			Function=(FunctionType)info.GetInt32("FunctionType");
			ArgumentIndex=info.GetInt32("ArgumentIndex");
		}
	}
}
