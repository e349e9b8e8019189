/// <summary>
/// The orientation of ads.
/// </summary>
public enum AdOrientation {
    /// <summary> 
    /// The horizontal orientation.
    /// </summary>
    HORIZONTAL,
    /// <summary> 
    /// The vertical orientation.
    /// </summary>
    VERTICAL
}
