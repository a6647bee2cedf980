/*
 * BGridColumnStyle: group indexes of the editor grid's columns (ColumnDescriptor.GroupIndex).
 * Uncolumn: a column kept out of the visible groups (width 0, e.g. a gateway signal's Source),
 * as the other modules pass 0 for such columns.
 */
public static class BGridColumnStyle
{
    public const int Uncolumn = 0;
}
