namespace IS.DaldeNia.ED
{
    /// <summary>
    /// The period a register report covers.
    /// </summary>
    public enum PeriodTypeNSI
    {
        Miesieczny = 1,
        Kwartalny = 2,
        Roczny = 3
    }
}
