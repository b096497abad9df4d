namespace IS.DaldeNia.Platform.Core.Data.Enum
{
    /// <summary>
    /// What a save or a load is done for.
    /// </summary>
    public enum ExecuteType
    {
        Select,
        Add,
        Update,
        Delete
    }

    /// <summary>
    /// Ids of region options (RegionOptionSet).
    /// </summary>
    public enum RegionOption
    {
        isNeedControlIdentityDocuments = 20
    }

    public enum ImportStatus : byte
    {
        New = 1
    }
}
