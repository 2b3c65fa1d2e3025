/*
 * Reads the product number, customer work order number and formula code and name for one work
 * order into a DataTable. The left join keeps a work order that has no matching formula, with its
 * formula columns null. In integrated database mode the rows are also limited to the current
 * BU_Code and MachineID.
 */
using System;
using System.Text;
using System.Windows.Forms;
using FormSystem.dbHelper;
using Veltevex = FormSystem.Common.Veltevex;
using System.Data;
using Newtonsoft.Json.Linq;

namespace FormSystem.DAL
{
    /**
     ** 用   途:称量记录
     **/
    public class D_WeighingRecord
    {
        /// <summary>
        /// Null after the parameterless constructor, so each query then uses the parameterless DB
        /// constructor.
        /// </summary>
        readonly string connString;

        public D_WeighingRecord() { }

        /// <summary>On the database of this connection string; without one, on the DB helper's settings.</summary>
        public D_WeighingRecord(string connString) { this.connString = connString; }

        public DataTable GetPrint2DBarcode(string WorkOrderNo, int Batch)
        {
            try
            {
                var db = connString == null ? new DB() : new DB(connString);

                var sbWOData = new StringBuilder();
                sbWOData.AppendLine(" select t1.ProductNo,CusWorkOrderNo,t2.FormulaCode,t2.FormulaName  ");
                sbWOData.AppendLine(" from t_MFG_WorkOrder t1");
                sbWOData.AppendLine(" left join t_MFG_Formula t2");
                sbWOData.AppendLine(" on t2.[GUID] = t1.FormulaGUID");
                // Quotes are doubled, so O'12 is sent as O''12; a null number formats as an empty
                // string, giving WorkOrderNo=''.
                sbWOData.AppendLine(string.Format(" where WorkOrderNo='{0}'", WorkOrderNo?.Replace("'", "''")));
                if (Veltevex.IntegratedDbMode)
                {
                    sbWOData.AppendLine(string.Format(" and t1.BU_Code='{0}' and t1.MachineID='{1}'", Veltevex.BU_Code, Veltevex.MachineID));
                }

                var dtWOData = db.ExecuteDataTable(sbWOData.ToString());

                return dtWOData;
                
            }
            catch
            {
                throw;
            }
        }
    }
}
