/*
 * Person entities: PhysicalPerson and JuridicalPerson extend Person, which the context maps
 * table-per-type, and PersonView reads the common part of both kinds from a view.
 */
using System;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    public class PhysicalPerson : Person
    {
        public string Surname { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        /// <summary>
        /// Stored beside the three name parts; nothing here builds it from them, so it must be
        /// updated with them.
        /// </summary>
        public string Fullname { get; set; }
        public DateTime? BirthDate { get; set; }
        public string BirthPlace { get; set; }
        /// <summary>
        /// 0 for a woman, 1 for a man.
        /// </summary>
        public int? Sex { get; set; }
        public string CitizenshipCode { get; set; }
        public string Snils { get; set; }
        public string Inn { get; set; }
        /// <summary>
        /// An id of IdentityDocumentTypeSet, e.g. 21 for the type IdentityDocumentTypeConsts calls
        /// PassportRF.
        /// </summary>
        public long? IdentityDocumentType_Id { get; set; }
        public string IdentityDocumentNumber { get; set; }
        public string IdentityDocumentIssued { get; set; }
        public DateTime? IdentityDocumentIssueDate { get; set; }
        public string IdentityDocumentIssuedCode { get; set; }
        public long? Region_Id { get; set; }
        public string Region { get; set; }
        public string RegionDistrict { get; set; }
        public string City { get; set; }
        public string Village { get; set; }
        public string Address { get; set; }
    }

    public class JuridicalPerson : Person
    {
        public string Name { get; set; }
        public string FullEmpoweredName { get; set; }
        public string Inn { get; set; }
        public string Address { get; set; }
    }

    /// <summary>
    /// A physical or juridical person, as view vwPersonCommon shows both.
    /// </summary>
    public class PersonView
    {
        public long Id { get; set; }
        public long? Number { get; set; }
        /// <summary>
        /// Nullable, so reading IsPhysical.Value throws on a null row; compare with true or false
        /// instead.
        /// </summary>
        public bool? IsPhysical { get; set; }
        public long? Inspectorate_Id { get; set; }
    }
}
