/*
 * IOperand: signals that take an S7 operand from a connector.
 */
public interface IOperand
{
    void SetS7Connector(qualelia.IoConfiguration.S7Connector connector, bool bInteractive, bool bUseComment);
}
