/*
 * SignalValidator (rest): the check of one expression signal that the output modules call.
 */
using qualelia;

public partial class SignalValidator
{
    /// <summary>the checks of the module's expression signals (their validity among them)</summary>
    public override bool Validate(ValidationContext context, bool report)
    {
        bool ok = true;
        foreach (SignalBase signal in System.Linq.Enumerable.Concat<SignalBase>(links[0].Analog, links[0].Digital))
            ok &= CheckVarRegSignal(signal, context, report);
        return ok;
    }

    /// <summary>an active expression signal needs an expression without syntax error and of a
    /// fitting type; reports the faults to the context when report is set</summary>
    public static bool CheckVarRegSignal(SignalBase signal, ValidationContext context, bool report)
    {
        IExpressionSignal es = signal as IExpressionSignal;
        if (es == null || !signal.Active)
            return true;
        ExpressionInfo info = es.Info;
        string error = null;
        if (info == null || string.IsNullOrEmpty(info._Deleted))
            error = "no expression";
        else if (info.Errorpos >= 0)
            error = "syntax error at " + info.Errorpos;
        else if (!info.TypeOk)
            error = "type of the expression does not fit";
        else if (!signal.Valid)
            error = signal.ErrorString;
        if (error == null)
            return true;
        if (report && context != null)
        {
            context.AddMessage(qualeliaMessageType.Error, signal.IdString + " " + signal.Name + " : " + error);
            context.HasErrors = true;
        }
        return false;
    }
}
