/*
 * Decodes one signal's value from a raw response buffer. Each mapping holds a byte offset, a data
 * type and a bit mask. ReadValue turns the bytes at that offset into the signal's float Value,
 * swapping the byte order of multi-byte values.
 */
using qualelia;

class DataMapping
{
	protected Signal signal;
	protected DataType dataType;
	protected int offset;
	protected ushort bitMask;

	public DataMapping( Signal param_signal, DataType param_type, int param_bytenr, ushort param_bitnr )
	{
		signal = param_signal;
		dataType = param_type;
		offset = param_bytenr;
		bitMask = param_bitnr;
	}

	unsafe public void ReadValue( sbyte* param_buffer )
	{
		Signal _signal = signal;
        float value;

		// Inactive signals are skipped and keep their previous value.
		if( _signal.Active )
		{
			sbyte* _ptr = param_buffer + offset;

			switch( dataType )
			{
			    case DataType.BOOLEAN:
				    // A boolean is 1 when any bit of the 16-bit word at the offset matches the
				    // mask, and 0 otherwise.
				    if( (ushort) (bitMask & *(ushort*) _ptr) == 0 )
                        value = 0.0f;
                    else
                        value = 1.0f;

                    _signal.Value = value;
                    break;

                case DataType.INT16:
                    ushort _s = *(ushort*)_ptr;
                    // The two bytes are swapped and then read as signed; a raw word 0xFEFF becomes
                    // 0xFFFE, which gives -2.
                    _signal.Value = unchecked((short)(((_s & 0xFF) << 8) | (_s >> 8)));
                    break;

                case DataType.FLOAT:
                    value = CrcHelper.SwapFloat(*(float*)_ptr);
                    signal.Value = value;
                    break;

                case DataType.UINT32:
                    uint _u = CrcHelper.SwapUInt32((uint) *(int*) _ptr);

                    value = _u;
                    signal.Value = value;
                    break;

			    case DataType.UINT8:
				    // A single byte needs no swapping and is stored unsigned, from 0 to 255.
				    _signal.Value = *(byte*) _ptr;
				    break;

			    case DataType.UINT16:
				    ushort _w = *(ushort*) _ptr;
				    _signal.Value = (ushort)(((_w & 0xFF) << 8) | (_w >> 8));
				    break;

                case DataType.INT32:
                    int _i = CrcHelper.SwapInt32(*(int*)_ptr);

                    signal.Value = _i;
                    break;

                default:
                    _signal.Value = 0.0f;
                    break;
			}
		}
	}

}
