using System;
using System.Collections.Generic;

namespace qualelia.View.selleTro
{
	#region class SampleBuffer
	/// <summary>
	/// Implements a value buffer with indexed read only access and 
	/// more importantly add-to-front-and-drop-at-end behaviour.
	/// </summary>
	/// <remarks>
	/// Indexed access is provided for the range [0,size-1] with 
	/// index 0 corresponding to the value added last and index size-1 
	/// corresponding to the value added first.
	/// </remarks>
	internal class SampleBuffer
	{
		#region private members
		// fields ---------------------------
		private int						count;					// WS>=0
		private int						addIndex;				// WS>=0
		
		private float[]					buffer;					// not null

		private List< float >			advanceBuffer;			// not null

		private	long					timeRef; 

		private int						timeRefOffset;

		private float					min;
		private float					max;
		private int						iMin;
		private int						iMax;
		private int						addCounter;
		private bool					minAdded;
		private bool					maxAdded;
		#endregion
		#region private constructors
		private SampleBuffer()
		{
			advanceBuffer = new List< float >();
			min			  = float.MaxValue;
			max			  = float.MinValue;
		}
		#endregion
		#region public constructors/destructor
		public SampleBuffer(
			int capacity)
			: this()
		{
			buffer = new float[capacity];
		}
		#endregion
		#region public members / interface
		public void StartAdvancing(long timeRef)
		{
			advanceBuffer.Clear();
			this.timeRef  = timeRef;
			addCounter	  = 0;
			minAdded	  = maxAdded = false;
		}
		public void Add(float f)
		{
			if(float.IsNaN(f))
			{
				if(count == 0)
					return;
				int i = addIndex - 1;
				if(i < 0)
					i += count;
				f = buffer[i];
			}

			if(count == buffer.Length)
				// the current position in the vector will be overwritten
				advanceBuffer.Add(buffer[addIndex]);
			else
				count++;

			buffer[addIndex] = f;
			addIndex = (addIndex + 1) % buffer.Length;

			if(f >= max)
			{
				max		= f;
				maxAdded= true;
				iMax	= addCounter;
			}
			else
				if(f <= min)
				{
					min		= f;
					minAdded= true;
                    iMin	= addCounter;
				}

			addCounter++;
		}
		public void StopAdvancing()
		{
			// collapse the relate indicies to counter size
			if(maxAdded)
				iMax = addCounter - iMax;
			else
				iMax += addCounter;

			if(minAdded)
				iMin = addCounter - iMin;
			else
				iMin += addCounter;

			if(iMin >= Count)
			{
				min = float.MaxValue;
				for(int i=0; i < Count; i++)
					if(this[i] < min)
					{
						iMin  = i;
						min = this[i];
					}
			}

			if(iMax >= Count)
			{
				max = float.MinValue;
				for(int i=0; i < Count; i++)
					if(this[i] > max)
					{
						iMax  = i;
						max = this[i];
					}
			}
		}

		// properties
		public long TimeRef
		{ get { return timeRef; }	}
		public int TimeRefOffset
		{ get { return timeRefOffset; }
			set { timeRefOffset = value; }}

		public int Count
		{
			get { return count + advanceBuffer.Count; }
		}
		public float this[int i]
		{ 
			get
			{
				if(i >= buffer.Length)
					return advanceBuffer[advanceBuffer.Count - (i - buffer.Length) - 1];
				else
				{
					int j = addIndex - 1 + buffer.Length - i;
					j %= buffer.Length;
					return buffer[j];
				}
			}
		}
		public float Max
		{ get { return max; }			}
		public float Min
		{ get { return min; }			}
		public int Capacity
		{
			get { return buffer.Length; }
			set
			{
				if(value == buffer.Length)
					return;
				float[] tmpBuffer = new float[value];
				if(value < buffer.Length)
				{
					// downsize
					if(count < buffer.Length)
					{
						// buffer has not yet been filled completely
						int n =  value < addIndex ? value : addIndex;
						Array.Copy(buffer, addIndex - n,
							tmpBuffer, 0, n);
						count		= n;
					}
					else
					{
						// buffer has been filled completely 
						if(addIndex >= value)
						{
							// the value buffer is shortened by at least addIndex samples
							Array.Copy(buffer, addIndex - value,
										   tmpBuffer,
									       0,	value);
							count		 = value;
						}
						else
						{
							// the value buffer is 0 to k times shortened with k >= 1
							Array.Copy(buffer,	(addIndex + buffer.Length - value)
												% buffer.Length,
											tmpBuffer,
											0,  value - addIndex);
							Array.Copy(buffer,	0, tmpBuffer,
												value - addIndex,
												addIndex);
							count		  = value;
						}
					}
					addIndex	  = count % value;
				}
				else
				{
					// upsize
					if(count < buffer.Length || addIndex == 0)
						Array.Copy(buffer,	 0,  tmpBuffer, 0, count);
					else
					{
						Array.Copy(buffer, addIndex, tmpBuffer, 0, 
							buffer.Length - addIndex);
						Array.Copy(buffer, 0, tmpBuffer, buffer.Length - addIndex, 
							addIndex);
					}

					addIndex = count;
				}
				buffer = tmpBuffer;
                advanceBuffer.Clear();
			}
		}
		public void Clear()
		{
			count	= addIndex = 0;
			iMin	= iMax = 0;
			min		= float.MaxValue;
			max		= float.MinValue;
            advanceBuffer.Clear();
		}
		public SampleBuffer Clone()
		{
			SampleBuffer sb = new SampleBuffer();

			sb.count		 = count;
			sb.addIndex	 = addIndex;
			sb.buffer		 = (float[])buffer.Clone();
			sb.advanceBuffer = new List<float>(advanceBuffer);
			sb.timeRef		 = timeRef;
			sb.timeRefOffset = timeRefOffset;
			sb.min			 = min;
			sb.iMin			 = iMin;
			sb.max			 = max;
			sb.iMax			 = iMax;

			return sb;
		}
		#endregion
	}
	#endregion
}
