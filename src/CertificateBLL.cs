/*
 * Validates a certificate, requiring a non-blank URL when the validation parameters ask for it, on
 * top of the base checks.
 */
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.BLL.Common;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.BLL.NSI.Param;

namespace IS.DaldeNia.BLL.NSI
{
    public class CertificateBLL : Platform.BLL.BaseBLL<Certificate>
    {

        // Конструктор.
        public CertificateBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        { }

        #region Переопределение методов

        public override ValidateResult IsValidate(Certificate item, BaseParamValidate baseParamValidate)
        {
            CertificateParamValidate certificateParamValidate = baseParamValidate as CertificateParamValidate;

            // The base receives the cast parameter object, not the original one.
            var aResult = base.IsValidate(item, certificateParamValidate);

            // The URL is required only when IsRequireCertificateURL is set; a whitespace-only URL
            // fails and adds the error to the base result.
            if (certificateParamValidate.IsRequireCertificateURL)
            {
                if (string.IsNullOrWhiteSpace(item.URL))
                {
                    aResult.AddError("Не заполнено поле URL");
                    return aResult;
                }
            }

            return aResult;
        }
        #endregion
    }
}
