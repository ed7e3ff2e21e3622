/// <summary>
/// Holds the product version as a compile-time string constant.
/// </summary>
public class ProjectVersion
{
    public const string productVersion = "2.1.6";
}
