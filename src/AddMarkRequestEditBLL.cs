/*
 * Validates an add-mark request before it is saved, starting from the base result and adding
 * checks in a fixed order. Mandatory name fields, the mover type and an optional certificate URL
 * end the check at the first failure with a warning. If the parameter object is an
 * AddMarkRequestParamValidate, region display settings add required fields that are all checked
 * together. Engine data consistency, a mixed-alphabet check and a minimum engine volume follow.
 * Last, partly filled factory or certificate data yields a continue-or-cancel question while the
 * item stays valid.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.NSI;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.BLL.NSI.Param;
using IS.DaldeNia.Core.Configuration.NSI.AddMarkRequest;

namespace IS.DaldeNia.BLL.NSI
{
    public class AddMarkRequestEditBLL : Platform.BLL.BaseBLL<AddMarkRequest>
    {
        /// <summary>
        /// Question identifiers passed to AddQuestion, so the caller can tell which of the three
        /// incomplete-data questions it received.
        /// </summary>
        protected const int factoryFieldsIsNotFilled = 0;
        protected const int certificateFieldsIsNotFilled = 1;
        protected const int factoryIsNotSelected = 2;

        // Конструктор.
        public AddMarkRequestEditBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        { }

        #region validate
        public override Platform.BLL.Common.ValidateResult IsValidate(AddMarkRequest item, Platform.BLL.Param.BaseParamValidate baseParamValidate)
        {
            // Every later check mutates and returns this same result object, so base validation
            // state and messages are kept.
            var validateResult = base.IsValidate(item, baseParamValidate);

            #region Проверка на заполненность полей name и carName
            // Whitespace-only values count as empty here and in every later IsNullOrWhiteSpace
            // check.
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                validateResult.IsValidate = false;
                validateResult.Message = "Не заполнено поле \"Марка\"!";
                validateResult.MessageType = Platform.BLL.MessageType.Warning;
                return validateResult;
            }

            if (string.IsNullOrWhiteSpace(item.CarName))
            {
                validateResult.IsValidate = false;
                validateResult.Message = "Не заполнено поле \"Наименование\"!";
                validateResult.MessageType = Platform.BLL.MessageType.Warning;
                return validateResult;
            }

            // The cast yields null when the caller passes plain BaseParamValidate or another
            // subtype; the URL check, the region-configured required fields, the alphabet check
            // and the volume minimum are then all skipped.
            var addMarkRequestParamValidate = baseParamValidate as AddMarkRequestParamValidate;

            if (addMarkRequestParamValidate != null)
                if (addMarkRequestParamValidate.IsRequireCertificateURL && string.IsNullOrWhiteSpace(item.CertificateURL))
                {
                    validateResult.IsValidate = false;
                    validateResult.Message = "Не заполнено поле \"URL сертификата\"!";
                    validateResult.MessageType = Platform.BLL.MessageType.Warning;
                    return validateResult;
                }
            #endregion

            // Проверка на пустой вид движителя
            if (item.MoverType_Id == null)
            {
                validateResult.IsValidate = false;
                validateResult.Message = "Не указан вид движителя!";
                validateResult.MessageType = Platform.BLL.MessageType.Warning;
                return validateResult;
            }

            #region Обязательные поля, заданные интерфейсом

            if (addMarkRequestParamValidate != null)
            {
                // Required-field flags come from settings built for the caller's region code, so
                // the same request can pass in one region and fail in another.
                var config = new AddMarkRequestEditFormDisplaySettingsFactory(addMarkRequestParamValidate.RegionCode).GetDisplayFormSettings();

                // These checks do not return early: each missing required field calls AddError, so
                // one response can list several missing fields.
                if (config.Weight.IsRequired && item.Mass == null)
                {
                    validateResult.AddError("Не заполнено поле \"Масса\"!");
                }

                if (config.Speed.IsRequired && item.MaxSpeed == null)
                {
                    validateResult.AddError("Не заполнено поле \"Макс. скорость\"!");
                }

                if (config.Length.IsRequired && item.Length == null)
                {
                    validateResult.AddError("Не заполнено поле \"Длина\"!");
                }

                if (config.Width.IsRequired && item.Width == null)
                {
                    validateResult.AddError("Не заполнено поле \"Ширина\"!");
                }

                if (config.Height.IsRequired && item.Height == null)
                {
                    validateResult.AddError("Не заполнено поле \"Высота\"!");
                }

                if (config.EngineModel.IsRequired && string.IsNullOrWhiteSpace(item.EngineName))
                {
                    validateResult.AddError("Не заполнено поле \"Модель двигателя\"!");
                }

                // Either the loaded engine type object or its foreign key satisfies the
                // requirement.
                if (config.EngineType.IsRequired && item.EngineType == null && item.EngineType_Id == null)
                {
                    validateResult.AddError("Не заполнено поле \"Тип двигателя\"!");
                }

                // Power counts as filled if either the kW or the LS value is present.
                if (config.Power.IsRequired && item.EnginePowerKW == null && item.EnginePowerLS == null)
                {
                    validateResult.AddError("Не заполнено поле \"Мощность\"!");
                }

                if (config.Volume.IsRequired && item.EngineVolume == null)
                {
                    validateResult.AddError("Не заполнено поле \"Объём\"!");
                }

                // Certificate number, issuer and issue date are required only while
                // IsCertificateAbsent is null or false; setting it to true exempts all three.
                if (config.Certificate.IsRequired && (item.IsCertificateAbsent == null || !item.IsCertificateAbsent.Value))
                {
                    if (string.IsNullOrWhiteSpace(item.CertificateNumber))
                    {
                        validateResult.AddError("Не заполнено поле \"Сертификат\"!");
                    }

                }

                if (config.Issue.IsRequired && (item.IsCertificateAbsent == null || !item.IsCertificateAbsent.Value))
                {
                    if (string.IsNullOrWhiteSpace(item.CertificateIssued))
                    {
                        validateResult.AddError("Не заполнено поле \"Кем выдан\"!");
                    }

                }

                if (config.IssueDate.IsRequired && (item.IsCertificateAbsent == null || !item.IsCertificateAbsent.Value))
                {
                    if (item.CertificateIssueDate == null)
                    {
                        validateResult.AddError("Не заполнено поле \"Дата выдачи\"!");
                    }

                }

                // The result is returned here only if the region checks left it invalid; otherwise
                // validation continues with the engine checks.
                if (!validateResult.IsValidate)
                {
                    return validateResult;
                }
            }

            #endregion

            #region Если движитель - подвесной мотор
            // Power or volume without an engine model is rejected. For example, an empty
            // EngineName with EngineVolume 50 fails, while an empty name with no power and no
            // volume passes.
            if (string.IsNullOrWhiteSpace(item.EngineName))
                if (item.EnginePowerKW != null || item.EnginePowerLS != null || item.EngineVolume != null)
                {
                    validateResult.IsValidate = false;
                    validateResult.Message = "Не указан двигатель, но указаны другие его данные!";
                    validateResult.MessageType = Platform.BLL.MessageType.Warning;
                    return validateResult;
                }
            #endregion

            if (addMarkRequestParamValidate != null)
            {
                // Флаг валидности введённых данных по европейскому кодированию.
                var isValid = true;
                // Лист сообщений о допустимых значениях.
                StringBuilder errorMessagesList = new StringBuilder();
                // Использование европейского кодирования при задании полей с разными алфавитами на одной строке.
                if (addMarkRequestParamValidate.IsCheckCyrillicAndLatinOption)
                {
                    // Проверка текстового поля "Марка" (item.Name).
                    if (item.Name != null &&
                        item.Name.isCyrillicAndLatin())
                    {
                        // The index is zero-based and the message adds 1. For example, if the
                        // first character from the other alphabet is at index 3, the message shows
                        // it as the 4th character.
                        var encodingError = item.Name.FindFirstDifferentAlphabetSymbol();
                        errorMessagesList.AppendFormat(
                            $"В поле \"Марка\" нельзя одновременно использовать символы кириллического и латинского алфавитов!\nНедопустимый символ {item.Name[encodingError]} ({encodingError + 1}-й по счёту).\n"
                            );
                        isValid = false;
                    }
                    // Проверка текстового поля "Наименование" (item.CarName).
                    if (item.CarName != null &&
                       item.CarName.isCyrillicAndLatin())
                    {
                        var encodingError2 = item.CarName.FindFirstDifferentAlphabetSymbol();
                        errorMessagesList.AppendFormat(
                            $"В поле \"Наименование\" нельзя одновременно использовать символы кириллического и латинского алфавитов!\nНедопустимый символ {item.CarName[encodingError2]} ({encodingError2 + 1}-й по счёту).\n"
                            );
                        isValid = false;
                    }

                    // Both fields are checked before returning, so when the name and the car name
                    // both mix alphabets, the message holds both explanations.
                    if (!isValid)
                    {
                        validateResult.IsValidate = isValid;
                        validateResult.Message = errorMessagesList.ToString();
                        validateResult.MessageType = Platform.BLL.MessageType.Warning;
                        return validateResult;
                    }
                }
            }

            // Использование минимально допустимого объема двигателя.
            if (addMarkRequestParamValidate != null && addMarkRequestParamValidate.UseEngineVolumeMinimal)
            {
                // Флаг валидности.
                var isValid = true;

                StringBuilder errorMessagesList = new StringBuilder();

                // A missing volume passes. For example, with a minimum of 50, a volume of 49 fails
                // with the error, and 50 or null passes.
                if (item.EngineVolume.HasValue && item.EngineVolume.Value < addMarkRequestParamValidate.EngineVolumeMinimal)
                {
                    errorMessagesList.AppendFormat($"Объем двигателя должен быть не менее {addMarkRequestParamValidate.EngineVolumeMinimal} см3");
                    isValid = false;
                }

                if (!isValid)
                {
                    validateResult.AddError(errorMessagesList.ToString());
                    return validateResult;
                }
            }

            #region Проверка на пустые данные завода изготовителя и сертификата
            // An "input" flag means at least one field of the group is filled; a "required" flag
            // means every field needed for automatic matching is filled.
            var certificateInputFields = !string.IsNullOrWhiteSpace(item.CertificateNumber) ||
                                         !string.IsNullOrWhiteSpace(item.CertificateIssued) ||
                                         item.CertificateIssueDate != null;

            var certificateRequiredFields = !string.IsNullOrWhiteSpace(item.CertificateNumber) &&
                                            !string.IsNullOrWhiteSpace(item.CertificateIssued) &&
                                            item.CertificateIssueDate != null;

            var factoryInputFields = !string.IsNullOrWhiteSpace(item.OriginFactoryName) ||
                                     !string.IsNullOrWhiteSpace(item.OriginFactoryAdress);

            // Only the factory name is needed for matching; the address alone makes the group
            // count as entered but incomplete.
            var factoryRequiredFields = !string.IsNullOrWhiteSpace(item.OriginFactoryName);

            // Only the first matching question is returned, in this order: incomplete factory,
            // incomplete certificate, certificate without factory. For example, an address without
            // a name returns the factory question even if the certificate is also incomplete.
            if (factoryInputFields && !factoryRequiredFields)
            {
                // IsValidate is set to true so that the question, not an error, decides whether
                // saving continues.
                validateResult.IsValidate = true;
                validateResult.AddQuestion(
                    factoryFieldsIsNotFilled,
                    "Заполнены не все поля завода-изготовителя, автоматически подобрать завод по заявке будет невозможно." + Environment.NewLine + "Продолжить?",
                    false, "Validate"
                    );
                return validateResult;
            }

            if (certificateInputFields && !certificateRequiredFields)
            {
                validateResult.IsValidate = true;
                validateResult.AddQuestion(
                    certificateFieldsIsNotFilled,
                    "Заполнены не все поля сертификата, автоматически подобрать сертификат по заявке будет невозможно." + Environment.NewLine + "Продолжить?",
                    false, "Validate"
                    );
                return validateResult;
            }

            // Reached only when any entered factory and certificate data are complete. A full
            // certificate with no factory fields at all asks this question.
            if (certificateInputFields && !factoryInputFields)
            {
                validateResult.IsValidate = true;
                validateResult.AddQuestion(
                    factoryIsNotSelected,
                    "Заполнены поля сертификата, но не выбран завод изготовитель, автоматически подобрать сертификат по заявке будет невозможно." + Environment.NewLine + "Продолжить?",
                    false, "Validate"
                    );
                return validateResult;
            }
            #endregion

            // Reaching here means no check failed and no question was raised.
            return validateResult;
        }
#endregion
    }
}
