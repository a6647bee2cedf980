/*
 * Defines the fixed signal layouts of the GCOM message modules: coil start, flatness, stop,
 * diagnostic and a generic fallback. The constructor fixes masking and byte swapping.
 * SelectTagLayout then creates the single signal link and fills it, according to the module type,
 * with analog channels and bit signals at set offsets. Each builder reads links[0], so it only
 * works after SelectTagLayout has created that link. The property list adds SwapMode wrapped in a
 * lock descriptor driven by bLocked.
 */
using System;
using qualelia;

[Serializable()]
	public class MillTagLink : ModuleWithLinks
{
	/// <summary>
	/// Every module type uses 32-bit masks. All types except the diagnostic one also swap bytes by
	/// data type; the diagnostic type keeps whatever swap mode the base class sets.
	/// </summary>
	public MillTagLink(IoConfig slot, DeviceType type) : base(slot, type)
	{
		bUse32bitMasks = true;
		if (type != DeviceType.GcomDiagnose)
			swapMode = ByteSwapMode.SwapOnDatatype;
	} //end constructor

  public override System.ComponentModel.PropertyDescriptorCollection GetProperties(Attribute[] attributes)
  {
    System.ComponentModel.PropertyDescriptorCollection gcomStartDescriptors = null;
    // Passing true skips this object's own custom type descriptor, so the reflected list is read
    // without re-entering this override. Only its SwapMode entry is used.
    System.ComponentModel.PropertyDescriptorCollection basePropDescrs = System.ComponentModel.TypeDescriptor.GetProperties(this, attributes, true);
    gcomStartDescriptors = base.GetProperties(attributes);

    System.ComponentModel.PropertyDescriptor swapDesc = basePropDescrs["SwapMode"];
    // SwapMode is added as a LockedPropertyDescriptor built with bLocked, on top of whatever the
    // base collection already holds.
    gcomStartDescriptors.Add(new LockedPropertyDescriptor(swapDesc, bLocked));
    return gcomStartDescriptors;
  } //end GetProperties

	protected override void CreateLinks()
	{
		// A new one-element array replaces any earlier links, so calling this again rebuilds the
		// layout from scratch.
		links = new SignalLink[ 1 ];
		links[0] = new SignalLink(this, "" , LinkDirection.Primary);

		// GcomGeneric has no case of its own; like any other type not listed, it gets the generic
		// layout.
		switch(modType) 
		{
			case DeviceType.GcomStart:
				BuildStartTags();
				break;
			case DeviceType.GcomFlatness:
				BuildFlatnessTags();
				break;
			case DeviceType.GcomStop:
				BuildStopTags();
				break;
			case DeviceType.GcomDiagnose:
				BuildMessageTags();
				break;
			default :
				BuildGenericTags();
				break;
		}
	}// end SelectTagLayout();

	#region Modules Creator
	/// <summary>
	/// Start message layout with 62 analog channels and no bit signals. Each channel gets its index
	/// in the array, an offset, a data type, a name and a unit.
	/// </summary>
	protected void BuildStartTags()
	{
		SignalLink dlink = links[0];

		//create analog values
		AnalogChannel2[] analogVal = new AnalogChannel2[62];
		// The sixteen UInt32 coil id values sit at consecutive offsets 4 to 19, with channel i at
		// offset i + 4; for example, coil_id_15 is at 19.
		analogVal[0] = new AnalogChannel2(dlink, 0, 4, IoDataType.UInt32, "coil_id_0", "");
		analogVal[1] = new AnalogChannel2(dlink, 1, 5, IoDataType.UInt32, "coil_id_1", "");
		analogVal[2] = new AnalogChannel2(dlink, 2, 6, IoDataType.UInt32, "coil_id_2", "");
		analogVal[3] = new AnalogChannel2(dlink, 3, 7, IoDataType.UInt32, "coil_id_3", "");
		analogVal[4] = new AnalogChannel2(dlink, 4, 8, IoDataType.UInt32, "coil_id_4", "");
		analogVal[5] = new AnalogChannel2(dlink, 5, 9, IoDataType.UInt32, "coil_id_5", "");
		analogVal[6] = new AnalogChannel2(dlink, 6, 10, IoDataType.UInt32, "coil_id_6", "");
		analogVal[7] = new AnalogChannel2(dlink, 7, 11, IoDataType.UInt32, "coil_id_7", "");
		analogVal[8] = new AnalogChannel2(dlink, 8, 12, IoDataType.UInt32, "coil_id_8", "");
		analogVal[9] = new AnalogChannel2(dlink, 9, 13, IoDataType.UInt32, "coil_id_9", "");
		analogVal[10] = new AnalogChannel2(dlink, 10, 14, IoDataType.UInt32, "coil_id_10", "");
		analogVal[11] = new AnalogChannel2(dlink, 11, 15, IoDataType.UInt32, "coil_id_11", "");
		analogVal[12] = new AnalogChannel2(dlink, 12, 16, IoDataType.UInt32, "coil_id_12", "");
		analogVal[13] = new AnalogChannel2(dlink, 13, 17, IoDataType.UInt32, "coil_id_13", "");
		analogVal[14] = new AnalogChannel2(dlink, 14, 18, IoDataType.UInt32, "coil_id_14", "");
		analogVal[15] = new AnalogChannel2(dlink, 15, 19, IoDataType.UInt32, "coil_id_15", "");
		// From here the Float32 values step by 4: start_year at 20, start_month at 24, and so on
		// up to prof_name at 40.
		analogVal[16] = new AnalogChannel2(dlink, 16, 20, IoDataType.Float32, "start_year", "");
		analogVal[17] = new AnalogChannel2(dlink, 17, 24, IoDataType.Float32, "start_month", "");
		analogVal[18] = new AnalogChannel2(dlink, 18, 28, IoDataType.Float32, "start_day", "");
		analogVal[19] = new AnalogChannel2(dlink, 19, 32, IoDataType.Float32, "start_time", "s");
		analogVal[20] = new AnalogChannel2(dlink, 20, 36, IoDataType.Float32, "targ_num", "");
		analogVal[21] = new AnalogChannel2(dlink, 21, 40, IoDataType.Float32, "prof_name", "");
		// After prof_name the offsets jump from 40 to 104. Width, thickness and targ_amp are
		// Float16 but are still placed 4 apart, at 104, 108 and 112.
		analogVal[22] = new AnalogChannel2(dlink, 22, 104, IoDataType.Float16, "width", "mm");
		analogVal[23] = new AnalogChannel2(dlink, 23, 108, IoDataType.Float16, "thickness", "mm");
		analogVal[24] = new AnalogChannel2(dlink, 24, 112, IoDataType.Float16, "targ_amp", "");
		// ta_prof1 to ta_prof23 run from 204 in steps of 4, so ta_profN sits at 200 + 4N and
		// ta_prof23 lands on 292.
		analogVal[25] = new AnalogChannel2(dlink, 25, 204, IoDataType.Float32, "ta_prof1", "I-unit*100");
		analogVal[26] = new AnalogChannel2(dlink, 26, 208, IoDataType.Float32, "ta_prof2", "I-unit*100");
		analogVal[27] = new AnalogChannel2(dlink, 27, 212, IoDataType.Float32, "ta_prof3", "I-unit*100");
		analogVal[28] = new AnalogChannel2(dlink, 28, 216, IoDataType.Float32, "ta_prof4", "I-unit*100");
		analogVal[29] = new AnalogChannel2(dlink, 29, 220, IoDataType.Float32, "ta_prof5", "I-unit*100");
		analogVal[30] = new AnalogChannel2(dlink, 30, 224, IoDataType.Float32, "ta_prof6", "I-unit*100");
		analogVal[31] = new AnalogChannel2(dlink, 31, 228, IoDataType.Float32, "ta_prof7", "I-unit*100");
		analogVal[32] = new AnalogChannel2(dlink, 32, 232, IoDataType.Float32, "ta_prof8", "I-unit*100");
		analogVal[33] = new AnalogChannel2(dlink, 33, 236, IoDataType.Float32, "ta_prof9", "I-unit*100");
		analogVal[34] = new AnalogChannel2(dlink, 34, 240, IoDataType.Float32, "ta_prof10", "I-unit*100");
		analogVal[35] = new AnalogChannel2(dlink, 35, 244, IoDataType.Float32, "ta_prof11", "I-unit*100");
		analogVal[36] = new AnalogChannel2(dlink, 36, 248, IoDataType.Float32, "ta_prof12", "I-unit*100");
		analogVal[37] = new AnalogChannel2(dlink, 37, 252, IoDataType.Float32, "ta_prof13", "I-unit*100");
		analogVal[38] = new AnalogChannel2(dlink, 38, 256, IoDataType.Float32, "ta_prof14", "I-unit*100");
		analogVal[39] = new AnalogChannel2(dlink, 39, 260, IoDataType.Float32, "ta_prof15", "I-unit*100");
		analogVal[40] = new AnalogChannel2(dlink, 40, 264, IoDataType.Float32, "ta_prof16", "I-unit*100");
		analogVal[41] = new AnalogChannel2(dlink, 41, 268, IoDataType.Float32, "ta_prof17", "I-unit*100");
		analogVal[42] = new AnalogChannel2(dlink, 42, 272, IoDataType.Float32, "ta_prof18", "I-unit*100");
		analogVal[43] = new AnalogChannel2(dlink, 43, 276, IoDataType.Float32, "ta_prof19", "I-unit*100");
		analogVal[44] = new AnalogChannel2(dlink, 44, 280, IoDataType.Float32, "ta_prof20", "I-unit*100");
		analogVal[45] = new AnalogChannel2(dlink, 45, 284, IoDataType.Float32, "ta_prof21", "I-unit*100");
		analogVal[46] = new AnalogChannel2(dlink, 46, 288, IoDataType.Float32, "ta_prof22", "I-unit*100");
		analogVal[47] = new AnalogChannel2(dlink, 47, 292, IoDataType.Float32, "ta_prof23", "I-unit*100");
		// The sequence skips 296 and 300 and resumes at 304. From ta_prof24 on, the offset is 208
		// + 4N, ending with ta_prof37 at 356.
		analogVal[48] = new AnalogChannel2(dlink, 48, 304, IoDataType.Float32, "ta_prof24", "I-unit*100");
		analogVal[49] = new AnalogChannel2(dlink, 49, 308, IoDataType.Float32, "ta_prof25", "I-unit*100");
		analogVal[50] = new AnalogChannel2(dlink, 50, 312, IoDataType.Float32, "ta_prof26", "I-unit*100");
		analogVal[51] = new AnalogChannel2(dlink, 51, 316, IoDataType.Float32, "ta_prof27", "I-unit*100");
		analogVal[52] = new AnalogChannel2(dlink, 52, 320, IoDataType.Float32, "ta_prof28", "I-unit*100");
		analogVal[53] = new AnalogChannel2(dlink, 53, 324, IoDataType.Float32, "ta_prof29", "I-unit*100");
		analogVal[54] = new AnalogChannel2(dlink, 54, 328, IoDataType.Float32, "ta_prof30", "I-unit*100");
		analogVal[55] = new AnalogChannel2(dlink, 55, 332, IoDataType.Float32, "ta_prof31", "I-unit*100");
		analogVal[56] = new AnalogChannel2(dlink, 56, 336, IoDataType.Float32, "ta_prof32", "I-unit*100");
		analogVal[57] = new AnalogChannel2(dlink, 57, 340, IoDataType.Float32, "ta_prof33", "I-unit*100");
		analogVal[58] = new AnalogChannel2(dlink, 58, 344, IoDataType.Float32, "ta_prof34", "I-unit*100");
		analogVal[59] = new AnalogChannel2(dlink, 59, 348, IoDataType.Float32, "ta_prof35", "I-unit*100");
		analogVal[60] = new AnalogChannel2(dlink, 60, 352, IoDataType.Float32, "ta_prof36", "I-unit*100");
		analogVal[61] = new AnalogChannel2(dlink, 61, 356, IoDataType.Float32, "ta_prof37", "I-unit*100");

		// Every slot from 0 to 61 is filled before the array is handed to the link, matching the
		// declared length of 62.
		dlink.Analog = analogVal;

		//no digital data
		dlink.Digital = new NamedBitSignal[0];
	}

	/// <summary>
	/// Flatness message layout with 66 analog channels in the 1000 range and no bit signals.
	/// </summary>
	protected void BuildFlatnessTags()
	{
		SignalLink dlink = links[0];
		//create analog values
		AnalogChannel2[] analogVal = new AnalogChannel2[66];
		// As in the start message, sixteen UInt32 coil id values sit at consecutive offsets, here
		// 1004 to 1019, with channel i at 1004 + i.
		analogVal[0] = new AnalogChannel2(dlink, 0, 1004, IoDataType.UInt32, "fl_coil_id_0", "");
		analogVal[1] = new AnalogChannel2(dlink, 1, 1005, IoDataType.UInt32, "fl_coil_id_1", "");
		analogVal[2] = new AnalogChannel2(dlink, 2, 1006, IoDataType.UInt32, "fl_coil_id_2", "");
		analogVal[3] = new AnalogChannel2(dlink, 3, 1007, IoDataType.UInt32, "fl_coil_id_3", "");
		analogVal[4] = new AnalogChannel2(dlink, 4, 1008, IoDataType.UInt32, "fl_coil_id_4", "");
		analogVal[5] = new AnalogChannel2(dlink, 5, 1009, IoDataType.UInt32, "fl_coil_id_5", "");
		analogVal[6] = new AnalogChannel2(dlink, 6, 1010, IoDataType.UInt32, "fl_coil_id_6", "");
		analogVal[7] = new AnalogChannel2(dlink, 7, 1011, IoDataType.UInt32, "fl_coil_id_7", "");
		analogVal[8] = new AnalogChannel2(dlink, 8, 1012, IoDataType.UInt32, "fl_coil_id_8", "");
		analogVal[9] = new AnalogChannel2(dlink, 9, 1013, IoDataType.UInt32, "fl_coil_id_9", "");
		analogVal[10] = new AnalogChannel2(dlink, 10, 1014, IoDataType.UInt32, "fl_coil_id_10", "");
		analogVal[11] = new AnalogChannel2(dlink, 11, 1015, IoDataType.UInt32, "fl_coil_id_11", "");
		analogVal[12] = new AnalogChannel2(dlink, 12, 1016, IoDataType.UInt32, "fl_coil_id_12", "");
		analogVal[13] = new AnalogChannel2(dlink, 13, 1017, IoDataType.UInt32, "fl_coil_id_13", "");
		analogVal[14] = new AnalogChannel2(dlink, 14, 1018, IoDataType.UInt32, "fl_coil_id_14", "");
		analogVal[15] = new AnalogChannel2(dlink, 15, 1019, IoDataType.UInt32, "fl_coil_id_15", "");
		// Five Float32 values follow at 1020 to 1036 in steps of 4; length is in m and time in s.
		analogVal[16] = new AnalogChannel2(dlink, 16, 1020, IoDataType.Float32, "fl_length", "m");
		analogVal[17] = new AnalogChannel2(dlink, 17, 1024, IoDataType.Float32, "fl_time", "s");
		analogVal[18] = new AnalogChannel2(dlink, 18, 1028, IoDataType.Float32, "fl_lo_zone", "");
		analogVal[19] = new AnalogChannel2(dlink, 19, 1032, IoDataType.Float32, "fl_hi_zone", "");
		analogVal[20] = new AnalogChannel2(dlink, 20, 1036, IoDataType.Float32, "fl_bool_flag", "");
		// fl_measN for N from 1 to 23 sits at 1100 + 4N, covering 1104 to 1192.
		analogVal[21] = new AnalogChannel2(dlink, 21, 1104, IoDataType.Float32, "fl_meas1", "I-unit*100");
		analogVal[22] = new AnalogChannel2(dlink, 22, 1108, IoDataType.Float32, "fl_meas2", "I-unit*100");
		analogVal[23] = new AnalogChannel2(dlink, 23, 1112, IoDataType.Float32, "fl_meas3", "I-unit*100");
		analogVal[24] = new AnalogChannel2(dlink, 24, 1116, IoDataType.Float32, "fl_meas4", "I-unit*100");
		analogVal[25] = new AnalogChannel2(dlink, 25, 1120, IoDataType.Float32, "fl_meas5", "I-unit*100");
		analogVal[26] = new AnalogChannel2(dlink, 26, 1124, IoDataType.Float32, "fl_meas6", "I-unit*100");
		analogVal[27] = new AnalogChannel2(dlink, 27, 1128, IoDataType.Float32, "fl_meas7", "I-unit*100");
		analogVal[28] = new AnalogChannel2(dlink, 28, 1132, IoDataType.Float32, "fl_meas8", "I-unit*100");
		analogVal[29] = new AnalogChannel2(dlink, 29, 1136, IoDataType.Float32, "fl_meas9", "I-unit*100");
		analogVal[30] = new AnalogChannel2(dlink, 30, 1140, IoDataType.Float32, "fl_meas10", "I-unit*100");
		analogVal[31] = new AnalogChannel2(dlink, 31, 1144, IoDataType.Float32, "fl_meas11", "I-unit*100");
		analogVal[32] = new AnalogChannel2(dlink, 32, 1148, IoDataType.Float32, "fl_meas12", "I-unit*100");
		analogVal[33] = new AnalogChannel2(dlink, 33, 1152, IoDataType.Float32, "fl_meas13", "I-unit*100");
		analogVal[34] = new AnalogChannel2(dlink, 34, 1156, IoDataType.Float32, "fl_meas14", "I-unit*100");
		analogVal[35] = new AnalogChannel2(dlink, 35, 1160, IoDataType.Float32, "fl_meas15", "I-unit*100");
		analogVal[36] = new AnalogChannel2(dlink, 36, 1164, IoDataType.Float32, "fl_meas16", "I-unit*100");
		analogVal[37] = new AnalogChannel2(dlink, 37, 1168, IoDataType.Float32, "fl_meas17", "I-unit*100");
		analogVal[38] = new AnalogChannel2(dlink, 38, 1172, IoDataType.Float32, "fl_meas18", "I-unit*100");
		analogVal[39] = new AnalogChannel2(dlink, 39, 1176, IoDataType.Float32, "fl_meas19", "I-unit*100");
		analogVal[40] = new AnalogChannel2(dlink, 40, 1180, IoDataType.Float32, "fl_meas20", "I-unit*100");
		analogVal[41] = new AnalogChannel2(dlink, 41, 1184, IoDataType.Float32, "fl_meas21", "I-unit*100");
		analogVal[42] = new AnalogChannel2(dlink, 42, 1188, IoDataType.Float32, "fl_meas22", "I-unit*100");
		analogVal[43] = new AnalogChannel2(dlink, 43, 1192, IoDataType.Float32, "fl_meas23", "I-unit*100");
		// The offsets jump from 1192 to 1204. fl_meas24 to fl_meas37 sit at 1108 + 4N, ending at
		// 1256.
		analogVal[44] = new AnalogChannel2(dlink, 44, 1204, IoDataType.Float32, "fl_meas24", "I-unit*100");
		analogVal[45] = new AnalogChannel2(dlink, 45, 1208, IoDataType.Float32, "fl_meas25", "I-unit*100");
		analogVal[46] = new AnalogChannel2(dlink, 46, 1212, IoDataType.Float32, "fl_meas26", "I-unit*100");
		analogVal[47] = new AnalogChannel2(dlink, 47, 1216, IoDataType.Float32, "fl_meas27", "I-unit*100");
		analogVal[48] = new AnalogChannel2(dlink, 48, 1220, IoDataType.Float32, "fl_meas28", "I-unit*100");
		analogVal[49] = new AnalogChannel2(dlink, 49, 1224, IoDataType.Float32, "fl_meas29", "I-unit*100");
		analogVal[50] = new AnalogChannel2(dlink, 50, 1228, IoDataType.Float32, "fl_meas30", "I-unit*100");
		analogVal[51] = new AnalogChannel2(dlink, 51, 1232, IoDataType.Float32, "fl_meas31", "I-unit*100");
		analogVal[52] = new AnalogChannel2(dlink, 52, 1236, IoDataType.Float32, "fl_meas32", "I-unit*100");
		analogVal[53] = new AnalogChannel2(dlink, 53, 1240, IoDataType.Float32, "fl_meas33", "I-unit*100");
		analogVal[54] = new AnalogChannel2(dlink, 54, 1244, IoDataType.Float32, "fl_meas34", "I-unit*100");
		analogVal[55] = new AnalogChannel2(dlink, 55, 1248, IoDataType.Float32, "fl_meas35", "I-unit*100");
		analogVal[56] = new AnalogChannel2(dlink, 56, 1252, IoDataType.Float32, "fl_meas36", "I-unit*100");
		analogVal[57] = new AnalogChannel2(dlink, 57, 1256, IoDataType.Float32, "fl_meas37", "I-unit*100");
		// The last eight channels are Float16, placed 4 apart at 1404 to 1432, after a gap that
		// follows 1256.
		analogVal[58] = new AnalogChannel2(dlink, 58, 1404, IoDataType.Float16, "Speed", "m/s");
		analogVal[59] = new AnalogChannel2(dlink, 59, 1408, IoDataType.Float16, "Sigma", "");
		analogVal[60] = new AnalogChannel2(dlink, 60, 1412, IoDataType.Float16, "maxmin", "");
		analogVal[61] = new AnalogChannel2(dlink, 61, 1416, IoDataType.Float16, "st_tens", "");
		analogVal[62] = new AnalogChannel2(dlink, 62, 1420, IoDataType.Float16, "roll_load", "");
		analogVal[63] = new AnalogChannel2(dlink, 63, 1424, IoDataType.Float16, "st_speed_min", "");
		analogVal[64] = new AnalogChannel2(dlink, 64, 1428, IoDataType.Float16, "a0_1_ch_2", "");
    analogVal[65] = new AnalogChannel2(dlink, 65, 1432, IoDataType.Float16, "be_act_val", "");
    // Indices 0 to 65 fill all 66 slots before the array is assigned.
    dlink.Analog = analogVal;

		//no digital data
		dlink.Digital = new NamedBitSignal[0];
	} //end BuildFlatnessTags

	/// <summary>
	/// Stop message layout with 22 channels and no bit signals. Its offsets are those of the first
	/// 22 start entries raised by 2000, so coil id i sits at 2004 + i and stop_time at 2032.
	/// </summary>
	protected void BuildStopTags()
	{
		SignalLink dlink = links[0];

		//create analog values
		AnalogChannel2[] analogVal = new AnalogChannel2[22];
    analogVal[0] = new AnalogChannel2(dlink, 0, 2004, IoDataType.UInt32, "st_coil_id_0", "");
		analogVal[1] = new AnalogChannel2(dlink, 1, 2005, IoDataType.UInt32, "st_coil_id_1", "");
		analogVal[2] = new AnalogChannel2(dlink, 2, 2006, IoDataType.UInt32, "st_coil_id_2", "");
		analogVal[3] = new AnalogChannel2(dlink, 3, 2007, IoDataType.UInt32, "st_coil_id_3", "");
		analogVal[4] = new AnalogChannel2(dlink, 4, 2008, IoDataType.UInt32, "st_coil_id_4", "");
		analogVal[5] = new AnalogChannel2(dlink, 5, 2009, IoDataType.UInt32, "st_coil_id_5", "");
		analogVal[6] = new AnalogChannel2(dlink, 6, 2010, IoDataType.UInt32, "st_coil_id_6", "");
		analogVal[7] = new AnalogChannel2(dlink, 7, 2011, IoDataType.UInt32, "st_coil_id_7", "");
		analogVal[8] = new AnalogChannel2(dlink, 8, 2012, IoDataType.UInt32, "st_coil_id_8", "");
		analogVal[9] = new AnalogChannel2(dlink, 9, 2013, IoDataType.UInt32, "st_coil_id_9", "");
		analogVal[10] = new AnalogChannel2(dlink, 10, 2014, IoDataType.UInt32, "st_coil_id_10", "");
		analogVal[11] = new AnalogChannel2(dlink, 11, 2015, IoDataType.UInt32, "st_coil_id_11", "");
		analogVal[12] = new AnalogChannel2(dlink, 12, 2016, IoDataType.UInt32, "st_coil_id_12", "");
		analogVal[13] = new AnalogChannel2(dlink, 13, 2017, IoDataType.UInt32, "st_coil_id_13", "");
		analogVal[14] = new AnalogChannel2(dlink, 14, 2018, IoDataType.UInt32, "st_coil_id_14", "");
		analogVal[15] = new AnalogChannel2(dlink, 15, 2019, IoDataType.UInt32, "st_coil_id_15", "");
		analogVal[16] = new AnalogChannel2(dlink, 16, 2020, IoDataType.Float32, "stop_year", "");
		analogVal[17] = new AnalogChannel2(dlink, 17, 2024, IoDataType.Float32, "stop_month", "");
		analogVal[18] = new AnalogChannel2(dlink, 18, 2028, IoDataType.Float32, "stop_day", "");
		analogVal[19] = new AnalogChannel2(dlink, 19, 2032, IoDataType.Float32, "stop_time", "s");
		analogVal[20] = new AnalogChannel2(dlink, 20, 2036, IoDataType.Float32, "total_length", "m");
		analogVal[21] = new AnalogChannel2(dlink, 21, 2040, IoDataType.Float32, "targ_ok", "");
		dlink.Analog = analogVal;

		//no digital data
		dlink.Digital = new NamedBitSignal[0];
	}// end BuildStopTags

	/// <summary>
	/// Diagnostic message layout with fourteen Float32 counters and two bit signals; it is the only
	/// layout here with named bit signals.
	/// </summary>
	protected void BuildMessageTags()
	{
		SignalLink dlink = links[0];

		//create analog values
		AnalogChannel2[] analogVal = new AnalogChannel2[14];
		// The counters run from 3008 in steps of 4, with channel i at 3008 + 4i, so channel 13
		// sits at 3060.
		analogVal[0] = new AnalogChannel2(dlink, 0, 3008, IoDataType.Float32, "msg counter 80", "");
		analogVal[1] = new AnalogChannel2(dlink, 1, 3012, IoDataType.Float32, "msg counter 81", "");
		analogVal[2] = new AnalogChannel2(dlink, 2, 3016, IoDataType.Float32, "msg counter 82", "");
		analogVal[3] = new AnalogChannel2(dlink, 3, 3020, IoDataType.Float32, "msg counter 83", "");
		analogVal[4] = new AnalogChannel2(dlink, 4, 3024, IoDataType.Float32, "msg counter 85", "");
		analogVal[5] = new AnalogChannel2(dlink, 5, 3028, IoDataType.Float32, "msg counter 86", "");
		analogVal[6] = new AnalogChannel2(dlink, 6, 3032, IoDataType.Float32, "msg counter 87", "");
		analogVal[7] = new AnalogChannel2(dlink, 7, 3036, IoDataType.Float32, "msg counter 89", "");
		analogVal[8] = new AnalogChannel2(dlink, 8, 3040, IoDataType.Float32, "msg counter 90", "");
		analogVal[9] = new AnalogChannel2(dlink, 9, 3044, IoDataType.Float32, "msg counter own mac", "");
		analogVal[10] = new AnalogChannel2(dlink, 10, 3048, IoDataType.Float32, "msg counter I am here", "");
		analogVal[11] = new AnalogChannel2(dlink, 11, 3052, IoDataType.Float32, "msg counter not own mac", "");
		analogVal[12] = new AnalogChannel2(dlink, 12, 3056, IoDataType.Float32, "send counter ack", "");
		analogVal[13] = new AnalogChannel2(dlink, 13, 3060, IoDataType.Float32, "send counter I am here", "");
		dlink.Analog = analogVal;
		//create digital values
		NamedBitSignal[] digitalVal = new NamedBitSignal[2];
		// Both flags use bit 0, one in the word at 3000 and one at 3004, just ahead of the first
		// counter at 3008.
		digitalVal[0] = new NamedBitSignal(dlink, 0, 3000, 0, "coil in mill");
		digitalVal[1] = new NamedBitSignal(dlink, 1, 3004, 0, "coil got first sample");
		dlink.Digital = digitalVal;
	}// end BuildMessageTags

	/// <summary>
	/// Fallback layout for GcomGeneric and any unlisted type: 32 unnamed Float32 channels and 32
	/// unnamed bit signals.
	/// </summary>
	protected void BuildGenericTags()
	{
		SignalLink dlink = links[0];

		//create analog values
		dlink.Analog = new AnalogChannel2[32];
		dlink.Digital = new NamedBitSignal[32];
		for (int i = 0; i < 32; i++)
		{
			// Channel i sits at i * 4, so the channels start at 0 to 124 and the last one ends at
			// 128, where the bit words begin.
			dlink.Analog[i] = new AnalogChannel2(dlink, i, i*4, IoDataType.Float32);
			// The bit signals fill two words 2 apart. Values of i from 0 to 15 map to offset 128
			// with bit i, and i from 16 to 31 map to offset 130 with bit i - 16. For example, i =
			// 17 gives (17 / 16) * 2 + 128 = 130 and bit 1.
			dlink.Digital[i] = new NamedBitSignal(dlink, i, ((i / 16) * 2) + 128, i%16);
		}
	}// end BuildGenericTags
	#endregion		
}// end class MillTagLink
