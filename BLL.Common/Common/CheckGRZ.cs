using System.Text.RegularExpressions;

namespace IS.DaldeNia.BLL.Common.Common
{
    /// <summary>
    /// Checks state registration plates (ГРЗ).
    /// </summary>
    public static class CheckGRZ
    {
        /// <summary>
        /// The standard plate of a self-propelled machine: four digits, two of the Cyrillic letters
        /// used on plates and a region code of two or three digits, e.g. "1234АВ77"; blanks aside.
        /// </summary>
        private static readonly Regex StandardGrz = new Regex("^[0-9]{4}[АВЕКМНОРСТУХ]{2}[0-9]{2,3}$");

        /// <summary>
        /// True for a plate that does not have the standard form, an empty one included.
        /// </summary>
        public static bool IsNotStandardGrz(string grz)
        {
            return grz == null || !StandardGrz.IsMatch(grz.Replace(" ", string.Empty).ToUpperInvariant());
        }
    }
}
