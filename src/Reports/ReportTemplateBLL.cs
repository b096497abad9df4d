/*
 * Implements create, update and delete rules for report templates and keeps their Excel-cell and
 * file child rows in step with the submitted template. GetNewItemWithMapping is the central path:
 * it first blocks deletion or edits of templates that already have reports (using
 * IsItemIntegrity), then lets the base class map the item, then saves or deletes child rows
 * through three lazily created child BLLs. Those child BLLs share this instance's user rights and
 * unit of work. IsValidate enforces the reserved period field and the required template file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.BLL.NSI.Interface.Reports;
using IS.DaldeNia.BLL.NSI.Validate.Reports;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.DAL.NSI.Reports.Interface;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Reports {
    public class ReportTemplateBLL : AbstractCRUDBLL<ReportTemplate>, IReportTemplateBLL<ReportTemplate> {
        /// <summary>
        /// Cached collaborators, null until their matching property first builds them; all four are
        /// reused for the lifetime of this instance.
        /// </summary>
        protected IReportRegisterBLL<ReportRegister> reportRegisterBLL;
        protected IReportTemplateExcelBLL<ReportTemplateExcel> reportTemplateExcelBLL;
        protected IReportTemplateFileBLL<ReportTemplateFile> reportTemplateFileBLL;
        protected IAbstractDAO<ReportTemplate> reportTemplateDAO;

        /// <summary>
        /// Builds the register BLL on first use with the same rights and unit of work as this BLL,
        /// with IsChangeWithoutSave and IsDeleteWithoutSave set. Virtual so a derived class can
        /// return a different instance.
        /// </summary>
        protected virtual IReportRegisterBLL<ReportRegister> ReportRegisterBLL {
            get {
                if (reportRegisterBLL == null) {
                    reportRegisterBLL = new ReportRegisterBLL(_userRights, uow, new ReportRegisterValidateRightItem()) {
                        IsChangeWithoutSave = true, IsDeleteWithoutSave = true
                    };
                }

                return reportRegisterBLL;
            }
        }

        /// <summary>
        /// Same lazy pattern as ReportRegisterBLL, for the Excel field-to-cell rows of a template.
        /// </summary>
        protected virtual IReportTemplateExcelBLL<ReportTemplateExcel> ReportTemplateExcelBLL {
            get {
                if (reportTemplateExcelBLL == null) {
                    reportTemplateExcelBLL = new ReportTemplateExcelBLL(_userRights, uow, new ReportTemplateExcelValidateRightItem()) {
                        IsChangeWithoutSave = true, IsDeleteWithoutSave = true
                    };
                }

                return reportTemplateExcelBLL;
            }
        }

        /// <summary>
        /// Same lazy pattern, for the template file rows; their TemplateType is what IsValidate and
        /// IsItemIntegrity key on.
        /// </summary>
        protected virtual IReportTemplateFileBLL<ReportTemplateFile> ReportTemplateFileBLL {
            get {
                if (reportTemplateFileBLL == null) {
                    reportTemplateFileBLL = new ReportTemplateFileBLL(_userRights, uow, new ReportTemplateFileValidateRightItem()) {
                        IsChangeWithoutSave = true, IsDeleteWithoutSave = true
                    };
                }

                return reportTemplateFileBLL;
            }
        }

        /// <summary>
        /// Caches the result of GetCRUDDAO so the extra DAO methods below reuse one instance.
        /// </summary>
        protected IAbstractDAO<ReportTemplate> ReportTemplateDAO {
            get {
                if (reportTemplateDAO == null) reportTemplateDAO = GetCRUDDAO();
                return reportTemplateDAO;
            }
        }

        public ReportTemplateBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
            : base(userRights, uow, checkRightItem) {
        }

        /// <summary>
        /// Listing and CRUD both resolve the same DAO type from the factory.
        /// </summary>
        protected override IAbstractGetAllDAO GetAllDAO() {
            return GetDAOFactory().GetDAO<ReportTemplateDAO>();
        }

        /// <summary>
        /// Unsorted list requests come back ordered by Name ascending.
        /// </summary>
        protected override Platform.BLL.Infrastructure.Enum.SortingValue DefaultSortGetAll() {
            return new Platform.BLL.Infrastructure.Enum.SortingValue("Name", Platform.BLL.Infrastructure.Enum.OrderType.Asc);
        }

        public override IAbstractDAO<ReportTemplate> GetCRUDDAO() {
            return GetDAOFactory().GetDAO<ReportTemplateDAO>();
        }

        /// <summary>
        /// Returns early with an error, without calling the base mapping, when a delete or edit is
        /// not allowed. Otherwise it maps the item and then processes children. Every child save or
        /// delete that fails adds its message to the result and returns at once; children handled
        /// before the failure are not reversed by this method.
        /// </summary>
        protected override Platform.BLL.Infrastructure.PrepareItemResult<ReportTemplate> GetNewItemWithMapping(ReportTemplate jsonItem, ExecuteType executeType,
            Platform.BLL.Param.QueryParamDeserialize queryParamDeserialize) {
            Platform.BLL.Infrastructure.PrepareItemResult<ReportTemplate> result = null;

            switch (executeType) {
                case ExecuteType.Delete:
                    // A template that any report refers to cannot be deleted.
                    if (ReportRegisterBLL.IsReportExist(jsonItem.Id)) {
                        result = new Platform.BLL.Infrastructure.PrepareItemResult<ReportTemplate>() { Item = jsonItem };
                        result.AddError("Удаление данного шаблона отчёта запрещено, т . к . по нему имеются отчёты.");

                        return result;
                    }

                    break;
                case ExecuteType.Update:
                    // Updates are refused only when reports exist and the child rows differ from
                    // what is stored. See IsItemIntegrity.
                    if (!IsItemIntegrity(jsonItem)) {
                        result = new Platform.BLL.Infrastructure.PrepareItemResult<ReportTemplate>() { Item = jsonItem };
                        result.AddError("Редатирование данного шаблона отчёта запрещено, т . к . по нему имеются отчёты.");

                        return result;
                    }

                    break;
            }

            result = base.GetNewItemWithMapping(jsonItem, executeType, queryParamDeserialize);
            // Child rows are touched only after the base mapping succeeded, so a failed mapping
            // leaves children unchanged.
            if (!result.IsSuccessPrepare) {
                return result;
            }

            ResultSave saveResult = null;
            Platform.BLL.Param.BaseParamValidate baseParam = new Platform.BLL.Param.BaseParamValidate();

            switch (executeType) {
                case ExecuteType.Add:
                    // The creation date is stamped from the server clock here, not taken from the
                    // submitted item.
                    result.Item.CreationDate = DateTime.Now;

                    // New templates save every submitted child as Add, whatever its Id. The saved
                    // child returned by the child BLL is attached to the mapped item.
                    foreach (ReportTemplateExcel reportTemplateExcel in jsonItem.ReportTemplateExcel) {
                        saveResult = ReportTemplateExcelBLL.SaveWithPrepareItem(reportTemplateExcel, ExecuteType.Add, queryParamDeserialize, baseParam);

                        if (!saveResult.IsSaved) {
                            result.AddError(saveResult.Message);

                            return result;
                        }

                        result.Item.ReportTemplateExcel.Add((ReportTemplateExcel)saveResult.Item);
                    }

                    foreach (ReportTemplateFile reportTemplateFile in jsonItem.ReportTemplateFile) {
                        saveResult = ReportTemplateFileBLL.SaveWithPrepareItem(reportTemplateFile, ExecuteType.Add, queryParamDeserialize, baseParam);

                        if (!saveResult.IsSaved) {
                            result.AddError(saveResult.Message);

                            return result;
                        }

                        result.Item.ReportTemplateFile.Add((ReportTemplateFile)saveResult.Item);
                    }

                    return result;
                // Runs for every execute type other than Add, including Delete and Update. It
                // reconciles the stored children against the submitted ones.
                default:
                    List<ReportTemplateExcel> jsonReportTemplateExcelList = new List<ReportTemplateExcel>();
                    List<ReportTemplateExcel> deleteReportTemplateExcelList = new List<ReportTemplateExcel>();
                    List<ReportTemplateFile> jsonReportTemplateFileList = new List<ReportTemplateFile>();
                    List<ReportTemplateFile> deleteReportTemplateFileList = new List<ReportTemplateFile>();

                    var dbReportTemplateExcelList = ReportTemplateExcelBLL.GetByTemplateId(result.Item.Id);
                    var dbReportTemplateFileList = ReportTemplateFileBLL.GetByTemplateId(result.Item.Id);

                    // Stored rows whose Id is absent from the submitted list are deleted. Example:
                    // stored Excel ids {5, 6, 7} and submitted ids {5, 0} delete 6 and 7.
                    deleteReportTemplateExcelList.AddRange(
                        dbReportTemplateExcelList.Where(x => !jsonItem.ReportTemplateExcel.Any(y => y.Id == x.Id)).ToList());

                    deleteReportTemplateFileList.AddRange(
                        dbReportTemplateFileList.Where(x => !jsonItem.ReportTemplateFile.Any(y => y.Id == x.Id)).ToList());

                    jsonReportTemplateExcelList.AddRange(jsonItem.ReportTemplateExcel);
                    jsonReportTemplateFileList.AddRange(jsonItem.ReportTemplateFile);

                    // Deletions run before saves, Excel rows first, then file rows.
                    foreach (ReportTemplateExcel reportTemplateExcel in deleteReportTemplateExcelList) {
                        saveResult = ReportTemplateExcelBLL.DeleteItem(reportTemplateExcel.Id, baseParam, queryParamDeserialize);

                        if (!saveResult.IsSaved) {
                            result.AddError(saveResult.Message);

                            return result;
                        }
                    }

                    foreach (ReportTemplateFile reportTemplateFile in deleteReportTemplateFileList) {
                        saveResult = ReportTemplateFileBLL.DeleteItem(reportTemplateFile.Id, baseParam, queryParamDeserialize);

                        if (!saveResult.IsSaved) {
                            result.AddError(saveResult.Message);

                            return result;
                        }
                    }

                    // A submitted child with Id zero or negative is added, and any other is
                    // updated. Continuing the example, row 5 is updated and row 0 is added.
                    foreach (ReportTemplateExcel reportTemplateExcel in jsonReportTemplateExcelList) {
                        saveResult = ReportTemplateExcelBLL.SaveWithPrepareItem(reportTemplateExcel,
                            reportTemplateExcel.Id <= 0 ? ExecuteType.Add : ExecuteType.Update, queryParamDeserialize, baseParam);

                        if (!saveResult.IsSaved) {
                            result.AddError(saveResult.Message);

                            return result;
                        }

                        result.Item.ReportTemplateExcel.Add((ReportTemplateExcel)saveResult.Item);
                    }

                    foreach (ReportTemplateFile reportTemplateFile in jsonReportTemplateFileList) {
                        saveResult = ReportTemplateFileBLL.SaveWithPrepareItem(reportTemplateFile,
                            reportTemplateFile.Id <= 0 ? ExecuteType.Add : ExecuteType.Update, queryParamDeserialize, baseParam);

                        if (!saveResult.IsSaved) {
                            result.AddError(saveResult.Message);

                            return result;
                        }

                        result.Item.ReportTemplateFile.Add((ReportTemplateFile)saveResult.Item);
                    }

                    return result;
            }
        }

        /// <summary>
        /// Returns true when the template has no reports, because then any change is allowed.
        /// Otherwise it returns true only if the submitted Excel and file rows match the stored
        /// ones. Comparison is positional after sorting, so counts must match first. Text compares
        /// ignore case under the current culture.
        /// </summary>
        protected bool IsItemIntegrity(ReportTemplate jsonItem) {
            if (!ReportRegisterBLL.IsReportExist(jsonItem.Id)) {
                return true;
            }

            // Excel rows are paired by Id and file rows by TemplateType. A changed Id or
            // TemplateType therefore shifts the pairing and usually reports a mismatch.
            var jsonReportTemplateExcel = jsonItem.ReportTemplateExcel.OrderBy(x => x.Id).ToList();
            var dbReportTemplateExcel = ReportTemplateExcelBLL.GetByTemplateId(jsonItem.Id).OrderBy(x => x.Id).ToList();
            var jsonReportTemplateFile = jsonItem.ReportTemplateFile.OrderBy(x => x.TemplateType).ToList();
            var dbReportTemplateFile = ReportTemplateFileBLL.GetByTemplateId(jsonItem.Id).OrderBy(x => x.TemplateType).ToList();

            // Counts come from the unsorted submitted lists, which have the same length as the
            // sorted copies. An added or removed row fails integrity immediately.
            if (dbReportTemplateExcel.Count != jsonItem.ReportTemplateExcel.Count ||
                dbReportTemplateFile.Count != jsonItem.ReportTemplateFile.Count) {
                return false;
            }

            for (int i = 0; i < dbReportTemplateExcel.Count; i++) {
                // Stored rows whose FieldName is the reserved period field are skipped. Their cell
                // addresses may be edited even when reports exist. Example: stored rows (1,
                // reserved, A1) and (2, Sum, B2) against submitted (1, reserved, C1) and (2, Sum,
                // B2) still pass.
                if (!string.Equals(dbReportTemplateExcel[i].FieldName, "Отчет за", StringComparison.CurrentCultureIgnoreCase)) {
                    if (
                        !string.Equals(dbReportTemplateExcel[i].FieldName, jsonReportTemplateExcel[i].FieldName, StringComparison.CurrentCultureIgnoreCase) ||
                        !string.Equals(dbReportTemplateExcel[i].CellName, jsonReportTemplateExcel[i].CellName, StringComparison.CurrentCultureIgnoreCase) ||
                        !string.Equals(dbReportTemplateExcel[i].CellNameInsp, jsonReportTemplateExcel[i].CellNameInsp, StringComparison.CurrentCultureIgnoreCase) ||
                        !string.Equals(dbReportTemplateExcel[i].CellNameInspYear, jsonReportTemplateExcel[i].CellNameInspYear, StringComparison.CurrentCultureIgnoreCase) ||
                        !string.Equals(dbReportTemplateExcel[i].CellNameYear, jsonReportTemplateExcel[i].CellNameYear, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return false;
                    }
                }
            }

            // File rows must keep the same path, name and TemplateType at each sorted position.
            for (int i = 0; i < dbReportTemplateFile.Count; i++) {
                if (!string.Equals(dbReportTemplateFile[i].FilePath, jsonReportTemplateFile[i].FilePath, StringComparison.CurrentCultureIgnoreCase) ||
                    !string.Equals(dbReportTemplateFile[i].FileName, jsonReportTemplateFile[i].FileName, StringComparison.CurrentCultureIgnoreCase) ||
                    !object.Equals(dbReportTemplateFile[i].TemplateType, jsonReportTemplateFile[i].TemplateType))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The reserved-field check runs before base validation and returns on its own, so base
        /// errors are not reported alongside it. Later checks append errors to the base result
        /// instead of replacing it. An item can collect several errors at once.
        /// </summary>
        public override Platform.BLL.Common.ValidateResult IsValidate(ReportTemplate item, Platform.BLL.Param.BaseParamValidate baseParamValidate) {
            // More than one row using the reserved period field name, compared with invariant
            // culture and ignoring case, is rejected.
            if (item.ReportTemplateExcel.Count(x => string.Equals(x.FieldName, "Отчет за", StringComparison.InvariantCultureIgnoreCase)) > 1) {
                return new Platform.BLL.Common.ValidateResult {
                    IsValidate = false,
                    Message = "Данное наименование поля зарезервировано программой, пожалуйста укажите другое имя."
                };
            }

            var result = base.IsValidate(item, baseParamValidate);

            // At least one file row must have TemplateType equal to 1.
            if (!item.ReportTemplateFile.Any(x => x.TemplateType == 1)) {
                result.AddError("Отсутствует файл шаблона сводного отчёта", MessageType.Error);
            }

            // An empty Excel list fails here. It also always fails the reserved-field check just
            // below, so two errors are reported.
            if (item.ReportTemplateExcel.Count == 0) {
                result.AddError("В таблице \"Поле\" - \"Значение\" отсутствуют записи", MessageType.Error);
            }

            // Exactly one row with the reserved name is required overall: the check above rejects
            // more than one, and this one rejects none.
            if (!item.ReportTemplateExcel.Any(x => string.Equals(x.FieldName, "Отчет за", StringComparison.InvariantCultureIgnoreCase))) {
                result.AddError("Не указан адрес ячейки для записи периода формирования сводного отчёта", MessageType.Error);
            }

            return result;
        }

        #region additional methods

        /// <summary>
        /// The cast throws InvalidCastException if the resolved DAO does not implement
        /// IReportTemplateDAO.
        /// </summary>
        public System.Collections.Generic.List<ReportTemplate> GetAccessibleReportTemplates() {
            return ((IReportTemplateDAO)ReportTemplateDAO).GetAccessibleReportTemplates();
        }

        /// <summary>
        /// Passes the bytes straight to the DAO. filePath is passed by ref, so the DAO may replace
        /// the caller's path, and error is set through the out parameter.
        /// </summary>
        public bool SendFile(byte[] byteArray, ref string filePath, out string error) {
            return ((IReportTemplateDAO)ReportTemplateDAO).SendFile(byteArray, ref filePath, out error);
        }

        #endregion
    }
}
