namespace Template.Models
{
    /// <summary>
    /// Marker only: SceneStateAny.cs imports Template.Models but uses none of its types; the namespace
    /// needs one declared type for that using to compile.
    /// </summary>
    public static class ModelsMarker
    {
    }
}
