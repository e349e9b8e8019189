/// <summary>
/// View Types that correspond to the types of views that can be displayed.
/// </summary>
public enum TapjoyViewType {
    /// <summary> 
    /// The offerwall
    /// </summary>
    OFFERWALL,
    /// <summary> 
    /// The full screen ad
    /// </summary>
    FULL_SCREEN_AD,
    /// <summary> 
    /// The video Ad
    /// </summary>
    VIDEO_AD
}
