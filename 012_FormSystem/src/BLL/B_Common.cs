/*
 * Copies a DataGridView's columns and cell values into a new DataTable whose columns are all
 * strings.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace FormSystem.BLL
{
    public class B_Common
    {
        public DataTable GetDgvToTable(DataGridView dgv)
        {
            DataTable dt = new DataTable();
            //添加列  
            for (int count = 0; count < dgv.Columns.Count; count++)
            {
                // Columns take the grid column names, so two grid columns with the same name make
                // Columns.Add throw.
                DataColumn dc = new DataColumn(dgv.Columns[count].Name.ToString());
                dt.Columns.Add(dc);
            }
            //添加行  
            for (int count = 0; count < dgv.Rows.Count; count++)
            {
                DataRow dr = dt.NewRow();
                for (int countsub = 0; countsub < dgv.Columns.Count; countsub++)
                {
                    // Null cells stay DBNull; other values become text through Convert.ToString.
                    if (dgv.Rows[count].Cells[countsub].Value != null)
                    {
                        dr[countsub] = Convert.ToString(dgv.Rows[count].Cells[countsub].Value);
                    }
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }
}
