using System.Data;
using System.Text;

namespace FT
{
    public static class FECommonMethod
    {
        // Each row's cells in column order joined by colsep, each row followed by rowsep.
        public static string ProcessDataTable(DataTable dtData, string colsep, string rowsep)
        {
            StringBuilder sbResult = new StringBuilder();
            foreach (DataRow dr in dtData.Rows)
            {
                // Values are turned into text by string.Join, so a DBNull cell gives an empty
                // field. An empty table gives "".
                sbResult.Append(string.Join(colsep, dr.ItemArray)).Append(rowsep);
            }
            return sbResult.ToString();
        }
    }
}
