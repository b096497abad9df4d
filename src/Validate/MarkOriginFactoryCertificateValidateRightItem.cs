/*
 * Checks inspectorate rights for a link of mark, origin factory and certificate. It first runs the
 * certificate check, then the mark and origin factory check, both built with the same option
 * source and option type.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL.Interface;
using IS.DaldeNia.Platform.BLL.Validate;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System;

namespace IS.DaldeNia.BLL.NSI.Validate
{
	public class MarkOriginFactoryCertificateValidateRightItem : ICheckRightItem
	{
		readonly IGetOption _iGetOption;
		readonly long _optionType_Id;
		private string _errorMessage = "Редактирование, удаление записей и операций других инспекций запрещено.";

		/// <summary>
		/// Private, so the checker cannot be built without an option source.
		/// </summary>
		private MarkOriginFactoryCertificateValidateRightItem() { }

		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="iGetOption">IGetOption</param>
		public MarkOriginFactoryCertificateValidateRightItem(IGetOption iGetOption, long optionTYpe_Id)
		{
			_iGetOption = iGetOption;
			_optionType_Id = optionTYpe_Id;
		}

		public bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id)
		{
			bool checkResult = false;
			itemInspectorate_Id = null;

			// Any other type, null included, throws instead of returning false.
			if (!(item is MarkOriginFactoryCertificate))
			{
				throw new Exception("Объект для проверки прав не является связкой завода, марки и сертификата марки");
			}

				CentralizationDictionaryValidateRightItem centralizationItem = new CentralizationDictionaryValidateRightItem(_iGetOption, _optionType_Id);

				// The second check runs only when the certificate check passes, so the result is
				// true only if both pass. itemInspectorate_Id holds the value from the last check
				// that ran.
				checkResult = centralizationItem.CheckInspectorateCRUDRights<Certificate>(inspector, (item as MarkOriginFactoryCertificate).Certificate, out itemInspectorate_Id);
				if (checkResult)
				{
					MarkOriginFactoryValidateRightItem checkItem = new MarkOriginFactoryValidateRightItem(_iGetOption, _optionType_Id);
					checkResult = checkItem.CheckInspectorateCRUDRights<MarkOriginFactory>(inspector, (item as MarkOriginFactoryCertificate).MarkOriginFactory, out itemInspectorate_Id);
				}

			return checkResult;
		}

		private void SetErrorMesage(bool isMain)
		{
			if (isMain)
			{
				_errorMessage = string.Format("Управление данными в справочнике запрещено! Включен режим централизованного ведения справочника!");
			}
			else
			{
				_errorMessage = "Редактирование, удаление записей и операций других инспекций запрещено.";
			}
		}

		/// <summary>
		/// Returns the current message, which starts as the message that forbids editing records of
		/// other inspectorates.
		/// </summary>
		public string GetErrorMessage()
		{
			return _errorMessage;
		}
	}
}
