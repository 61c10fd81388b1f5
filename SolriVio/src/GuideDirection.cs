/// <summary>
/// Direction of the newbie-guide arrow; NewbieGuideDisplayer shows the arrow object "Guide" + name.
/// </summary>
public enum GuideDirection
{
    Left,
    Right,
    Up,
    Down,
    UpRight,
    DownRight,
    DownLeft,
    UpLeft,
}
