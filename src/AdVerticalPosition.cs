/// <summary>
/// Vertical positions available.
/// </summary>
public enum AdVerticalPosition {
    /// <summary> 
    /// Center
    /// </summary>
    CENTER_VERTICAL,
    /// <summary> 
    /// Top of the screen.
    /// </summary> 
    TOP,
    /// <summary> 
    /// Bottom of the screen.
    /// </summary> 
    BOTTOM
}
