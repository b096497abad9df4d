namespace IS.DaldeNia.DAL.Registration.DTO
{
    /// <summary>
    /// A written-off blank as a line of the write-off act; Counter counts the folded lines.
    /// </summary>
    public class IssuedWriteOff
    {
        public string SubType { get; set; }
        public string Serie { get; set; }
        public long Number { get; set; }
        public long StartNumberBlock { get; set; }
        public long EndNumberBlock { get; set; }
        public string Reason { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; }
        public int Counter { get; set; }
    }
}
