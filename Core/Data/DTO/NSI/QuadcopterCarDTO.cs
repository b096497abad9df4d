namespace IS.DaldeNia.Core.Data.DTO.NSI
{
    /// <summary>
    /// A plate of a recognised car as the user corrects it.
    /// </summary>
    public class QuadcopterCarDTO
    {
        public long Id { get; set; }
        public int? NumberGRZ { get; set; }
        public string SeriaGRZ { get; set; }
        public int? RegionNumberGRZ { get; set; }
    }
}
