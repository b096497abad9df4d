using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data.Enums;
using IS.DaldeNia.DAL.Registration.DTO;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.SpecialDocument
{
    /// <summary>
    /// Reports on special documents.
    /// </summary>
    public class SpecialDocumentReportDAO : AbstractDAO<Platform.Core.Data.SpecialDocument>
    {
        public SpecialDocumentReportDAO(UnitOfWorkBase uow) : base(uow) { }

        /// <summary>
        /// The blanks of the inspectorate written off from start to end (whole days); the act of
        /// strict-account blanks takes only those.
        /// </summary>
        public IEnumerable<IssuedWriteOff> ReportIssuedWriteOffAct(long inspectorate, DateTime start, DateTime end, SpecialDocumentPrintReportEnum report)
        {
            var next = end.Date.AddDays(1);
            var rows = Set.Where(x => x.Inspectorate_Id == inspectorate && x.WriteOffDate >= start.Date && x.WriteOffDate < next);
            if (report == SpecialDocumentPrintReportEnum.ActBlankStrong)
            {
                rows = rows.Where(x => x.IsStrictAccount);
            }

            return rows.Select(x => new IssuedWriteOff
            {
                SubType = x.SubType,
                Serie = x.Serie,
                Number = x.Number,
                StartNumberBlock = x.StartNumberBlock,
                EndNumberBlock = x.EndNumberBlock,
                Reason = x.WriteOffReason,
                Price = x.Price,
                Amount = x.Price
            }).ToList();
        }
    }
}
