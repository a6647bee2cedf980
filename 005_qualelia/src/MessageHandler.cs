/// <summary>
/// Callback signature that takes one message string and returns nothing.
/// </summary>
public delegate void MessageHandler(string message);
