namespace PWA.Client.Shared.ResourceFiles
{
    /// <summary>
    /// The texts of Resource.resx, which IStringLocalizer&lt;Resource&gt; reads.
    /// </summary>
    public class Resource
    {
    }
}
