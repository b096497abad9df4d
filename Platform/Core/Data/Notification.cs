using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A message to an inspector; copies of a broadcast point at the original.
    /// </summary>
    public class Notification : InspectorateDomainObject
    {
        public long? NotificationType_Id { get; set; }
        [Required]
        public string Text { get; set; }
        public long? Inspector_Id { get; set; }
        public long? InspectorSent_Id { get; set; }
        public bool? IsRead { get; set; }
        public DateTime CreationDate { get; set; }
        public string Type { get; set; }
        public long? NotificationParent_Id { get; set; }
    }

    /// <summary>
    /// A blank of a special (strict-account) document and its write-off.
    /// </summary>
    public class SpecialDocument : InspectorateDomainObject
    {
        public bool IsStrictAccount { get; set; }
        public string SubType { get; set; }
        public string Serie { get; set; }
        public long Number { get; set; }
        public long StartNumberBlock { get; set; }
        public long EndNumberBlock { get; set; }
        public decimal Price { get; set; }
        public DateTime? WriteOffDate { get; set; }
        public string WriteOffReason { get; set; }
    }

    /// <summary>
    /// A stored picture of an entity; the file lies in the file store.
    /// </summary>
    public class Photocopy
    {
        public long Id { get; set; }
        public long Entity_Id { get; set; }
        public string EntityTypeName { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Where the picture was read from, before it is stored.
        /// </summary>
        [NotMapped]
        public string SourcePath { get; set; }
    }
}
