namespace PhotoBooth.Base
{
    /// <summary>
    /// Column names a TableReference can point at.
    /// </summary>
    public static class ReferenceProperty
    {
        public const string GUID = "GUID";
    }
}
