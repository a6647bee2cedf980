/*
 * ValidationContext: where the checks of a configuration report to (base of ValidationReporter).
 * Messages go to Log; HasErrors stays set once an error was found.
 */
using System;
using qualelia;

public abstract class ValidationContext
{
    public abstract void Log(qualeliaMessageType type, string messageText, int boardID);

    public abstract bool HasErrors { get; set; }

    public void AddMessage(qualeliaMessageType type, string text)
    {
        Log(type, text, 0);
    }

    public void WriteMessage(qualeliaMessageType type, string text)
    {
        Log(type, text, 0);
        if (type == qualeliaMessageType.Error)
            HasErrors = true;
    }
}
