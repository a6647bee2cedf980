using System;

/// <summary>
/// Result of reading an S7 operand.
/// </summary>
[Serializable]
public class S7ReadResult
{
    public bool Active;
    public string S7Operand;
    public ConnectorDataType S7DataType;
    public int Error;
    public float Value;
    public string ErrorMsg;

    public S7ReadResult()
    {
    }
}
