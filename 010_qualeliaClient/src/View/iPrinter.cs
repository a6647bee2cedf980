namespace qualelia.Client.View
{
    /// <summary>
    /// Printing implemented in the shell
    /// </summary>
    public interface IPrinter
    {
        /// <summary>
        /// Prints the given object with a title; showSettings chooses whether the print dialog is
        /// shown first.
        /// </summary>
        void Print(IPrintable printable, string title, bool showSettings);
    }
   
}
