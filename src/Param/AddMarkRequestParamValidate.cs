/*
 * Options for mark-request validation: on/off switches, an optional minimal engine volume and a
 * region code.
 */
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Param;

namespace IS.DaldeNia.BLL.NSI.Param
{
    public class AddMarkRequestParamValidate : BaseParamValidate
    {
        public bool IsRequireCertificateURL { get; set; }
        public bool IsCheckCyrillicAndLatinOption { get; set; }
        public bool UseEngineVolumeMinimal { get; set; }
        public int? EngineVolumeMinimal { get; set; }
        public byte RegionCode {get; set;}
    }
}
