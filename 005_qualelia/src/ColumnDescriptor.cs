/*
 * Describes one column of a table-style editor: the property it shows, its localized header text,
 * the editor kind, a relative width, a group index, an expand flag and an optional extra object.
 * All three constructors go through Init. The shorter ones differ only in their defaults:
 * groupIndex -1, expandAll false and extraInfo null.
 */
using qualelia.Utility;

public class ColumnDescriptor
{
    public ColumnDescriptor(string prop, string display, EditorKind editType, float relWidth, int groupIndex, bool expandAll, object extraInfo)
    {
        Init(prop, display, editType, relWidth, groupIndex, expandAll, extraInfo);
    }

    public ColumnDescriptor(string propertyname, string displayname, EditorKind edittype, float relwidth, int groupindex, bool expandall)
    {
        Init(propertyname, displayname, edittype, relwidth, groupindex, expandall, null);
    }
    public ColumnDescriptor(string propertyname, string displayname, EditorKind edittype, float relwidth)
    {
        Init(propertyname, displayname, edittype, relwidth, -1, false, null);
    }
    private void Init(string prop, string display, EditorKind editType, float relWidth, int groupIndex, bool expandAll, object extraInfo)
    {
        PropertyName = prop;
        // Only the PreviewEdit kind uses Localize; every other kind uses LocalizeNonParser.
        // Changing EditType later does not re-localize DisplayName.
        if (editType == EditorKind.PreviewEdit)
            DisplayName = Localizer.Localize(display);
        else
            DisplayName = Localizer.LocalizeNonParser(display);
        EditType = editType;
        RelativeWidth = relWidth;
        GroupIndex = groupIndex;
        ExpandAll = expandAll;
        ExtraInfo = extraInfo;
    }
    public string PropertyName;
    public string DisplayName;
    public EditorKind EditType;
    public float RelativeWidth;
    public int GroupIndex;
    public bool ExpandAll;
    public object ExtraInfo;
};
