/*
 * The missing half of SignalBase: Init, called by both constructors.
 */
using System;
using qualelia;

public partial class SignalBase
{
	/// <summary>sets up signal number nr of a module link; digital signals are Bool</summary>
	protected void Init(SignalLink ml, int nr, bool digital)
	{
		ModuleLink = ml;
		bDigital = digital;
		type = digital ? IoDataType.Bool : IoDataType.Real;
		name = string.Empty;
		unit = string.Empty;
		Comment1 = string.Empty;
		Comment2 = string.Empty;
		errorString = string.Empty;
		active = true;
		mask = 1;
		direction = ml != null ? ml.direction : LinkDirection.Primary;
		int moduleNr = (ml != null && ml.module != null) ? ml.module.ModuleNr : 0;
		signalId = new SignalId(moduleNr, nr, digital);
	}
}
