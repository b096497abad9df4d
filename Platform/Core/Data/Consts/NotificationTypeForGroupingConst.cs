namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Groups notifications by where they come from.
    /// </summary>
    public static class NotificationTypeForGroupingConst
    {
        public const string ForInspection = "ForInspection";
    }
}
