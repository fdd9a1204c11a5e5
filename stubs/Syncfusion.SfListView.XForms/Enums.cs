// Stand-in for the enums of Syncfusion's SfListView.
namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// How a tap changes the selection. Single keeps the tapped item selected; SingleDeselect also
    /// lets a second tap clear it; Multiple toggles items in and out of SelectedItems. None keeps no
    /// selection of its own: every tap reports the tapped item as the new selection (even the one
    /// already selected), which the callers then use or clear.
    /// </summary>
    public enum SelectionMode
    {
        None,
        Single,
        SingleDeselect,
        Multiple
    }

    /// <summary>None gives each row ItemSize; Height lets a row take the height of its content.</summary>
    public enum AutoFitMode
    {
        None,
        Height
    }

    /// <summary>The way the finger moves: Left reveals the RightSwipeTemplate, Right the LeftSwipeTemplate.</summary>
    public enum SwipeDirection
    {
        Left,
        Right
    }

    public enum FooterPosition
    {
        Body
    }
}
