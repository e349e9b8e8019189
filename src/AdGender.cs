/// <summary>
/// Gender options.
/// </summary>
public enum AdGender {
    /// <summary> 
    /// The unknown 
    /// </summary>
    UNKNOWN,
    /// <summary> 
    /// The male 
    /// </summary>
    MALE,
    /// <summary> 
    /// The female 
    /// </summary>
    FEMALE
}
