/// <summary>
/// Mockup styles.
/// </summary>
public enum AdMockupStyle {
    /// <summary> 
    /// Dark style
    /// </summary>
    DARK,
    /// <summary> 
    /// Light style.
    /// </summary>
    LIGHT
}
