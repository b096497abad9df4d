/*
 * Creation parameter carrying only an import type string.
 */
using IS.DaldeNia.Platform.BLL.Param;
using System;

namespace IS.DaldeNia.BLL.NSI.ParamCreate
{
    public class ImportDataParamCreate
    {
        public string Type { get; set; }
    }
}
