namespace qualelia.View.FFT
{
    /// <summary>
    /// Struct containing information to be exported to an ObserverPlugin. 
    /// </summary>
    public struct ObserverLabel
    {
        public int Id;
        public string Text;

        public ObserverLabel(int id, string text)
        {
            this.Id = id;
            this.Text = text;
        }
    }
}
