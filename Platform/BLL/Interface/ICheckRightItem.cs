/*
 * Declares two contracts. One is the right check, which decides whether an inspector may change an
 * item and supplies the refusal text. The other is the get, save and delete operations of one
 * entity type, whose failures come back in ResultSave.
 */
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;

namespace IS.DaldeNia.Platform.BLL.Interface
{
    /// <summary>
    /// Decides whether an inspector may change an item; itemInspectorate_Id reports the item's
    /// inspectorate.
    /// </summary>
    public interface ICheckRightItem
    {
        bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id);

        /// <summary>
        /// Read this after a failed check: CentralizationDictionaryValidateRightItem chooses its
        /// text from the option value its last check read.
        /// </summary>
        string GetErrorMessage();
    }

    public interface IAbstractCRUDBLL<T> where T : class, new()
    {
        T GetById(long id);

        ResultSave SaveWithPrepareItem(T item, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize, BaseParamValidate baseParamValidate);

        ResultSave DeleteItem(long id, BaseParamValidate baseParamValidate, QueryParamDeserialize queryParamDeserialize);
    }
}
