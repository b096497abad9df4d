/*
 * Builds the ActBlankStrong issued and written-off report for an inspectorate and a period. It
 * sorts the query rows, then merges rows that share block, subtype, series and reason into one
 * counted row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IS.DaldeNia.Core.Data.Enums;

using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Registration.DTO;
using IS.DaldeNia.DAL.SpecialDocument;

namespace IS.DaldeNia.BLL.NSI
{
	public class ReportsBLL : BaseBLL<SpecialDocument>
	{
		public ReportsBLL(List<UserRights> userRights, UnitOfWorkBase uow)
			: base(userRights, uow)
		{
		}

        private List<IssuedWriteOff> Normalize(List<IssuedWriteOff> source)
        {
            // Rows are keyed by start block, subtype, series, end block and reason joined
            // together. The first row for a key is kept; later rows with that key are only
            // counted.
            Dictionary<string, IssuedWriteOff> dict = new Dictionary<string, IssuedWriteOff>();

            for (int i = 0; i < source.Count; i++)
            {
                string key = source[i].StartNumberBlock.ToString() + source[i].SubType + source[i].Serie + source[i].EndNumberBlock + source[i].Reason;
                IssuedWriteOff kept;
                if(dict.TryGetValue(key, out kept))
                {
                    // On each repeat the kept row grows by its own Price. A first row with Amount
                    // 10 and Price 10, followed by two repeats, ends with Amount 30 and Counter 3.
                    kept.Amount = kept.Amount + kept.Price;
                    kept.Counter = kept.Counter + 1;
                }
                else
                {
                    source[i].Counter = 1;
                    dict.Add(key, source[i]);
                }
            }
            return dict.Values.ToList();
        }

        public List<IssuedWriteOff> GetActBlankStrong(long inspectorate, DateTime start, DateTime end)
        {
            List<IssuedWriteOff> result;

            try
            {
                result = GetDAO<SpecialDocumentReportDAO>().ReportIssuedWriteOffAct(inspectorate, start, end, SpecialDocumentPrintReportEnum.ActBlankStrong)
                    .OrderBy(x => x.SubType).ThenBy(x => x.Serie).ThenBy(x => x.StartNumberBlock).ThenBy(x => x.Number).ToList();
            }
            catch (Exception ex)
            {
				// Any failure of the query or the sort is rethrown with the original as the inner
				// exception.
				throw new Exception("Ошибка в запросе ReportIssuedWriteOffAct", ex);
            }

            return Normalize(result);
        }
	}
}
