/*
 * A mutable holder pairing a drawing color with a description and a ColorPurpose, as held in the
 * PrintColors list of print preference nodes.
 */
namespace qualelia.Client.View
{
    public class PrintColor
    {
        private System.Drawing.Color color;
        private System.String description;
        private ColorPurpose purpose;

        public System.Drawing.Color Color { get => color; set => color = value; }
        public System.String Description { get => description; set => description = value; }
        public ColorPurpose Purpose { get => purpose; set => purpose = value; }

        /// <summary>
        /// The constructor takes description, purpose, color, an order unlike that of the
        /// properties.
        /// </summary>
        public PrintColor(System.String description, ColorPurpose purpose, System.Drawing.Color color)
        { this.description = description; this.purpose = purpose; this.color = color; }
    }
}
