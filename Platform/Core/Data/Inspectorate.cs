using System.Collections.Generic;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// An inspectorate; code 0 marks the main inspectorate.
    /// </summary>
    public class Inspectorate
    {
        public long Id { get; set; }
        public int? Code { get; set; }
        public string Name { get; set; }
        public string ShortInspectorateName { get; set; }
    }

    /// <summary>
    /// A user of the registry, working for one inspectorate.
    /// </summary>
    public class Inspector
    {
        public long Id { get; set; }
        public string FullName { get; set; }
        public long? Inspectorate_Id { get; set; }
        public Inspectorate Inspectorate { get; set; }
        public bool IsAdministrator { get; set; }
        public bool IsActive { get; set; }
        public bool? IsUserDeleted { get; set; }
    }

    /// <summary>
    /// Base of the entities that belong to one inspectorate.
    /// </summary>
    public abstract class InspectorateDomainObject
    {
        public long Id { get; set; }
        public long? Inspectorate_Id { get; set; }
    }

    /// <summary>
    /// The rights of the signed-in user, handed to every BLL by the calling layer.
    /// </summary>
    public class UserRights
    {
    }

    /// <summary>
    /// The common person; physical and juridical persons share its id.
    /// </summary>
    public class Person : InspectorateDomainObject
    {
        public long? Number { get; set; }
        /// <summary>
        /// 1 for a physical person, 2 for a juridical one.
        /// </summary>
        public int PersonGroup_Id { get; set; }
        public bool IsActive { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Rights that an inspector hands over to inspectors of the same inspectorate.
    /// </summary>
    public class DelegatedRights
    {
        public long Id { get; set; }
        public long? InspectorOwner_Id { get; set; }
        public Inspector InspectorOwner { get; set; }
        public ICollection<Inspector> InspectorRecipient { get; set; } = new HashSet<Inspector>();
    }

    /// <summary>
    /// One recipient of a delegation, as a list row.
    /// </summary>
    public class DelegatedRightsView
    {
        public long Id { get; set; }
        public long InspectorOwner_Id { get; set; }
        public long Inspector_Id { get; set; }
        public string InspectorFullName { get; set; }
    }

    public class InspectorView
    {
        public long Id { get; set; }
        public string FullName { get; set; }
        public long Inspectorate_Id { get; set; }
    }

    /// <summary>
    /// The value of one region option; Id is the option id.
    /// </summary>
    public class RegionOptionValue
    {
        public long Id { get; set; }
        public string ValueData { get; set; }
    }

    /// <summary>
    /// The value of one option of one inspector.
    /// </summary>
    public class UserOption
    {
        public long Id { get; set; }
        public long Inspector_Id { get; set; }
        public string Code { get; set; }
        public string ValueData { get; set; }
    }
}
