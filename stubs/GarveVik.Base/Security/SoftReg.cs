// Stand-in for the maker's licence check GarveVik.Base.Security.SoftReg: it always refuses. No unit is
// registered and no limited unit is named; there is no key.
namespace GarveVik.Base.Security
{
    public static class SoftReg
    {
        /// <summary>The unit that the licence is limited to: none.</summary>
        public static string GetUnitLimitedPara()
        {
            return string.Empty;
        }

        /// <summary>Whether the unit's registration is valid: never.</summary>
        public static bool IsUnitReged(string regInfo, string unitName, string key, string checkKey, string extra)
        {
            return false;
        }
    }
}
