namespace RICBox.Core;

public static class UiMediator
{
    /// <summary>
    /// Values start at 1, so a default of 0 matches no kind.
    /// </summary>
    public enum RequestKind
    {
        Hide = 1,
        Show = 2,
        Disable = 3,
        Enable = 4,
        Text = 5,
        Tooltip = 6
    };
}
