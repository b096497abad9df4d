/*
 * Certificate validation options; a certificate URL is required only when the flag is set.
 */
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.BLL.NSI.Param
{
    public class CertificateParamValidate : BaseParamValidate
    {
        public bool IsRequireCertificateURL = false;
    }
}
