namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Ids of accident types.
    /// </summary>
    public static class AccidentTypeConsts
    {
        public const long Crash = 1;
    }

    /// <summary>
    /// Ids of identity document types (IdentityDocumentTypeSet); each equals the type's code.
    /// </summary>
    public static class IdentityDocumentTypeConsts
    {
        public const long PassportSSSR = 1;
        public const long PassportRF = 21;
    }
}
