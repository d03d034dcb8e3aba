namespace RenleRa.Json.Examples
{
    /// <summary>
    /// Which model class a sample object stands for; Json.NET writes it as a number.
    /// </summary>
    public enum JNObjectType
    {
        BaseClass,
    }
}
