/*
 * ExpressionInfo: the expression an output signal is computed from (OPC output module, virtual
 * module), with the position of a syntax error in it (-1: none) and whether its result type fits
 * the signal.
 */
using System;

[Serializable]
public class ExpressionInfo
{
    public SignalBase Signal;
    public string _Deleted;
    public int Errorpos = -1;
    public bool TypeOk = true;

    public ExpressionInfo(SignalBase signal, string expression)
    {
        Signal = signal;
        _Deleted = expression ?? string.Empty;
    }

    public override string ToString()
    {
        return _Deleted;
    }
}
