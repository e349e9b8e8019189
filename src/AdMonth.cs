/// <summary>
/// Year months for ad targeting.
/// </summary>
public enum AdMonth {
    /// <summary> 
    /// The January
    /// </summary>
    JANUARY,
    /// <summary> 
    /// The february
    /// </summary>
    FEBRUARY,
    /// <summary> 
    /// The march
    /// </summary>
    MARCH,
    /// <summary> 
    /// The april
    /// </summary>
    APRIL,
    /// <summary> 
    /// The may
    /// </summary>
    MAY,
    /// <summary> 
    /// The june
    /// </summary>
    JUNE,
    /// <summary> 
    /// The july
    /// </summary>
    JULY,
    /// <summary> 
    /// The august
    /// </summary>
    AUGUST,
    /// <summary> 
    /// The september
    /// </summary>
    SEPTEMBER,
    /// <summary> 
    /// The october
    /// </summary>
    OCTOBER,
    /// <summary> 
    /// The november
    /// </summary>
    NOVEMBER,
    /// <summary> 
    /// The december
    /// </summary>
    DECEMBER
}
