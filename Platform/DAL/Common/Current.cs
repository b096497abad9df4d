using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// The signed-in user of this process; the calling layer sets it.
    /// </summary>
    public static class Current
    {
        /// <summary>
        /// The signed-in inspector, with its inspectorate where the caller loaded it.
        /// </summary>
        public static Inspector Inspector { get; set; }

        public static List<UserRights> UserRights { get; set; }

        public static long? Inspector_Id
        {
            get { return Inspector?.Id; }
        }

        public static long? Inspectorate_Id
        {
            get { return Inspector?.Inspectorate_Id; }
        }
    }
}
