/*
 * Bit flags for annotation kinds, which can be combined with bitwise OR.
 */
namespace ZenriTec
{
	public enum ANNOTATIONTYPE
	{
		ANNO_NONE            	= 0x00,
		ANNO_SOURCE_NAME     	= 0x01,
		ANNO_PROCESS_SENSOR  	= 0x02,
		ANNO_DATETIME        	= 0x04,
		ANNO_VIDEOLOST       	= 0x08,
		ANNO_NETWORKERROR   	= 0x10,
		ANNO_IMAGELOST       	= 0x20,
		ANNO_RECORD          	= 0x40,
		ANNO_SITENAME      		= 0x80,
		ANNO_REPLAYERROR	  	= 0x100,
		ANNO_SITENAME_BOTTOM  	= 0x200,
		ANNO_NO_RECORDS 		= 0x400,
		/// <summary>
		/// Equals all eleven flags from 0x01 through 0x400 OR-ed together.
		/// </summary>
		ANNOTATION_ALL			= 0x7FF,
		ANNO_END             	= -1
	}
}
