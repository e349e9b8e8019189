/// <summary>
/// Horizontal positions available.
/// </summary>
public enum AdHorizontalPosition {
    /// <summary> 
    /// Center
    /// </summary>
    CENTER_HORIZONTAL,
    /// <summary> 
    /// Left
    /// </summary>
    LEFT,
    /// <summary> 
    /// Right
    /// </summary>
    RIGHT
}
